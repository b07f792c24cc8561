/*
 * Shows three quest tabs (royal, in-game and collection), each a draggable list of items built
 * from the game manager's quest data. After checking its references, Start opens the tab named by
 * ShowQuestTab, so that property must be set before the window first starts. Each Show method
 * switches the tab sprites and header colours, activates one list and then builds or refreshes it.
 * Lists are built once from the prefabs and afterwards only re-initialised, except the in-game
 * list, which drops the items queued in InGameQuestsToRemove and lays out the rest again.
 * RafreshTabsInfo writes the count badges. Hiding the window saves stats and refreshes the home
 * screen, and claiming a reward may generate a new in-game quest and show the quest bubble.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenteNix
{
    public class QuestsMenuWindow : Window
    {
        [Header("Prefabs")]
        public RoyalQuestItem royalQuestPrefab;
        public CollectionQuestItem collectQuestPrefab;
        public InGameQuestItem inGameQuestPrefab;

        [Header("Tabs")]

        /// <summary>
        /// boja dok je tab ugasen
        /// </summary>
        public Color offTabColor;
        /// <summary>
        /// boja kada je ukljucen tab
        /// </summary>
        public Color onTabColor;

        public tk2dSprite royalTab;
        public tk2dTextMesh royalTabText;
        public tk2dTextMesh royalTabHeader;
        /// <summary>
        /// upozorenje otkljucanog questa
        /// </summary>
        public Highlight royalTabNumHighlight;
        
        [Space( 10f )]
        public tk2dSprite inGameTab;
        public tk2dSprite inGameNum;
        public tk2dTextMesh inGameTabText;
        public tk2dTextMesh inGameTabHeader;        
        /// <summary>
        /// upozorenje otkljucanog questa
        /// </summary>
        public Highlight inGameTabNumHighlight;

        [Space( 10f )]
        public tk2dSprite collectionTab;
        public tk2dTextMesh collectionTabText;
        public tk2dTextMesh collectionTabHeader;
        /// <summary>
        /// upozorenje otkljucanog questa
        /// </summary>
        public Highlight collectionTabNumHighlight;

        [Header("Items")]

        [Space( 10f )]
        public GameObject royal;
        public DragObject royalItems;

        [Space( 10f )]
        public GameObject inGame;
        public DragObject inGameItems;

        [Space( 10f )]
        public GameObject collection;
        public DragObject collectionItems;

        /// <summary>
        /// koji quest tab se pokazuje uz otvaranje ovog prozora
        /// </summary>
        QuestTab showQuestTab;
        /// <summary>
        /// lista questova
        /// </summary>
        List<RoyalQuestItem> royals = new List<RoyalQuestItem>();
        /// <summary>
        /// lista svih otkljucanih inGameQuestova
        /// </summary>
        List<InGameQuestItem> inGameQuests = new List<InGameQuestItem>();
        /// <summary>
        /// lista inGame questova koje treba maknuti nakon sto se rewardaju
        /// </summary>
        List<InGameQuestItem> inGameQuestsToRemove = new List<InGameQuestItem>();
        /// <summary>
        /// lista questova
        /// </summary>
        List<CollectionQuestItem> collections = new List<CollectionQuestItem>();

        /// <summary>
        /// Items added here are taken out of the list and destroyed the next time the in-game tab
        /// is built while its list is not empty.
        /// </summary>
        public List<InGameQuestItem> InGameQuestsToRemove
        {
            get { return inGameQuestsToRemove; }
        }
        /// <summary>
        /// tip questova koji se prikazuju
        /// </summary>
        public enum QuestTab
        {
            royal = 0,
            inGame,
            collection
        };

        /// <summary>
        /// kojipi quest tab se pokazuje
        /// </summary>
        public QuestTab ShowQuestTab
        {
            set
            {
                showQuestTab = value;
            }

            get
            {
                return showQuestTab;
            }
        }

        /// <summary>
        /// Unity calls Start only once for this component, so the tab switch below runs only on the
        /// window's first activation.
        /// </summary>
        void Start()
        {
            Libs.Assert.IsAssigned(royal);
            Libs.Assert.IsAssigned(royalItems);
            Libs.Assert.IsAssigned(inGame);
            Libs.Assert.IsAssigned(inGameItems);
            Libs.Assert.IsAssigned(collection);
            Libs.Assert.IsAssigned(collectionItems);

            Libs.Assert.IsAssigned(royalTab);
            Libs.Assert.IsAssigned(inGameTab);
            Libs.Assert.IsAssigned(collectionTab);

            Libs.Assert.IsAssigned(royalTabText);
            Libs.Assert.IsAssigned(inGameTabText);
            Libs.Assert.IsAssigned(collectionTabText);

            Libs.Assert.IsAssigned(royalTabNumHighlight);
            Libs.Assert.IsAssigned(inGameTabNumHighlight);
            Libs.Assert.IsAssigned(collectionTabNumHighlight);


            switch (showQuestTab)
            {
                case QuestTab.royal:
                    ShowRoyal();
                    break;
                case QuestTab.inGame:
                    ShowInGame();
                    break;
                case QuestTab.collection:
                    ShowCollections();
                    break;
                default:
                    break;
            }

            RafreshTabsInfo();
        }

        public override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Postavlja info u tabu
        /// </summary>
        /// <param name="tm">text mesh</param>
        /// <param name="hg">highlight</param>
        /// <param name="num">broj prikazan u tabu</param>
        void SetTabInfo(tk2dTextMesh tm, Highlight hg, int num)
        {
            tm.text = Utils.GetNumber(num);
            if (num > 0)
                hg.StartEffect(HighlightMode.rotate);
            else
                hg.StopEffect();
        }

        /// <summary>
        /// Svim obavjestajnim ikonicama postavlja broj otkljucanih questova
        /// </summary>
        public void RafreshTabsInfo()
        {

            SetTabInfo(royalTabText, royalTabNumHighlight, gm.quests.GetNumPendingRoyalQuests());
            // Pending in-game quests take priority, and any pending count is shown on the kruhBg
            // sprite. With none pending, the badge shows the total number of in-game quests: on
            // the blue sprite when there is at least one, and on kruhBg when the list is empty.
            if (gm.quests.GetNumPendingInGameQuests() > 0)
            {
                SetTabInfo(inGameTabText, inGameTabNumHighlight, gm.quests.GetNumPendingInGameQuests());
                inGameNum.SetSprite("kruhBg");
            }
            else
            {
                SetTabInfo(inGameTabText, inGameTabNumHighlight, gm.quests.inGameQuestManager.InGameQuests.Count);
                if (gm.quests.inGameQuestManager.InGameQuests.Count > 0)
                {
                    inGameNum.SetSprite("QuestsNumBg_01_blue");
                }
                else
                {
                    inGameNum.SetSprite("kruhBg");
                }

            }
            SetTabInfo(collectionTabText, collectionTabNumHighlight, gm.quests.GetNumPendingCollectionlQuests());
        }

        void InitRoyals()
        {
            // y offset kod inicijalizacije pozicije
            float yStartPosition = 180f;
            int size = gm.quests.royalQuests.Count;

            // An empty list means the items have never been built; otherwise the existing items
            // are only re-initialised with their same indices.
            if (royals.Count == 0)
            {
                // spacing izmedu itema
                float yOffset = 150;

                for (int i = 0; i < size; i++)
                {
                    RoyalQuestItem item = Instantiate(royalQuestPrefab);
                    
                    item.transform.parent = royalItems.transform;
                    // Items run down from y 180 in steps of 150, so item 0 is at 180, item 2 at
                    // -120 and item 4 at -420, all at x -30 and z -0.2.
                    item.transform.localPosition = new Vector3(-30, yStartPosition - i * yOffset, -0.2f);

                    // Init returns the name that is given to the created object.
                    item.name = item.Init(this, i);
                    royals.Add(item);
                    item = null;
                }
                // The prefab reference is dropped once the list exists, because later calls take
                // the re-init branch and do not instantiate.
                royalQuestPrefab = null;
                // The first drag argument is three item spacings, 450.
                royalItems.InitDrag(3*yOffset, 0f);
            }
            else
            {
                for (int i = 0; i < royals.Count; i++)
                {
                    royals[i].Init(this, i);
                }
            }
        }

        void InitInGameQuests()
        {
            // y offset kod inicijalizacije pozicije
            float yStartPosition = 140;
            // Read before any removals, so the relayout further down places as many items as the
            // manager holds, not as many as the list held.
            int size = gm.quests.inGameQuestManager.InGameQuests.Count;

            if (inGameQuests.Count == 0)
            {
                float yOffset = 230;

                for (int i = 0; i < size; i++)
                {
                    InGameQuestItem item = Instantiate(inGameQuestPrefab);
                    
                    item.transform.parent = inGameItems.transform;
                    item.transform.localPosition = new Vector3(-30, yStartPosition - i * yOffset, -0.2f);

                    item.name = item.Init(this, i);
                    inGameQuests.Add(item);
                    item = null;
                }
                
                // The first drag argument is two item spacings, 460; the returned value is not
                // used here.
                float spacing = inGameItems.InitDrag(2 * yOffset, 0);
            }
            else if (inGameQuestsToRemove.Count > 0)
            {
                InGameQuestItem itemToRemove = null;
   
                // Each pass takes the first queued item and removes it from both lists, so the
                // loop ends once the queue is empty even if an item was not in the shown list.
                while (inGameQuestsToRemove.Count > 0)
                {
                    itemToRemove = inGameQuestsToRemove[0];
                    inGameQuests.Remove(itemToRemove);
                    inGameQuestsToRemove.Remove(itemToRemove);
                    
                    itemToRemove.gameObject.SetActive(false); // odmah maknuto iz vidljivosti, posebna metoda za gasenje bi bila sporija
                    // Detached from the list parent before Destroy, which Unity completes only at
                    // the end of the frame, so the item is no longer a child during the relayout
                    // below.
                    itemToRemove.transform.parent = null;
                    Destroy(itemToRemove.gameObject);
                    itemToRemove = null;
                }

                //postavljanje na novu lokaciju s obzirom na prethodnu
                float yOffset = 230;

                for (int i = 0; i < size; i++)
                {
                    // When the index reaches the end of the list, a fresh item is instantiated, so
                    // the list grows to the manager's count: with 4 items left and 5 quests, index
                    // 4 adds one.
                    if (i == inGameQuests.Count)
                        inGameQuests.Add(Instantiate(inGameQuestPrefab));
                    // Every item is re-parented and placed again from the top, so removed items
                    // leave no gaps: item i goes to y 140 - 230 * i.
                    inGameQuests[i].transform.parent = inGameItems.transform;
                    inGameQuests[i].transform.localPosition = new Vector3(-30, yStartPosition - i * yOffset, -0.2f);
                    inGameQuests[i].name = inGameQuests[i].Init(this, i);
                }
                
                // The list container returns to its origin, dropping the drag offset it had before
                // items were removed.
                inGameItems.transform.localPosition = Vector3.zero;
                inGameItems.InitDrag(2 * yOffset, 0f);

            }
            else
            {
                for (int i = 0; i < inGameQuests.Count; i++)
                {
                    inGameQuests[i].Init(this, i);
                }
            }
        }

        void InitCollections()
        {
            int size = gm.quests.collectionQuests.Count;
            float yStartPosition = 130;

            if (collections.Count == 0)
            {
                // spacing izmedu itema
                float yOffset = 250;

                for (int i = 0; i < size; i++)
                {

                    CollectionQuestItem item = Instantiate(collectQuestPrefab);
                    item.transform.parent = collectionItems.transform;
                    // Items run down from y 130 in steps of 250, so item 1 is at -120 and item 2
                    // at -370; the first drag argument is two spacings, 500.
                    item.transform.localPosition = new Vector3(-30, yStartPosition - i * yOffset, -0.2f);

                    item.name = item.Init(this, i);
                    collections.Add(item);
                    item = null;
                }

                // As with the royal list, the prefab is dropped because later calls only
                // re-initialise existing items.
                collectQuestPrefab=null;
                collectionItems.InitDrag(2 * yOffset, 0f);
            }
            else
            {
                for (int i = 0; i < collections.Count; i++)
                {
                    collections[i].Init(this, i);
                }
            }
        }

        public override void OnHideWindowEnd()
        {
            // Deactivation comes at the end of the hide animation, and the stats are saved as the
            // window closes.
            this.gameObject.Deactivate();
            gm.SaveStats();
        }

        public void OnRewardClaimed()
        {
            InGameQuest quest = gm.quests.inGameQuestManager.GenerateInGameQuest();
            // A new in-game quest is announced only when one is generated; a null result shows
            // nothing.
            if (quest != null)
            {
                // The bubble is given a count of 1, for the single quest just generated, before it
                // is shown.
                windows.questBubble.Init(1);
                windows.ShowWindow(WindowType.questBubble, null, null, null);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The royal and collection lists are cleared here and their two prefab references are
            // dropped; the in-game lists are not touched.
            royals.ClearItems();
            collections.ClearItems();

            royalQuestPrefab = null;
            collectQuestPrefab = null;
        }

        void ShowRoyal()
        {
            // Each Show method sets all three tab sprites and header colours, so whichever tab was
            // on before is switched off.
            royalTab.SetSprite("TabOn");
            inGameTab.SetSprite("TabOff");
            collectionTab.SetSprite("TabOff");

            royalTabHeader.SetColor(onTabColor);
            inGameTabHeader.SetColor(offTabColor);
            collectionTabHeader.SetColor(offTabColor);

            // Only the selected list's object is active; the other two are deactivated.
            royal.Activate();
            inGame.Deactivate();
            collection.Deactivate();

            InitRoyals();
        }

        void ShowInGame()
        {
            royalTab.SetSprite("TabOff");
            inGameTab.SetSprite("TabOn");
            collectionTab.SetSprite("TabOff");

            
            royalTabHeader.SetColor(offTabColor);
            inGameTabHeader.SetColor(onTabColor);
            collectionTabHeader.SetColor(offTabColor);

            royal.Deactivate();
            inGame.Activate();
            collection.Deactivate();

            InitInGameQuests();
        }

        void ShowCollections()
        {
            royalTab.SetSprite("TabOff");
            inGameTab.SetSprite("TabOff");
            collectionTab.SetSprite("TabOn");

            royalTabHeader.SetColor(offTabColor);
            inGameTabHeader.SetColor(offTabColor);
            collectionTabHeader.SetColor(onTabColor);

            royal.Deactivate();
            inGame.Deactivate();
            collection.Activate();

            InitCollections();
        }

        public override void OnStartWindowHide()
        {
            // osvjezavanje info-a na homescreenu
            GameObject hc = GameObject.FindGameObjectWithTag("homeController");
            // The home controller is looked up by tag each time the window starts hiding; when no
            // tagged object or HomeController is found, nothing is refreshed.
            if (hc)
            {
                HomeController h = hc.GetComponent<HomeController>();
                if (h)
                {
                    // Refreshing here makes the home screen show the current credits and quest
                    // number as this window closes.
                    h.RefreshCredits();
                    h.RefreshQuestNumber();
                    h = null;
                }
                hc = null;
            }
        }
    }
}
