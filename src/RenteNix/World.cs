/*
 * Represents one world map. Its index selects a WorldInfo from the game manager's world list,
 * cached on first access, and that WorldInfo feeds the level progress display. It also wraps the
 * optional parallax and level progress components in null checks and forwards the disabled look to
 * the link toward the next world.
 */
#region Header

using UnityEngine;
using Libs;
using SolvoTix;

#endregion Header

namespace RenteNix
{
    public class World : MonoBehaviourGM
    {
        private WorldInfo worldInfo;

        /// <summary>
        /// Display name built from the index; for example, index 2 gives "World 2".
        /// </summary>
        public string Name
        {
            get
            {
                return "World " + worldIndex;
            }
        }

        /// <summary>
        /// Resolved once from gm.worlds; changing worldIndex later does not refresh the cached
        /// value.
        /// </summary>
        public WorldInfo WorldInfo
        {
            get
            {
                if (worldInfo == null)
                {
                    worldInfo = gm.worlds[worldIndex];
                }

                return worldInfo;
            }
        }

#region Inspector

        [Space(10)]
        public int worldIndex;

        [Space(10)]
        public WorldAnother worldPrev;

        public WorldAnother worldNext;

        [Space(10)]
        public LevelProgress levelProgress;

        [Space(10)]
        public MapParallax mapParallax;

        public float backgroundWidth = 1268;

        public int LevelToNextWorld
        {
            get; set;
        }

#endregion Inspector

        //----------
        //  Unity
        //----------
#region Unity

        private void Awake()
        {
            Assert.IsAssigned(worldNext);

            // Only worlds 0 and 1 must have a parallax; other worlds may leave it unset, which
            // InitParallax and CancelParallax tolerate.
            if(worldIndex == 0 || worldIndex == 1)
            {
                Assert.IsAssigned(mapParallax);
            }
        }

#endregion Unity

        public void InitLevelProgress(GameObject arrow, bool line1)
        {
            if (!levelProgress)
            {
                return;
            }

            levelProgress.levelProgressArrow = arrow;
            // Progress runs from the world's last machine level toward LevelToNextWorld, which
            // holds whatever was last assigned to it, 0 by default.
            levelProgress.Init(WorldInfo.lastMachineLevel, LevelToNextWorld, line1);
        }

        public void InitParallax(GameObject follow)
        {
            if (mapParallax != null)
            {
                mapParallax.Init(follow);
            }
        }

        public void CancelParallax()
        {
            if (mapParallax != null)
            {
                mapParallax.Cancel();
            }
        }

        public void ShowDisabledStateInNext()
        {
            if (!worldNext)
            {
                return;
            }

            worldNext.ShowDisabledState();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            worldInfo = null;
            mapParallax = null;
        }
    }
}
