/*
 * Checks quest loading, generation and progress, the quest menu and info pop-up, the quest
 * bubbles, tutorial steps, the level bonus and the side info panel. Most tests write the game's
 * storage keys directly and read back what the windows show. Fill gives components their inspector
 * parts as child objects, and Prefab does the same for list-item templates kept asleep under an
 * inactive holder. StoreQuest writes a quest in the stored key layout. Reload builds a fresh
 * in-game quest manager from storage, so a test sees what the next start would restore. Level 30
 * is expected to unlock machines 1 to 5 with a maximum bet of 5000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Storage = Libs.Storage;
using Utils = Libs.Utils;
using RenteNix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Quests, their windows, the tutorial, level progress and the side panel, run from what a scene holds.
	public class QuestTests : GameTest
	{
		/// <summary>
		/// Namespaced component types that Fill still creates. Components in the global namespace
		/// are always created, and every other namespaced type is left unset.
		/// </summary>
		private static readonly Type[] parts = { typeof(Highlight), typeof(DragObject), typeof(AlphaHelper), typeof(ProgressBar), typeof(Transform) };

		// Gives each unset inspector part of a component a child object holding it, as the scene would.
		private static T Fill<T>(T c) where T : Component
		{
			// Walks up the type chain, stopping before MonoBehaviourGM or MonoBehaviour, so only
			// the game's own fields are filled.
			for (Type t = c.GetType(); t != typeof(MonoBehaviourGM) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					// Only fields the inspector would hold (public or marked SerializeField) are
					// filled, and any already holding a live object are kept.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || (f.GetValue(c) as UnityEngine.Object) != null)
						continue;
					GameObject go = new GameObject(f.Name);
					go.transform.SetParent(c.transform, false);
					if (ft == typeof(GameObject))
						f.SetValue(c, go);
					else if (ft == typeof(tk2dSpriteCollectionData))
						f.SetValue(c, new tk2dSpriteCollectionData());
					else if (typeof(Component).IsAssignableFrom(ft) && (ft.Namespace == null || parts.Contains(ft)))
					{
						// A Transform field takes the child's own transform; any other component
						// is added to the child.
						f.SetValue(c, ft == typeof(Transform) ? go.transform : go.AddComponent(ft));
						if (ft == typeof(tk2dTextMesh))
							((tk2dTextMesh)f.GetValue(c)).font = new tk2dFontData { name = "coll_Arial32 data" };
					}
					else
						UnityEngine.Object.DestroyImmediate(go);
				}
			}
			return c;
		}

		// A prefab: filled, kept under an inactive holder so that only its copies run.
		private static T Prefab<T>() where T : Component
		{
			GameObject holder = new GameObject("prefabs");
			// The holder is deactivated before the prefab is parented to it, so the template never
			// runs; only copies made from it do.
			holder.SetActive(false);
			T p = Create<T>();
			p.transform.SetParent(holder.transform, false);
			return Fill(p);
		}

		private static GameManager Gm(int level)
		{
			GameManager gm = GameManager.Instance;
			gm.ActualLevel = level;
			return gm;
		}

		private static Windows Scene()
		{
			new GameObject("loadingController").AddComponent<LoadingController>();
			GameObject w = new GameObject("windows") { tag = "windows" };
			return w.AddComponent<Windows>();
		}

		// A quest stored as the game stores it, for the machine with this asset.
		private static void StoreQuest(int asset, string type, int endValue, int bet, int minutes, DateTime started, int value = 0)
		{
			// All keys of one quest share the "ingamequest_" + asset prefix. The reward factor
			// (10) and level (30) are always the same, and the start time is stored as its
			// ToString text.
			string k = "ingamequest_" + asset;
			Storage.SetString(k, type);
			Storage.SetInt(k + "_endValue", endValue);
			Storage.SetInt(k + "_questBet", bet);
			Storage.SetInt(k + "_endTime", minutes);
			Storage.SetInt(k + "_questReward", 10);
			Storage.SetInt(k + "_value", value);
			Storage.SetInt(k + "_level", 30);
			Storage.SetString(k + "_timeStarted", started.ToString());
		}

		private static InGameQuestManager Reload(GameManager gm)
		{
			// Built from the current manager's quest types, so the restored quests are matched
			// against the same type list.
			return new InGameQuestManager(gm.quests.inGameQuestManager.InGameQuestTypes, gm, 6, 360, 6, 30);
		}

		[Fact]
		public void QuestsLoadWithSavedCountsAndCollectionsCountToNeeded()
		{
			// A stored claim level of 1 for SPINS, 9 collected for collection 1, and 1000 spins
			// set up the counts read below.
			Storage.SetInt("quest_SPINS_claim", 1);
			Storage.SetInt("quest_coll_1_collected", 9);
			Storage.SetString("stat_SPINS", "1000");
			Quests q = Gm(1).quests;

			Assert.Equal(11, q.royalQuests.Count);
			Assert.Equal(new[] { "SPINS", "SYMBOLS", "BONUS_GAMES" }, q.inGameQuestManager.InGameQuestTypes.Select(t => t.type));
			Assert.Equal(5, q.inGameQuestManager.InGameQuestTypes[0].levelRewards.Count);
			Assert.Equal(new[] { 1, 2, 3 }, q.collectionQuests.Keys);
			Assert.Equal(0.05f, (float)q.collectionQuests[1].probability, 3);
			Assert.Equal(1, q.royalQuests[0].ClaimedLevel);
			// 1000 spins reach both targets, one of them claimed.
			Assert.Equal(1, q.GetNumPendingRoyalQuests());
			Assert.Equal(0, q.GetNumPendingCollectionlQuests());

			// Starting from the stored 9, two increments end at 10, not 11: the count is expected
			// to stop at the needed amount, which makes the collection done.
			q.IncActualCollectionQuest(1);
			q.IncActualCollectionQuest(1);
			Assert.Equal(10, q.collectionQuests[1].collected);
			Assert.True(q.IsCollectionDone(1));
			Assert.Equal(1, q.GetNumPendingCollectionlQuests());
			// Two pending quests: the unclaimed royal target and the finished collection.
			Assert.Equal(2, q.GetNumPendingQuests());
			// SetDone moves the collection out of pending, so the done count rises to 2.
			q.collectionQuests[1].SetDone();
			Assert.Equal(0, q.GetNumPendingCollectionlQuests());
			Assert.Equal(2, q.GetNumDoneQuests());
		}

		[Fact]
		public void GenerationGivesOneQuestPerUnlockedMachineFromTheLevelsConfig()
		{
			GameManager gm = Gm(29);
			InGameQuestManager m = gm.quests.inGameQuestManager;
			// At level 29 nothing is generated.
			Assert.Null(m.GenerateInGameQuest());

			// Generation is random, so it is repeated 20 times to cover the spread of difficulties
			// and types.
			for (int round = 0; round < 20; round++)
			{
				gm.ActualLevel = 30;
				var made = new List<InGameQuest>();
				InGameQuest q;
				// Generation returns null once every unlocked machine has a quest, which ends the
				// loop.
				while ((q = m.GenerateInGameQuest()) != null)
					made.Add(q);
				// Machines 1-5 are unlocked at 30; each gets one quest and no more.
				Assert.Equal(new[] { 1, 2, 3, 4, 5 }, made.Select(x => x.AssetNumber).OrderBy(a => a));
				foreach (InGameQuest x in made)
				{
					InGameQuestInfo info = x.QuestInfo;
					// The end value may differ from the difficulty's base value by up to value ×
					// random coefficient. For a base of 100 with coefficient 0.2, r is 20 and
					// anything from 80 to 120 passes.
					int d = x.Difficulty, val = info.GetEndValue(d), r = (int)(val * info.GetRandomCoeff(d));
					Assert.InRange(x.GetEndValue(), val - r, val + r);
					// The duration in minutes follows the same spread around the difficulty's
					// time, with one minute of slack on each side.
					Assert.InRange((x.EndTime - x.TimeStarted).TotalMinutes, info.GetTime(d) * (1 - info.GetRandomCoeff(d)) - 1, info.GetTime(d) * (1 + info.GetRandomCoeff(d)) + 1);
					// The bet on offer closest to the max bet 5000 x betCoeff.
					int want = (int)(5000 * info.GetBetCoeff(d));
					Assert.Equal(gm.bets.Keys.OrderBy(b => Math.Abs(b - want)).First(), x.QuestBet);
					// The reward is the stored factor times the 5000 maximum bet, rounded by
					// RoundToNumber with 5.
					Assert.Equal(Utils.RoundToNumber(Storage.GetInt("ingamequest_" + x.AssetNumber + "_questReward") * 5000L, 5), x.GetReward());
				}
				// Machines 3 and 5 have no bonus game.
				Assert.DoesNotContain(made, x => (x.AssetNumber == 3 || x.AssetNumber == 5) && x.QuestInfo.type == "BONUS_GAMES");
				foreach (InGameQuest x in made)
					m.RemoveQuest(x);
			}
			// The absence of this key shows that removal deleted the stored quest.
			Assert.False(Storage.HasKey("ingamequest_1"));
		}

		[Fact]
		public void StoredQuestsAdvanceAtTheirBetAndExpiredUnfinishedOnesAreDropped()
		{
			GameManager gm = Gm(30);
			DateTime now = Utils.Now();
			StoreQuest(1, "SPINS", 2, 500, 60, now);
			// Machines 2 and 3 both started two hours ago on 60-minute quests. Only machine 3 has
			// its one bonus game done.
			StoreQuest(2, "BONUS_GAMES", 1, 200, 60, now.AddHours(-2));
			StoreQuest(3, "BONUS_GAMES", 1, 200, 60, now.AddHours(-2), 1);
			StoreQuest(4, "OLD_TYPE", 1, 200, 60, now);
			InGameQuestManager m = Reload(gm);

			// Machine 2's time ran out unfinished; machine 3's finished quest stays to be claimed;
			// machine 4's stored type is unknown, so nothing is restored for it.
			Assert.Equal(new[] { 1, 3 }, m.InGameQuests.Select(q => q.AssetNumber));
			Assert.False(Storage.HasKey("ingamequest_2"));
			InGameQuest spins = m.GetQuest(1);
			// A spin at bet 200 does not count for a quest on bet 500. Neither does a bonus game
			// on a spins quest, nor a spin on a machine with no quest.
			gm.lastSpinBet = 200;
			m.CheckQuestProgress(1, "SPINS");
			m.CheckQuestProgress(1, "BONUS_GAMES");
			m.CheckQuestProgress(2, "SPINS");
			Assert.Equal(0, spins.Value);
			gm.lastSpinBet = 500;
			// Two spins at the quest's bet reach its end value of 2.
			m.CheckQuestProgress(1, "SPINS");
			m.CheckQuestProgress(1, "SPINS");
			Assert.True(spins.IsDone());
			// A manager reloaded from storage sees the value 2, so progress is saved as it is
			// counted.
			Assert.Equal(2, Reload(gm).GetQuest(1).Value);
		}

		private QuestsMenuWindow Menu(Windows windows, QuestsMenuWindow.QuestTab tab)
		{
			GameObject go = new GameObject("questsMenu");
			go.SetActive(false);
			go.transform.SetParent(windows.transform);
			// The menu is filled while still inactive under the windows object, so it wakes only
			// when opened.
			QuestsMenuWindow w = Fill(go.AddComponent<QuestsMenuWindow>());
			w.royalQuestPrefab = Prefab<RoyalQuestItem>();
			w.collectQuestPrefab = Prefab<CollectionQuestItem>();
			InGameQuestItem card = Prefab<InGameQuestItem>();
			// Each in-game card's machine icon gets its own parts and a Highlight on its object.
			Fill(card.machineIcon).gameObject.AddComponent<Highlight>();
			w.inGameQuestPrefab = card;
			w.ShowQuestTab = tab;
			// Registering the menu on the windows object lets ShowWindow with questsMenu find it.
			windows.questsMenu = w;
			return w;
		}

		private static QuestBubbleSimple Bubble(Windows windows)
		{
			GameObject go = new GameObject("questBubble");
			go.SetActive(false);
			go.transform.SetParent(windows.transform);
			// Registered like the menu, so showing the questBubble window type reaches this
			// bubble.
			return windows.questBubble = Fill(go.AddComponent<QuestBubbleSimple>());
		}

		[Fact]
		public void QuestsMenuShowsTabsAndPaysEachClaimOnce()
		{
			GameManager gm = Gm(30);
			// Collection 2 is complete and 10 big wins are on record, so the collection tab counts
			// one pending claim.
			Storage.SetInt("quest_coll_2_collected", 10);
			Storage.SetString("stat_BIG_WIN", "10");
			Windows windows = Scene();
			QuestsMenuWindow w = Menu(windows, QuestsMenuWindow.QuestTab.collection);
			windows.ShowWindow(WindowType.questsMenu);
			Host.Run(30);

			Assert.True(w.collection.activeSelf);
			Assert.False(w.royal.activeSelf);
			Assert.Equal("1", w.collectionTabText.text);
			Assert.True(w.collectionTabNumHighlight.IsRunning);
			CollectionQuestItem[] rows = w.collectionItems.GetComponentsInChildren<CollectionQuestItem>();
			Assert.Equal(new[] { "Gold Coins", "Pearls", "Shells" }, rows.Select(r => r.name));
			Assert.Equal("Collect pearls", rows[1].description.text);
			Assert.Equal("10/10", rows[1].infoText.text);
			// The first collection is not complete, so its claim button stays hidden.
			Assert.False(rows[0].claimButton.gameObject.activeSelf);

			long credits = gm.ActualCredits;
			rows[1].claimButton.SimulateClick();
			// A second click pays nothing more: the first claim of 2000 marks the reward claimed
			// and drops the tab count to 0.
			rows[1].claimButton.SimulateClick();
			Assert.Equal(credits + 2000, (long)gm.ActualCredits);
			Assert.True(gm.quests.collectionQuests[2].RewardClaimed());
			Assert.True(rows[1].infoDone.activeSelf);
			Assert.Equal("0", w.collectionTabText.text);

			// Royal rows: big wins reached their one target.
			gm.quests.royalQuests.ForEach(q => q.ClaimedLevel = q.ClaimedLevel);
			// ShowRoyal is private, so it is called by reflection to build the royal rows without
			// switching tabs.
			typeof(QuestsMenuWindow).GetMethod("ShowRoyal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w, null);
			RoyalQuestItem big = w.royalItems.GetComponentsInChildren<RoyalQuestItem>().Single(r => r.name == "r_bigwin");
			Assert.Equal("Get 10 big wins", big.description.text);
			Assert.Equal("10 / 10", big.progressText.text);
			big.claimButton.SimulateClick();
			big.claimButton.SimulateClick();
			// The royal claim pays 1000 more, for a total gain of 3000, and stores claim level 1
			// for BIG_WIN.
			Assert.Equal(credits + 3000, (long)gm.ActualCredits);
			Assert.Equal(1, Storage.GetInt("quest_BIG_WIN_claim"));
			Assert.True(big.infoDone.activeSelf);
		}

		[Fact]
		public void InGameClaimPaysRewardTimesOldMaxBetAndTheTabShowsTheNewQuestAtOnce()
		{
			GameManager gm = Gm(30);
			DateTime now = Utils.Now();
			// The stored value 2 equals the end value, so the quest is already done and claimable.
			StoreQuest(1, "SPINS", 2, 500, 45, now, 2);
			gm.quests.inGameQuestManager = Reload(gm);
			Windows windows = Scene();
			QuestBubbleSimple bubble = Bubble(windows);
			QuestsMenuWindow w = Menu(windows, QuestsMenuWindow.QuestTab.inGame);
			windows.ShowWindow(WindowType.questsMenu);
			Host.Run(30);

			InGameQuestItem card = w.inGameItems.GetComponentInChildren<InGameQuestItem>();
			Assert.Equal("SPINS", card.name);
			Assert.Equal("Spin 2 times", card.description.text);
			Assert.True(card.claimButton.gameObject.activeSelf);
			Assert.Equal("1", w.inGameTabText.text);

			long credits = gm.ActualCredits;
			InGameQuest old = gm.quests.inGameQuestManager.GetQuest(1);
			card.claimButton.SimulateClick();
			// 10 x the old max bet 5000 at level 30.
			Assert.Equal(credits + 50000, (long)gm.ActualCredits);
			Assert.DoesNotContain(old, gm.quests.inGameQuestManager.InGameQuests);
			// Before the first quest is ever generated, a claim brings a new one and its bubble.
			Assert.Single(gm.quests.inGameQuestManager.InGameQuests);
			Host.Run(10);
			// The new quest's bubble appears within 10 steps and counts one quest.
			Assert.True(bubble.gameObject.activeSelf);
			Assert.Equal("1", bubble.numText.text);

			// The claimed card is gone and the tab at once shows the new quest's card and counts it.
			Assert.Equal("1", w.inGameTabText.text);
			// ShowInGame is private, so it is called by reflection to rebuild the tab's cards from
			// the current quests.
			typeof(QuestsMenuWindow).GetMethod("ShowInGame", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w, null);
			Host.Run(3);
			card = w.inGameItems.GetComponentsInChildren<InGameQuestItem>().Single();
			Assert.Equal(gm.quests.inGameQuestManager.InGameQuests[0].Description, card.description.text);
			// The card timer reads hours:minutes:seconds.
			Assert.Matches(@"^\d+:\d\d:\d\d$", card.timer.text);
		}


		private static tk2dSpriteCollectionData Sprites(params string[] names)
		{
			// Only the sprite names are set, which is enough for sprite lookups by name.
			return new tk2dSpriteCollectionData { spriteDefinitions = names.Select(n => new tk2dSpriteDefinition { name = n }).ToArray() };
		}

		[Fact]
		public void RoyalPopupShowsAtInfoStepsAndTheTargetAndClaimOpensTheMenu()
		{
			GameManager gm = Gm(30);
			QuestInfoWindow w = Fill(Create<QuestInfoWindow>());
			Host.Run(2);
			// Sets the spins stat, checks whether the pop-up wants to show, and records whether it
			// is visible 10 steps later. It then waits 300 steps so the pop-up has hidden itself
			// before the next call.
			Func<int, bool> shows = stat =>
			{
				Storage.SetString("stat_SPINS", stat.ToString());
				w.CheckProgressValueToAdd(GlobalStatsConstants.SPINS);
				w.TryShow();
				Host.Run(10);
				bool shown = !w.Hidden;
				Host.Run(300);
				return shown;
			};

			// Reaching 25 of 100 shows the pop-up as an Info step with the bar a quarter full.
			// Moving to 26 does not, 99 shows again, 100 shows as Completed with Claim, and 101
			// does not.
			Assert.True(shows(25));
			Assert.Equal("Spin 100 times", w.description.text);
			Assert.Equal("25 / 100", w.progressBarText.text);
			Assert.Equal("Info", w.claimText.text);
			Assert.Equal(0.25f, w.progressBar.ClipRect.width);
			Assert.True(w.Hidden);
			// Hidden, the anchor sits 50 pixels up; shown, it is at 0.
			Assert.Equal(50f, w.anchor.AnchorOffsetPixels.y);
			Assert.False(shows(26));
			Assert.True(shows(99));
			Assert.True(shows(100));
			Assert.Equal("Completed", w.progressBarText.text);
			Assert.Equal("Claim", w.claimText.text);
			Assert.False(shows(101));

			Storage.SetString("stat_SPINS", "100");
			w.CheckProgressValueToAdd(GlobalStatsConstants.SPINS);
			w.TryShow();
			Host.Run(30);
			Assert.Equal(0f, w.anchor.AnchorOffsetPixels.y);
			// Claiming marks the quest tutorial step done and asks for the quests menu at the next
			// scene start. The static is reset so later tests do not open it.
			w.claimButton.SimulateClick();
			w.closeButton.SimulateClick();
			Host.Run(30);
			Assert.True(w.Hidden);
			Assert.True(Storage.GetBool("tut_home_quest"));
			Assert.Equal(WindowType.questsMenu, GameManagerStatics.openWindowAtSceneStart);
			GameManagerStatics.openWindowAtSceneStart = WindowType.none;

			gm.ActualLevel = 29;
			// Below level 30 the pop-up does not show, even at a reporting step.
			Assert.False(shows(25));
		}

		[Fact]
		public void BubblesTellTheQuestsAndFlyToTheQuestButton()
		{
			GameManager gm = Gm(30);
			// The quest runs for 26 × 60 + 45 minutes, which the bubble shows as 26:45 less any
			// time already passed.
			StoreQuest(1, "SPINS", 40, 500, 26 * 60 + 45, Utils.Now());
			InGameQuest quest = Reload(gm).GetQuest(1);
			Windows windows = Scene();
			GameObject questButton = new GameObject("questButton");
			questButton.transform.position = new Vector3(300, 200, 0);

			GameObject go = new GameObject("questBubble");
			go.SetActive(false);
			QuestBubble bubble = Fill(go.AddComponent<QuestBubble>());
			bubble.panelsCollection = Sprites("btnSpin");
			bubble.questButton = questButton;
			bubble.ShowWindow(true);
			bubble.InitQuest(quest);
			Host.Run(30);
			Assert.Equal("40x", bubble.questEndValue.text);
			Assert.Equal("btnSpin", bubble.questIcon.CurrentSprite.name);
			// The reward is the stored factor 10 times the maximum bet 5000.
			Assert.Equal("50,000", bubble.reward.text);
			Assert.Matches(@"^Time: 26:4[45]:\d\d$", bubble.timeRemaining.text);

			QuestBubbleSimple simple = Bubble(windows);
			simple.questButton = questButton;
			simple.newQuests.font = simple.youHave.font = new tk2dFontData { name = "coll_Arial32 data", lineHeight = 20 };
			// Each Init centres the two lines from the same place.
			simple.Init(1);
			float x = simple.textGroup.transform.localPosition.x;
			windows.ShowWindow(WindowType.questBubble);
			Host.Run(30);
			simple.Init(3);
			// The text group's x stays at -10 after the second Init, so centring does not build up
			// across calls.
			Assert.Equal(-10f, x);
			Assert.Equal(x, simple.textGroup.transform.localPosition.x);
			Assert.Equal("3", simple.numText.text);
			foreach (Window w in new Window[] { bubble, simple })
			{
				// Clicking a bubble flies it to the quest button. It is still active 10 steps in,
				// and after 50 it is inactive at the button's position with its scale down to 0.1.
				w.GetComponentInChildren<tk2dUIItem>().SimulateClick();
				Host.Run(10);
				Assert.True(w.gameObject.activeSelf);
				Host.Run(40);
				Assert.False(w.gameObject.activeSelf);
				Assert.Equal(new Vector3(300, 200, 0), w.transform.position);
				Assert.Equal(0.1f, w.transform.localScale.x, 3);
			}
			// No window is left open after both bubbles have flown away.
			Assert.False(windows.WindowOpened());
		}

		[Fact]
		public void TutorialStepShowsAtItsTargetAndIsDoneAfterTheClick()
		{
			Gm(1);
			GameObject cam = new GameObject("camera") { tag = "MainCamera" };
			cam.AddComponent<Camera>();
			tk2dUICamera uiCamera = cam.AddComponent<tk2dUICamera>();
			Scene();
			// The tutorial finds its home_play step's target by this tag.
			GameObject target = new GameObject("play") { tag = "home_play" };
			target.transform.position = new Vector3(100, 50, 0);
			tk2dUIItem button = target.AddComponent<tk2dUIItem>();
			target.AddComponent<tk2dSprite>();
			GameObject go = new GameObject("tutorial");
			go.SetActive(false);
			Tutorial tut = Fill(go.AddComponent<Tutorial>());
			tut.mode = TutorialMode.home;
			go.SetActive(true);
			Host.Run(1);

			Assert.True(tut.CheckShowTutorial());
			// The arrow points at the target from 80 units below it, at z = -6, and is flipped (y
			// scale -1).
			Assert.Equal(new Vector3(100, -30, -6), tut.arrow.transform.position);
			Host.Run(60);
			Assert.True(tut.IsActive);
			Assert.Same(target, tut.TutObject);
			Assert.Equal(0.7f, tut.shade.alpha, 3);
			Assert.Equal(-1f, tut.arrow.transform.localScale.y);
			Assert.Equal("Tap here to play!", tut.tutText.text);
			Assert.True(tut.arrow.GetComponent<Highlight>().IsRunning);
			Assert.True(tut.spotlight.activeSelf);
			Assert.NotEmpty(tut.spotlight.GetComponent<MeshFilter>().sharedMesh.triangles);
			int tutLayer = LayerMask.NameToLayer("tutorial");
			// While the step is active the target moves to the "tutorial" layer and is
			// highlighted; a second check does not start another step.
			Assert.Equal(tutLayer, target.layer);
			Assert.True(target.GetComponent<Highlight>().IsRunning);
			Assert.False(tut.CheckShowTutorial());

			button.SimulateClick();
			Assert.False(tut.IsActive);
			// The click ends the step: the target goes back to layer 0, the shade turns off, and
			// the step is stored as done.
			Assert.Equal(0, target.layer);
			Assert.False(tut.shade.gameObject.activeSelf);
			Assert.True(Storage.GetBool("tut_home_play"));
			// Done now, and the next step waits for level 30.
			Assert.False(tut.CheckShowTutorial());

			Storage.SetBool("tut_home_play", false);
			GameManager.Instance.ActualLevel = 4;
			// With the step's flag cleared again, no step is expected to show at level 4.
			Assert.False(tut.CheckShowTutorial());
		}

		[Fact]
		public void WindowStepShowsOnlyOverItsWindowAndOthersNotOverAWindow()
		{
			Gm(30);
			new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>().gameObject.AddComponent<tk2dUICamera>();
			Windows windows = Scene();
			QuestsMenuWindow menu = Menu(windows, QuestsMenuWindow.QuestTab.royal);
			GameObject quest = new GameObject("quest") { tag = "home_quest" };
			new GameObject("tab") { tag = "home_quest_tab" }.AddComponent<tk2dUIItem>();
			GameObject go = new GameObject("tutorial");
			go.SetActive(false);
			Tutorial tut = Fill(go.AddComponent<Tutorial>());
			tut.mode = TutorialMode.home;
			go.SetActive(true);
			// The play step is marked done, so the home_quest step is next in order.
			Storage.SetBool("tut_home_play", true);
			windows.ShowWindow(WindowType.questsMenu);
			Host.Run(30);

			// The first due step in order has no window, so nothing shows over the menu.
			Assert.False(tut.CheckShowTutorial());
			// Once home_quest is done, the next due step belongs to the open quests menu, so it
			// shows there with the tab as its target.
			Storage.SetBool("tut_home_quest", true);
			Assert.True(tut.CheckShowTutorial());
			Assert.Equal("home_quest_tab", tut.TutObject.tag);
			Host.Run(60);
			Assert.Equal("Tap here to see more quests.", tut.tutText.text);
			tut.TutObject.GetComponent<tk2dUIItem>().SimulateClick();
			Assert.True(Storage.GetBool("tut_home_quest_tab"));

			Storage.SetBool("tut_home_quest_tab", false);
			// With the menu hidden, the tab step is skipped. The windowless home_quest step shows
			// again once its flag is cleared.
			menu.HideWindow();
			Host.Run(30);
			Assert.False(tut.CheckShowTutorial());
			Storage.SetBool("tut_home_quest", false);
			Assert.True(tut.CheckShowTutorial());
			Assert.Same(quest, tut.TutObject);
		}

		[Fact]
		public void LevelDotsLightByLevelAndTheBonusPaysOnceFromItsLevel()
		{
			GameManager gm = Gm(15);
			HomeController home = new GameObject("homeController") { tag = "homeController" }.AddComponent<HomeController>();
			GameObject go = new GameObject("bonus");
			go.SetActive(false);
			go.AddComponent<tk2dSprite>();
			LevelBonus bonus = Fill(go.AddComponent<LevelBonus>());
			// Two distinct materials let the test tell the locked (gray) look from the normal one.
			bonus.normalMaterial = new Material(null);
			bonus.grayMaterial = new Material(null);
			bonus.levelProgress = Fill(Create<LevelProgress>());
			// The dot sprite starts "off", which the progress bar switches as levels are reached.
			bonus.levelProgress.levelPoint.SetSprite(Sprites("progressPoint_off", "progressPoint_on"), "progressPoint_off");
			CoinsEffect coins = Create<CoinsEffect>();
			go.SetActive(true);
			Host.Run(1);

			bonus.Init(2, 1000, coins, 10, 20);
			LevelProgress lp = bonus.levelProgress;
			// Levels 10 to 20 give a dot a level: 11 to 15 are lit, the arrow on the fifth.
			Assert.Equal(5, lp.NumberOfActivePoints);
			Assert.Equal("point_4", bonus.levelProgressArrow.transform.parent.name);
			// Locked at level 15: the lock shows, the claim button is hidden, the unlock text
			// names level 20, and the sprite uses the gray material.
			Assert.True(bonus.lockObj.activeSelf);
			Assert.False(bonus.getButton.gameObject.activeSelf);
			Assert.Equal("LEVEL 20", bonus.unlockText.text);
			Assert.Same(bonus.grayMaterial, go.GetComponent<Renderer>().material);

			gm.ActualLevel = 20;
			bonus.RefreshProgress();
			Assert.Equal(9, lp.NumberOfActivePoints);
			Assert.False(bonus.lockObj.activeSelf);
			long credits = gm.ActualCredits;
			bonus.getButton.SimulateClick();
			// Two clicks pay 1000 once, and the claim is stored per machine under
			// "machine_bonus_2".
			bonus.getButton.SimulateClick();
			Assert.Equal(credits + 1000, (long)gm.ActualCredits);
			Host.Run(70);
			Assert.False(bonus.lockObj.activeSelf);
			Assert.False(bonus.getButton.gameObject.activeSelf);
			bonus.Init(2, 1000, coins, 10, 20);
			// A later Init reads the stored claim and keeps the button hidden.
			Assert.False(bonus.getButton.gameObject.activeSelf);
			Assert.True(Storage.GetBool("machine_bonus_2"));
		}

		[Fact]
		public void SidePanelShowsTheMachinesQuestsAndClaimOpensTheMenuAtHome()
		{
			GameManager gm = Gm(30);
			gm.machineInfo = gm.GetMachineInfo(1);
			gm.league.ActualLeagueName = "Gold";
			Storage.SetInt("quest_coll_1_collected", 3);
			// Collection 1 at 3 of 10 and a spins quest at 1 of 2 give the panel's progress texts.
			StoreQuest(1, "SPINS", 2, 500, 45, Utils.Now(), 1);
			gm.quests.inGameQuestManager = Reload(gm);
			Windows windows = Scene();
			GameObject go = new GameObject("side");
			go.SetActive(false);
			SideInfoWindow side = Fill(go.AddComponent<SideInfoWindow>());
			side.windows = windows;
			side.questSprite.SetSprite(Sprites("btnSpin"), "btnSpin");
			side.claimButton.gameObject.SetActive(false);
			go.SetActive(true);
			Host.Run(2);
			// The panel turns itself off at start until WannaActive brings it in.
			Assert.False(go.activeSelf);

			side.WannaActive();
			Host.Run(30);
			// Shown, the panel sits at x = -40.
			Assert.Equal(-40f, go.transform.localPosition.x);
			Assert.Equal("Collect gold coins", side.questDescText.text);
			Assert.Equal("3/10", side.questInfoText.text);
			Assert.Equal("1 / 2", side.ingameQuestProgressText.text);
			Assert.Equal("500", side.coins.text);
			Assert.Equal("Gold", side.leagueText.text);
			Assert.Equal("offline", side.positionText.text);
			Assert.Matches(@"^00:4[45]:\d\d$", side.ingameQuestTimer.text);

			// A swipe left from the edge opens it, one right closes it.
			Func<float, float, float> swipe = (from, to) =>
			{
				Input.SetTouches(new Touch { position = new Vector2(from, 0), phase = TouchPhase.Began });
				Host.Step(0.02f);
				Input.SetTouches(new Touch { position = new Vector2(to, 0), phase = TouchPhase.Ended });
				Host.Step(0.02f);
				Input.SetTouches();
				Host.Run(30);
				return go.transform.localPosition.x;
			};
			// A drag from 0 to -200 moves the panel to -353; a drag from -300 to 0 brings it back
			// to -40.
			Assert.Equal(-353f, swipe(0, -200));
			Assert.Equal(-40f, swipe(-300, 0));

			gm.lastSpinBet = 500;
			gm.quests.inGameQuestManager.CheckQuestProgress(1, "SPINS");
			// Once the quest is complete, the panel stays visible, shows 2 / 2 and the claim
			// button, and hides its timer.
			side.UpdateQuest();
			Host.Run(60);
			Assert.True(side.Visible);
			Assert.Equal("2 / 2", side.ingameQuestProgressText.text);
			Assert.True(side.claimButton.gameObject.activeSelf);
			Assert.False(side.ingameQuestTimer.gameObject.activeSelf);
			side.claimButton.SimulateClick();

			// The next home start opens the quests menu at its in-game tab.
			QuestsMenuWindow menu = Menu(windows, QuestsMenuWindow.QuestTab.royal);
			new GameObject("homeController") { tag = "homeController" }.AddComponent<HomeController>().windows = windows;
			Host.Run(30);
			Assert.True(menu.gameObject.activeSelf);
			Assert.True(menu.inGame.activeSelf);
			Assert.Equal(WindowType.none, GameManagerStatics.openWindowAtSceneStart);
		}

		[Fact]
		public void HomeStartGivesEachMachineAQuestAndTheNextOnlyAfterTheGenerationTime()
		{
			GameManager gm = Gm(30);
			Windows windows = Scene();
			QuestBubbleSimple bubble = Bubble(windows);
			InGameQuestManager m = gm.quests.inGameQuestManager;
			Func<int> homeStart = () =>
			{
				// Each call replaces the home controller with a new one, as a fresh home scene
				// would, and returns the number of in-game quests afterwards.
				GameObject old = GameObject.FindWithTag("homeController");
				if (old)
					UnityEngine.Object.DestroyImmediate(old);
				HomeController home = new GameObject("homeController") { tag = "homeController" }.AddComponent<HomeController>();
				home.windows = windows;
				home.questNumberText = Create<tk2dTextMesh>();
				Host.Run(30);
				return m.InGameQuests.Count;
			};
			try
			{
				Assert.Equal(5, homeStart());
				Assert.True(bubble.gameObject.activeSelf);
				Assert.Equal("5", bubble.numText.text);
				m.RemoveQuest(m.InGameQuests[0]);
				// Right after a quest is removed, a new home start does not replace it.
				Assert.Equal(4, homeStart());
				// Moving the host clock forward seven hours lets the next home start generate
				// again. The bubble then counts only the one new quest.
				UnbiasedTime.HostNow = DateTime.Now.AddHours(7);
				Assert.Equal(5, homeStart());
				Assert.Equal("1", bubble.numText.text);
			}
			finally
			{
				// The host clock is restored so later tests use real time.
				UnbiasedTime.HostNow = null;
			}
		}

		[Fact]
		public void SymbolQuestCountsItsOwnSymbolAtTheBetAndFliesItToThePanel()
		{
			GameManager gm = Gm(30);
			gm.machineInfo = gm.GetMachineInfo(1);
			gm.LoadMachineConfig(1);
			StoreQuest(1, "SYMBOLS", 2, 500, 45, Utils.Now());
			InGameQuest q = Reload(gm).GetQuest(1);
			// The symbol is drawn when the quest is loaded and stored under
			// "ingamequest_1_symbol", so later loads keep the same symbol.
			char sign = q.GetSymbol().Value;
			// The symbol is one of the machine's big-win items, kept once drawn.
			Assert.Contains(sign, new[] { 'A', 'K' });
			Assert.Equal(sign.ToString(), Storage.GetString("ingamequest_1_symbol"));
			Assert.Equal(sign == 'A' ? "ace" : "king", q.GetSpriteName());

			GameObject go = new GameObject("side");
			go.SetActive(false);
			SideInfoWindow side = Fill(go.AddComponent<SideInfoWindow>());
			side.button.transform.position = new Vector3(500, 100, 0);
			go.SetActive(true);
			SlotItem item = Create<SlotItem>();
			item.Sign = sign == 'A' ? 'K' : 'A';
			gm.lastSpinBet = 500;
			// A different symbol at the right bet, and the right symbol at bet 200, both leave the
			// value at 0. Only the quest's own symbol at bet 500 counts.
			q.CheckQuestProgress(item, side);
			item.Sign = sign;
			gm.lastSpinBet = 200;
			q.CheckQuestProgress(item, side);
			Assert.Equal(0, q.Value);
			gm.lastSpinBet = 500;
			q.CheckQuestProgress(item, side);
			Assert.Equal(1, q.Value);
			// The counted symbol is copied and flies toward the panel button at x = 500. It is
			// past x = 100 after 20 steps and destroyed 40 steps later.
			GameObject copy = GameObject.Find("SlotItem(Clone)");
			Host.Run(20);
			Assert.True(copy.transform.position.x > 100);
			Host.Run(40);
			Assert.True(copy == null);
		}
	}
}
