/*
 * Shows one machine's features as rows taken from a fixed pool of MachineInfoItem objects. On show
 * it takes the machine number from GameManagerStatics.machineToLoad and loads that machine's
 * config. It then sets the title and banner and fills rows in order: bonus chance, diamonds with
 * the league bonus, paylines, an optional 2x row, wild, mystery, special game and collection item.
 * Rows are laid out two per vertical step, and the banner collection is reloaded only when the
 * world index changes.
 */
using SolvoTix;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using Libs;

namespace RenteNix
{
    public class MachineInfoWindow : Window
    {
        /// <summary>
        /// Chooses which existing sprite's collection supplies a row's icon.
        /// </summary>
        private enum SpriteColletionType
        {
            symbol = 0,
            graphic
        }

        [Space(10)]
        public tk2dTextMesh infoText;
        public GameObject infoIcon;
        public tk2dSprite banner;
        public tk2dSprite titleIcon;
        [Space(10)]
        public tk2dSprite symbolIcon;
        [Space(10)]
        public GameObject diamondPercents;
        public tk2dSprite leagueIcon;
        public tk2dTextMesh leagueText;
        /// <summary>
        /// Next free slot in infoItems, reset to 0 by InitWindow; after filling it equals the row
        /// count. The pool needs at least as many items as rows, or indexing throws.
        /// </summary>
        private int actItemIndex = 0;
        public List<string> leagueSprites = new List<string>();
        public List<MachineInfoItem> infoItems = new List<MachineInfoItem>();
        private int machineNumber = -1;
        /// <summary>
        /// Starts at -1 so the first enable always loads a banner collection.
        /// </summary>
        private int lastWorldIndex = -1;
        private tk2dSpriteCollectionData bannerCollectionData = null;

        void Start()
        {
            Libs.Assert.IsAssigned(infoText);
            Libs.Assert.IsAssigned(infoIcon);
            Libs.Assert.IsAssigned(banner);
            Libs.Assert.IsAssigned(symbolIcon);
            Libs.Assert.IsAssigned(titleIcon);
            Libs.Assert.IsAssigned(diamondPercents);
        }

        public override void OnEnable()
        {
            base.OnEnable();
            InitToWorld();
        }

        /// <summary>
        /// Loads the collection named "banners" plus the world index, e.g. world 2 loads
        /// "banners2", only when the index differs from the last one loaded.
        /// </summary>
        public void InitToWorld(bool bundleFromAssets = false)
        {
            if (lastWorldIndex != gm.WorldIndex)
            {
                bannerCollectionData = null;

                lastWorldIndex = gm.WorldIndex;
                bool downloadInProgress = false;

                if (!downloadInProgress)
                {
                    bannerCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("banners" + lastWorldIndex);
                }
                gm.UnloadAssets();
            }
        }

        /// <summary>
        /// On show the machine number is read before InitWindow. On hide the callback is wrapped so
        /// the object deactivates after the caller's callback has run.
        /// </summary>
        public override void ShowWindow(bool show, Action OnActionEnd)
        {
            Action action;
            if (show)
            {
                machineNumber = GameManagerStatics.machineToLoad;
                InitWindow();
                action = OnActionEnd;
            }
            else
            {
                action = delegate()
                {
                    if (OnActionEnd != null)
                    {
                        OnActionEnd();
                    }
                    gameObject.SetActive(false);
                };
            }
            base.ShowWindow(show, action);
        }

        /// <summary>
        /// Takes the next unused pool item, activates it and fills it.
        /// </summary>
        private MachineInfoItem InitInfoItem(SpriteColletionType collType, string spriteName, string txt, float scale = 1f)
        {
            tk2dSpriteCollectionData collection = null;
            switch (collType)
            {
                case SpriteColletionType.graphic:
                    collection = titleIcon.Collection;
                    break;

                case SpriteColletionType.symbol:
                    collection = symbolIcon.Collection;
                    break;
            }
            MachineInfoItem mit = infoItems[actItemIndex++];

            mit.gameObject.SetActive(true);
            mit.Init(collection, spriteName, txt, scale);
            return mit;
        }

        private void AddPulseHighlight(MachineInfoItem mit)
        {
            // Adds a new Highlight component each time; InitWindow stops and destroys these before
            // the next fill.
            Highlight hl = mit.icon.gameObject.AddComponent<Highlight>();
            hl.value = 0.03f;
            hl.StartEffect(HighlightMode.pulse);
        }

        /// <summary>
        /// One shared badge object is shown only when the league bonus is above 0, e.g. 5 shows
        /// "+5%". It is placed at offset (104, -43) from the given row, with z of -0.6.
        /// </summary>
        private void SetPercentsToItem(MachineInfoItem mit, int leagueIndex, League.LeagueInfo al)
        {
            bool active = al.diamondPercents > 0;
            diamondPercents.SetActive(active);
            if (active)
            {
                leagueText.text = string.Format("+{0}%", al.diamondPercents);
                leagueIcon.SetSprite(leagueSprites[leagueIndex]);
                Vector3 pos = mit.transform.localPosition;
                pos.x += 104f;
                pos.y -= 43f;
                pos.z = -0.6f;
                diamondPercents.transform.localPosition = pos;
            }
        }

        void InitWindow()
        {
            gm.LoadMachineConfig(machineNumber);
            MachineInfo mi = gm.machinesInfo[machineNumber];

            infoText.text = mi.name;
            Bounds b = infoText.GetEstimatedMeshBoundsForString(mi.name);

            float pX;
            // Shifts the info icon left by 40% of the title's estimated width plus 30, e.g. width
            // 200 gives -110.
            pX = -(b.size.x * 0.8f * 0.5f) - 30f;
            infoIcon.SetLocalPositionX(pX);
            banner.SetSprite(bannerCollectionData, mi.banner);

            actItemIndex = 0;

            // Clears the highlights and visibility left from the previous fill, so no earlier row
            // stays on screen.
            foreach (MachineInfoItem child in infoItems)
            {
                Highlight hi = child.icon.gameObject.GetComponent<Highlight>();
                if (hi)
                {
                    hi.StopEffect();
                    Destroy(hi);
                }

                child.gameObject.SetActive(false);
            }

            if (gm.machine.HasBonusGameSymbol && gm.machineInfo.hasBonusGame)
            {
                string txt;
                // Thresholds apply to the probability times 100: up to 0.2 is low, up to 0.39 is
                // normal, anything above is big. For example, 0.003 becomes 0.3 and counts as
                // normal.
                float prob = gm.probabilities.bonusGameWanted * 100f;

                if (prob <= 0.2f)
                {
                    txt = CTranslation.Instance.GetText("Machineinfo.LowChance");
                }
                else if (prob <= 0.39f)
                {
                    txt = CTranslation.Instance.GetText("Machineinfo.NormalChance");
                }
                else
                {
                    txt = CTranslation.Instance.GetText("Machineinfo.BigChance");
                }
                InitInfoItem(SpriteColletionType.symbol, gm.machine.specialItems['G'].spriteName, txt, 0.4f);
            }

            int actLeagueIndex;
            // The diamond row is always added; it pulses and carries the league bonus badge.
            KeyValuePair<int, League.LeagueInfo> leagueInfo = gm.league.GetActualLeague(out actLeagueIndex);
            string leagueTxt = CTranslation.Instance.GetText("Machineinfo.Diamonds", gm.probabilities.GetProbabilityInPercents(gm.probabilities.diamonds));
            MachineInfoItem item = InitInfoItem(SpriteColletionType.graphic, "diamant_big", leagueTxt, 0.45f);

            AddPulseHighlight(item);

            SetPercentsToItem(item, actLeagueIndex, leagueInfo.Value);

            leagueTxt = CTranslation.Instance.GetText("Machineinfo.Paylines", gm.payLines.Lines.Count);
            InitInfoItem(SpriteColletionType.graphic, "PayLine", leagueTxt, 1f);

            // The 2x row appears only for machines with fewer than 5 slots.
            if (gm.machine.NumberOfSlots < 5)
            {
                InitInfoItem(SpriteColletionType.graphic, "win2x", CTranslation.Instance.GetText("Machineinfo.Win2x"), 1f);
            }
            // A super wild takes precedence, so the multiplier row shows only without one.
            if (gm.machine.HasSuperWild)
            {
                InitInfoItem(SpriteColletionType.symbol, gm.machine.specialItems['W'].spriteName, CTranslation.Instance.GetText("Machineinfo.SuperWild"), 0.45f);
            }
            else if (gm.machine.HasMultiplikatorWild)
            {
                string multiplikationsList = string.Empty;
                // Joins the first run of digits in each multiplier sprite name, separated by " /",
                // e.g. "w2" and "w3" give " 2x / 3x".
                for (int i = 0; i < gm.machine.multiplikatorSprites.Length; i++)
                {
                    if (i == gm.machine.multiplikatorSprites.Length - 1)
                    {
                        multiplikationsList += string.Format(" {0}x", Regex.Match(gm.machine.multiplikatorSprites[i], @"\d+").Value);
                    }
                    else
                    {
                        multiplikationsList += string.Format(" {0}x /", Regex.Match(gm.machine.multiplikatorSprites[i], @"\d+").Value);
                    }
                }

                InitInfoItem(SpriteColletionType.symbol, gm.machine.specialItems['W'].spriteName, CTranslation.Instance.GetText("MachineInfo.Multiplier", multiplikationsList), 0.45f);
            }

            if (gm.machine.HasMystery)
            {
                InitInfoItem(SpriteColletionType.symbol, gm.machine.specialItems['M'].spriteName, "Mystery", 0.45f);
            }

            if (mi.specialGame)
            {
                MachineInfoItem spItem = null;
                if (gm.machine.HasSpecialScatter)
                {
                    string txt = CTranslation.Instance.GetText("Machineinfo.SpecialGame");
                    // The special game type picks the text. Any other type keeps the generic
                    // special-game text.
                    if (mi.specialGameType == SpecialGameType.megaWin || mi.specialGameType == SpecialGameType.megaWinProgress)
                    {
                        txt = CTranslation.Instance.GetText("Machineinfo.MegaWin");
                    }
                    else if (mi.specialGameType == SpecialGameType.freespins)
                    {
                        txt = CTranslation.Instance.GetText("Machineinfo.Freespins");
                    }
                    else if (mi.specialGameType == SpecialGameType.blazingBitches)
                    {
                        txt = CTranslation.Instance.GetText("Machineinfo.BlazingBitches");
                    }

                    spItem = InitInfoItem(SpriteColletionType.symbol, gm.machine.specialItems['S'].spriteName, txt, 0.4f);
                }
                else
                {
                    spItem = InitInfoItem(SpriteColletionType.graphic, "SpecialGame", CTranslation.Instance.GetText("Machineinfo.SpecialGame"), 1f);
                }

                AddPulseHighlight(spItem);
            }

            if (gm.machine.HasCollectionItem)
            {
                InitInfoItem(SpriteColletionType.symbol, gm.machine.specialItems['C'].spriteName, CTranslation.Instance.GetText("Machineinfo.CollectionItem"), 0.4f);
            }

            // Row j sits at y = 150 - (j/2) * g with integer division, so two rows share each
            // step. The step is 100 for up to 6 rows and 82 above that, e.g. with 7 rows, j = 5
            // gives 150 - 2 * 82 = -14.
            float yPos = 150f;
            float g = actItemIndex <= 6 ? 100f : 82f;

            for (int j = 0; j < actItemIndex; j++)
            {
                infoItems[j].transform.gameObject.SetLocalPositionY(yPos - (float)(j / 2) * g);
            }
        }

        /// <summary>
        /// Clears the pool list and the references held by this window after the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            infoItems.ClearItems();
            infoText = null;
            infoIcon = null;
            banner = null;
            symbolIcon = null;
            diamondPercents = null;
            leagueIcon = null;
            leagueText = null;
            bannerCollectionData = null;
        }
    }
}
