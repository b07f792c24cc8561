/*
 * Drives a three-tab tournaments window: two tabs list open tournaments split at highLimit, and
 * the third lists the player's tournament history with a win count. Each tab switch clears the old
 * rows, aborts pending requests and starts a request whose callback lays out rows. The
 * inspector-assigned first row is a template: it is filled in as row zero and clones go below it,
 * so both row lists keep the template at index 0. Showing the window reopens the last tab; hiding
 * it aborts requests, refreshes the home win count and clears the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Libs;
using SolvoTix;

namespace RenteNix
{
    public class TournamentsMenuWindow : Window
    {
        /// <summary>
        /// Number of history entries flagged hasWin; it is recounted on each history load and can
        /// be adjusted through RefreshWinNum.
        /// </summary>
        public int TournamentsHasWins { get; set; }

#region Inspector

        [Space(10)] public tk2dTextMesh creditsText;

        public Color offTabColor;
        public Color onTabColor;

        //------------------
        // Tournaments tab
        //------------------
        [Header("Tabs")]
        public tk2dUIItem tournametsTab;
        public tk2dTextMesh tournametsTabText;
        public tk2dSprite tournametsTabSprite;

        [Space(10)] public tk2dUIItem tournametsLowTab;
        public tk2dTextMesh tournametsLowTabText;
        public tk2dSprite tournametsLowTabSprite;

        //------------------
        // History tab
        //------------------
        [Space(10)] public tk2dUIItem historyTab;
        public tk2dTextMesh tournametshistoryTabText;
        public tk2dSprite historyTabSprite;
        public tk2dTextMesh historyNumero;

        //------------------
        // Tournaments
        //------------------

        [Header("Tournaments")]
        public TournamentItem tournamentItem;

        public GameObject tournaments;
        public DragObject tournamentItems;
        public GameObject tournamentsSlide;
        public Slider tournamentsSlider;
        //-------------------
        // Tournament history
        //-------------------

        [Header("History")]
        public TournamentHistoryItem tournamentHistoryItem;

        public GameObject tournamentHistory;
        public DragObject tournamentHistoryItems;
        public GameObject historySlide;

        [Space(10)] public tk2dTextMesh infoText;

#endregion

        /// <summary>
        /// The tab button object last selected; OnShowWindowEnd uses it to reopen the same tab, and
        /// null means the low tab.
        /// </summary>
        private GameObject actualPage;

        /// <summary>
        /// Boundary between the two tournament tabs: the low tab requests with 0 and this value,
        /// and the high tab with this value and positive infinity.
        /// </summary>
        private float highLimit = 10000f;

        /// <summary>
        /// Rows currently shown; index 0 is the template tournamentItem itself, and later entries
        /// are clones created by DoShowTournaments.
        /// </summary>
        private List<TournamentItem> tournamentAddedItems = new List<TournamentItem>();
        private List<TournamentHistoryItem> tournamentHistoryAddedItems = new List<TournamentHistoryItem>();

#region Unity

        public override void Awake()
        {
            base.Awake();
            // Clears any tournament selection left in the shared statics before the window is
            // used.
            GameManagerStatics.tournamentId = null;

            Assert.IsAssigned(creditsText);

            Assert.IsAssigned(tournametsTab);
            Assert.IsAssigned(tournametsLowTab);
            Assert.IsAssigned(historyTab);

            Assert.IsAssigned(tournametsTabSprite);
            Assert.IsAssigned(tournametsLowTabSprite);
            Assert.IsAssigned(historyTabSprite);

            Assert.IsAssigned(infoText);

            Assert.IsAssigned(tournamentItem);
            Assert.IsAssigned(tournaments);
            Assert.IsAssigned(tournamentItems);
            Assert.IsAssigned(tournamentsSlide);
            Assert.IsAssigned(tournamentsSlider);
            Assert.IsAssigned(historySlide);
            Assert.IsAssigned(historyNumero);

            TournamentsHasWins = 0;
            // Only the template row exists at this point, so this just enables its play button.
            EnableButtons(true);
        }

        public override void OnShowWindowStart()
        {
            base.OnShowWindowStart();

            infoText.text = CSingleton<CTranslation>.Instance.GetText("Base.Loading");
            gm.ClearTournament();

            // Templates and slide controls stay hidden until a result arrives and
            // DoShowTournaments or ShowTournamentsHistory activates them.
            tournamentItem.gameObject.Deactivate();
            tournamentHistoryItem.gameObject.Deactivate();
            tournamentsSlide.Deactivate();
            historySlide.Deactivate();
            RefreshCredits();
        }

        public void RefreshCredits()
        {
            creditsText.text = Utils.GetNumberWithSign(gm.ActualCredits);
        }

        public override void OnShowWindowEnd()
        {
            base.OnShowWindowEnd();

            // Reopens the tab last chosen; the first showing, with actualPage unset, lands on the
            // low tab.
            if (actualPage == null || actualPage == tournametsLowTab.gameObject)
            {
                TabShowTournamentsLow();
            }
            else if (actualPage == tournametsTab.gameObject)
            {
                TabShowTournamentsHigh();
            }
            else
            {
                TabShowHistory();
            }
        }

        public override void OnHideWindowEnd()
        {
            base.OnHideWindowEnd();
            ClearItems();
        }

        public override void OnStartWindowHide()
        {
            base.OnStartWindowHide();
            // Stops outstanding tournament requests as the window starts hiding, then has the home
            // controller refresh its tournament win number.
            CSingleton<Tournaments>.Instance.AbortRequests();
            HomeController homeController = Utils.FindComponentByObjectTag<HomeController>("homeController");

            if (homeController)
            {
                homeController.RefreshTournamentsWinNumber();
                homeController = null;
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();

            gm.FontObserver.RegisterText(infoText);

            // Each subscription has a matching removal in OnDisable, so enabling repeatedly does
            // not stack handlers.
            tournametsTab.OnClick += TabShowTournamentsHigh;
            tournametsLowTab.OnClick += TabShowTournamentsLow;
            historyTab.OnClick += TabShowHistory;
        }

        public override void OnDisable()
        {
            // Checks IsNull first, so disabling after the GameManager singleton is gone does not
            // reach it through gm.
            if (!CSingleton<GameManager>.IsNull)
            {
                gm.FontObserver.UnregisterText(infoText);
            }

            base.OnDisable();

            tournametsTab.OnClick -= TabShowTournamentsHigh;
            tournametsLowTab.OnClick -= TabShowTournamentsLow;
            historyTab.OnClick -= TabShowHistory;
        }

#endregion

        // clear items
        private void ClearItems()
        {
            // Starts at 1 because index 0 is the template row, which is kept and only deactivated,
            // while each clone is destroyed.
            for (int i = 1; i < tournamentAddedItems.Count; i++)
            {
                Destroy(tournamentAddedItems[i].gameObject);
            }
            tournamentAddedItems.ClearItems();
            tournamentItem.gameObject.Deactivate();

            for (int i = 1; i < tournamentHistoryAddedItems.Count; i++)
            {
                Destroy(tournamentHistoryAddedItems[i].gameObject);
            }
            tournamentHistoryAddedItems.ClearItems();
            tournamentHistoryItem.gameObject.Deactivate();
        }

        /// <summary>
        /// Common reset run by every tab. It removes old rows, cancels the previous tab's requests
        /// and shows the loading text. If Utils.IsOffline reports offline, an error text replaces
        /// it, but the tab still starts its request afterwards.
        /// </summary>
        private void BeforeShowTab()
        {
            ClearItems();
            CSingleton<Tournaments>.Instance.AbortRequests();
            infoText.text = CSingleton<CTranslation>.Instance.GetText("Base.Loading");
            infoText.Activate();

            if (Utils.IsOffline(string.Empty))
            {
                infoText.text = CSingleton<CTranslation>.Instance.GetText("Profile.Error");
            }
        }

#region Tabs

        private void TabShowTournamentsHigh()
        {
            BeforeShowTab();
            actualPage = tournametsTab.gameObject;
            tournametsTabSprite.SetSprite("TabOn");
            tournametsLowTabSprite.SetSprite("TabOff");
            historyTabSprite.SetSprite("TabOff");
            tournametsLowTabText.SetColor(offTabColor);
            tournametsTabText.SetColor(onTabColor);
            tournametshistoryTabText.SetColor(offTabColor);
            tournaments.Activate();
            tournamentHistory.Deactivate();

            tournamentsSlider.InitPositionToMax();

            Tournaments helper = CSingleton<Tournaments>.Instance;
            // Requests tournaments from highLimit upward; ShowTournaments receives the list when
            // the request finishes.
            StartCoroutine(helper.HitForTournaments(ShowTournaments, highLimit, float.PositiveInfinity));
            helper = null;
        }

        private void TabShowTournamentsLow()
        {
            BeforeShowTab();
            actualPage = tournametsLowTab.gameObject;
            tournametsTabSprite.SetSprite("TabOff");
            tournametsLowTabSprite.SetSprite("TabOn");
            historyTabSprite.SetSprite("TabOff");
            tournametsLowTabText.SetColor(onTabColor);
            tournametsTabText.SetColor(offTabColor);
            tournametshistoryTabText.SetColor(offTabColor);
            tournaments.Activate();
            tournamentHistory.Deactivate();

            tournamentsSlider.InitPositionToMax();

            Tournaments helper = CSingleton<Tournaments>.Instance;
            // Requests the range from 0 to highLimit for the low tab.
            StartCoroutine(helper.HitForTournaments(ShowTournaments, 0, highLimit));
            helper = null;
        }

        private void TabShowHistory()
        {
            BeforeShowTab();
            actualPage = historyTab.gameObject;
            tournametsTabSprite.SetSprite("TabOff");
            tournametsLowTabSprite.SetSprite("TabOff");
            historyTabSprite.SetSprite("TabOn");
            tournametsLowTabText.SetColor(offTabColor);
            tournametsTabText.SetColor(offTabColor);
            tournametshistoryTabText.SetColor(onTabColor);
            // The history tab has no slider reset here; ShowTournamentsHistory resets its drag
            // area when there are more than eight rows.
            tournaments.Deactivate();
            tournamentHistory.Activate();

            Tournaments helper = CSingleton<Tournaments>.Instance;
            StartCoroutine(helper.HitForTournamentsHistory(ShowTournamentsHistory));
            helper = null;
        }

#endregion

        private void ShowTournaments(List<TournamentInfo> tournaments)
        {
            // Layout runs as a coroutine so that it can wait for the end of the frame before
            // activating rows.
            StartCoroutine(DoShowTournaments(tournaments));
        }

        private IEnumerator DoShowTournaments(List<TournamentInfo> tournaments)
        {
            // A null list and an empty list both show the no-tournaments text; in the null case
            // the coroutine simply runs to its end.
            if (tournaments == null)
            {
                tournamentsSlide.Deactivate();
                infoText.text = CSingleton<CTranslation>.Instance.GetText("Tournaments.NoTournamentsMoment");
            }
            else
            {
                if (tournaments.Count == 0)
                {
                    tournamentsSlide.Deactivate();
                    infoText.text = CSingleton<CTranslation>.Instance.GetText("Tournaments.NoTournamentsMoment");
                    yield break;
                }

                // Rows are 250 units apart, starting at 140: row 0 sits at 140, row 1 at -110 and
                // row 2 at -360.
                float startY = 140;
                float yDf = 250f;

                infoText.Deactivate();

                tournamentItem.Set(tournaments[0]);
                tournamentItem.gameObject.SetLocalPositionY(startY);
                tournamentAddedItems.Add(tournamentItem);

                // instantiate rest
                for (int i = 1; i < tournaments.Count; i++)
                {
                    // Clones copy the template's current state and are parented beside it; each
                    // clone's z is set to -0.2.
                    TournamentItem newItem = Instantiate(tournamentItem);
                    newItem.Set(tournaments[i]);
                    newItem.transform.parent = tournamentItem.transform.parent;
                    newItem.transform.localPosition = new Vector3(0, startY - i * yDf, -0.2f);
                    tournamentAddedItems.Add(newItem);
                }

                // All rows are activated together after the frame ends, and each refreshes its
                // material once it is active.
                yield return new WaitForEndOfFrame();

                foreach (TournamentItem item in tournamentAddedItems)
                {
                    item.gameObject.Activate();
                    item.RefreshMaterial();
                }

                // Two rows fit without scrolling; from three rows on, the slide control and
                // dragging are enabled.
                bool wannaSlide = tournaments.Count > 2;
                tournamentsSlide.SetActive(wannaSlide);

                if (wannaSlide)
                {
                    tournamentItems.OnUpdatePosition = UpdateTournamentItemsPositions;
                    tournamentItems.gameObject.SetLocalPositionY(0);
                    tournamentItems.InitPositionToMax();
                    // Drag range set to the rows past the two that fit.
                    tournamentItems.InitDrag((tournaments.Count - 2) * yDf, 0);
                    // Runs the position callback once so that each row's CheckActivation state
                    // matches the initial scroll.
                    UpdateTournamentItemsPositions(0);
                }
            }
        }

        /// <summary>
        /// Called by the drag object on each position change; pc is not read, and each row decides
        /// its own activation.
        /// </summary>
        private void UpdateTournamentItemsPositions(float pc)
        {
            foreach (TournamentItem item in tournamentAddedItems)
            {
                item.CheckActivation();
            }
        }

        /// <summary>
        /// Adds to the win count and rewrites the history tab number; calling it with 0 only
        /// refreshes the text.
        /// </summary>
        public void RefreshWinNum(int add)
        {
            TournamentsHasWins += add;
            historyNumero.text = Utils.GetNumber(TournamentsHasWins, 9);
        }

        private void ShowTournamentsHistory(List<UserTournamentInfo> tournaments)
        {
            // A null list shows the error text, and an empty list shows the no-history text.
            if (tournaments == null)
            {
                infoText.text = CSingleton<CTranslation>.Instance.GetText("Profile.Error");
            }
            else
            {
                if (tournaments.Count == 0)
                {
                    tournamentItem.gameObject.Deactivate();
                    infoText.text = CSingleton<CTranslation>.Instance.GetText("Tournaments.NoTournamentsHistory");
                    return;
                }

                // History rows are 50 units apart starting at 190, with x at -30, so row 3 sits at
                // 190 - 3 * 50 = 40.
                float startY = 190f;
                float yDf = 50f;

                infoText.Deactivate();
                // The win count is rebuilt from zero as rows are created, adding one for each
                // entry with hasWin.
                TournamentsHasWins = 0;

                // i is the row index passed to Set and used for the position; it runs alongside j
                // and equals it for the clones.
                int i = 0;

                tournamentHistoryItem.Set(i, tournaments[0]);
                tournamentHistoryItem.gameObject.SetLocalPositionY(startY);
                tournamentHistoryAddedItems.Add(tournamentHistoryItem);

                if (tournaments[0].hasWin)
                {
                    TournamentsHasWins++;
                }

                i++;

                // instantiate rest
                for (int j = 1; j < tournaments.Count; j++)
                {
                    TournamentHistoryItem newItem = Instantiate(tournamentHistoryItem);
                    newItem.Set(i, tournaments[j]);
                    if (tournaments[j].hasWin)
                    {
                        TournamentsHasWins++;
                    }
                    newItem.transform.parent = tournamentHistoryItem.transform.parent;
                    newItem.transform.localPosition = new Vector3(-30, startY - i * yDf, -0.2f);
                    tournamentHistoryAddedItems.Add(newItem);
                    i++;
                }

                // Writes the recounted wins to historyNumero.
                RefreshWinNum(0);

                foreach (TournamentHistoryItem item in tournamentHistoryAddedItems)
                {
                    item.gameObject.Activate();
                }

                // Eight rows fit; for example, 12 entries give a drag range of (12 - 8) * 50 =
                // 200.
                bool wannaSlide = tournaments.Count > 8;

                historySlide.SetActive(wannaSlide);

                if (wannaSlide)
                {
                    tournamentHistoryItems.OnUpdatePosition = UpdateTournamentHistoryPositions;
                    tournamentHistoryItems.gameObject.SetLocalPositionY(0);
                    tournamentHistoryItems.InitPositionToMax();
                    // Drag range set to the rows past the eight that fit, 50 units each.
                    tournamentHistoryItems.InitDrag((tournaments.Count - 8) * yDf, 0);
                    UpdateTournamentHistoryPositions(0);
                }
            }
        }

        private void UpdateTournamentHistoryPositions(float pc)
        {
            foreach (TournamentHistoryItem item in tournamentHistoryAddedItems)
            {
                item.CheckActivation();
            }
        }

        /// <summary>
        /// Sets the template's button directly and the clones from index 1, so it also works before
        /// any list is loaded.
        /// </summary>
        public void EnableButtons(bool en)
        {
            tournamentItem.playButton.enabled = en;

            for (int i = 1; i < tournamentAddedItems.Count; i++)
            {
                tournamentAddedItems[i].playButton.enabled = en;
            }
        }

        /// <summary>
        /// Drops the window's references to scene objects and empties both row lists.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            actualPage = null;
            tournametsTab = null;
            tournametsTabSprite = null;
            historyTab = null;
            historyTabSprite = null;
            tournamentItem = null;
            tournaments = null;
            tournamentItems = null;
            tournamentsSlide = null;
            tournamentHistoryItem = null;
            tournamentHistory = null;
            tournamentHistoryItems = null;
            historySlide = null;
            infoText = null;

            tournamentAddedItems.ClearItems();
            tournamentAddedItems = null;

            tournamentHistoryAddedItems.ClearItems();
            tournamentHistoryAddedItems = null;
        }
    }
}
