/*
 * Window announcing the player's current league. On enable it registers its texts with the font
 * observer, records the current league as LastNewLeagueWindow, and fills in the icon, the league
 * name and the diamond chance. On disable it unregisters the texts unless the GameManager
 * singleton is gone.
 */
namespace RenteNix
{
    using SolvoTix;
    using Libs;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class NewLeagueWindow : Window
    {
        [Space(10f)]
        public tk2dSprite leagueIcon;
        public tk2dTextMesh leagueText;
        public tk2dTextMesh diamondsText;
        [Space(10f)]
        public List<string> leagueSprites = new List<string>();

        public override void Awake()
        {
            base.Awake();
            Assert.IsAssigned(this.leagueIcon);
            Assert.IsAssigned(this.leagueText);
            Assert.IsAssigned(this.leagueIcon);
        }

        public override void OnDisable()
        {
            // Unregistering is skipped once the GameManager singleton is gone.
            if (!CSingleton<GameManager>.IsNull)
            {
                this.gm.FontObserver.UnregisterText(this.leagueText);
                this.gm.FontObserver.UnregisterText(this.diamondsText);
            }
            base.OnDisable();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            this.gm.FontObserver.RegisterText(this.leagueText);
            this.gm.FontObserver.RegisterText(this.diamondsText);
            this.gm.league.LastNewLeagueWindow = this.gm.league.LeagueActual;
            int index;
            KeyValuePair<int, League.LeagueInfo> pair = this.gm.league.GetActualLeague(out index);
            // The index returned by GetActualLeague selects the sprite name, so leagueSprites
            // needs an entry for every league index.
            this.leagueIcon.SetSprite(this.leagueSprites[index]);
            this.leagueText.text = CSingleton<CTranslation>.Instance.GetText("Window.YouAreNowInLeague", pair.Value.name.ToUpper());
            this.diamondsText.text = " " + CSingleton<CTranslation>.Instance.GetText("Window.Chance", pair.Value.diamondPercents);
        }
    }
}
