/*
 * A world-list entry that adds an icon and markers to the world link. When gotoWorldIndex equals
 * the owning world's index, it marks the entry as the current world and disables the button.
 * Otherwise it shows the open icon and enables the button.
 */
#region Header

using UnityEngine;
using Libs;

#endregion Header

namespace RenteNix
{
    public class WorldItem : WorldAnother
    {
        #region Inspector

        [Space(10)]
        public tk2dSprite worldIcon;

        public GameObject openIcon;
        public GameObject currentWorld;
       
        #endregion Inspector

        //----------
        //  Unity
        //----------
        #region Unity

        private void Awake()
        {
            // Calls the base setup explicitly because this method hides the base Awake; Start does
            // the same before CheckWorld.
            base.Awake();

            Assert.IsAssigned(worldIcon);
            Assert.IsAssigned(openIcon);
            Assert.IsAssigned(currentWorld);
        }

        private void Start()
        {
            base.Start();
            CheckWorld();
        }

        #endregion Unity

        public void CheckWorld()
        {
            if (gotoWorldIndex == world.worldIndex)
            {
                openIcon.gameObject.SetActive(false);
                currentWorld.gameObject.SetActive(true);
                anotherWorldButton.enabled = false;
            }
            else
            {
                openIcon.gameObject.SetActive(true);
                currentWorld.gameObject.SetActive(false);
                anotherWorldButton.enabled = true;
            }
        }
    }
}
