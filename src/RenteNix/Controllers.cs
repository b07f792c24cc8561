using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RenteNix
{
	// The home screen (tag "homeController"): shows the player's level and credits and opens the
	// window asked for before the scene loaded.
	public class HomeController : MonoBehaviourGM
	{
		public Windows windows;
		public tk2dTextMesh levelText;
		public tk2dTextMesh creditsText;
		public tk2dTextMesh questNumberText;
		public Tutorial tutorial;
		public GameObject coinsMegaEffect;

		// True while the machine tiles slide; nothing loads meanwhile.
		public static bool slidingMachines;
		public tk2dTextMesh playerNameText;
		public tk2dTextMesh tournamentsWinText;

		[Space(10)]
		// The map: the worlds side by side under machines, which slides to the world on show.
		public GameObject machines;
		public World[] worlds;
		public MachineIcon machineIconPrefab;
		public float machineSpacing = 360f;
		public GameObject levelProgressArrow;
		public GoToWorldWindow goToWorldWindow;
		public DailyBonus dailyBonus;
		public HTTP http;


		private const string DailyBonusKey = "dailyBonusTime";
		private readonly List<MachineIcon> machineIcons = new List<MachineIcon>();

		public List<MachineIcon> MachineIcons
		{
			get { return machineIcons; }
		}

		void Start()
		{
			Libs.Assert.IsAssigned(windows);
			RefreshCredits();
			GenerateInGameQuests();
			RefreshQuestNumber();
			if (machines)
			{
				InitMap();
				CheckDailyBonus();
			}
			if (GameManagerStatics.openWindowAtSceneStart != WindowType.none)
			{
				// Flag 1 asks the quests menu for its in-game tab.
				if (GameManagerStatics.openWindowAtSceneStart == WindowType.questsMenu && windows.questsMenu)
				{
					windows.questsMenu.ShowQuestTab = GameManagerStatics.openWindowWithFlag == 1 ? QuestsMenuWindow.QuestTab.inGame : QuestsMenuWindow.QuestTab.royal;
					GameManagerStatics.openWindowWithFlag = 0;
				}
				windows.ShowWindow(GameManagerStatics.openWindowAtSceneStart);
				GameManagerStatics.openWindowAtSceneStart = WindowType.none;
			}
			if (tutorial)
				tutorial.CheckShowTutorial();
		}

		// Every machine that may get an in-game quest gets one, and the bubble tells how many.
		void GenerateInGameQuests()
		{
			int n = 0;
			while (gm.quests.inGameQuestManager.GenerateInGameQuest() != null)
				n++;
			if (n == 0)
				return;
			gm.quests.inGameQuestManager.QuestsGenerated = true;
			if (windows.questBubble)
			{
				windows.questBubble.Init(n);
				windows.ShowWindow(WindowType.questBubble);
			}
		}

		public void RefreshQuestNumber()
		{
			if (questNumberText)
				questNumberText.text = Utils.GetNumber(gm.quests.GetNumPendingQuests());
		}

		public void AddCredits(long amount, bool animate, bool save)
		{
			gm.IncActualCredits(amount);
			if (save)
				gm.SavePlayer();
			RefreshCredits();
		}

		public void ShowCoinsMegaEffect()
		{
			if (coinsMegaEffect)
				coinsMegaEffect.SetActive(true);
		}

		public void RefreshCredits()
		{
			if (levelText)
				levelText.text = gm.ActualLevel.ToString();
			if (creditsText)
				creditsText.text = gm.ActualCredits.ToString();
		}

		public void SetPlayerInfo()
		{
			if (playerNameText)
				playerNameText.text = gm.DisplayPlayerName;
		}

		// The home hit to the game's server; the player's line shows the reply.
		public void CheckHit(bool force)
		{
			if (http)
				http.CheckToHitOnlineInfo(SetPlayerInfo, force);
		}

		// Loads a machine by its asset number; a machine not entered as a tournament ends any tournament.
		public void LoadMachineByAssetNumber(int assetNum, bool tournament)
		{
			if (!tournament)
				gm.ClearTournament();
			GameManagerStatics.machineToLoad = gm.GetMachineInfoByAssetNum(assetNum).num;
			LoadingController.LoadingVisible = true;
			Application.LoadLevel("loadergame");
		}

		// Shows how many finished tournaments wait for their prizes to be claimed.
		public void RefreshTournamentsWinNumber()
		{
			StartCoroutine(Tournaments.Instance.HitForTournamentsHistory(list =>
			{
				if (list != null && tournamentsWinText)
					tournamentsWinText.text = list.FindAll(t => t.hasWin).Count.ToString();
			}));
		}

		// Puts each world's machine tiles in it, each tile's progress from the previous machine's level.
		private void InitMap()
		{
			int prevLevel = 0;
			foreach (World world in worlds)
			{
				int i = 0;
				foreach (MachineInfo mi in gm.machinesInfo.Values.Where(m => m.world == world.worldIndex).OrderBy(m => m.num))
				{
					MachineIcon icon = Instantiate(machineIconPrefab);
					icon.transform.parent = world.transform;
					icon.transform.localPosition = new Vector3(i++ * machineSpacing, 0f, 0f);
					icon.Init(mi.num, prevLevel, world);
					prevLevel = mi.unlockLevel;
					machineIcons.Add(icon);
				}
				WorldInfo next = gm.worlds[world.worldIndex + 1];
				world.LevelToNextWorld = next != null ? next.firstMachineLevel : world.WorldInfo.lastMachineLevel;
				world.InitLevelProgress(levelProgressArrow, world.worldIndex % 2 == 0);
				world.InitParallax(machines);
				if (next == null)
					world.ShowDisabledStateInNext();
			}
			SetWorld(gm.WorldIndex);
		}

		// Slides the map to the world; the clicks wait until it is there.
		private void SetWorld(int index)
		{
			gm.WorldIndex = index;
			if (windows.machineInfo)
				windows.machineInfo.InitToWorld();
			slidingMachines = true;
			LeanTween.moveLocalX(machines, -index * worlds[index].backgroundWidth, 0.5f).setOnComplete(() => slidingMachines = false);
			if (goToWorldWindow)
				goToWorldWindow.SetWorld(worlds[index]);
		}

		public void GoToNextWorld()
		{
			if (gm.WorldIndex + 1 < worlds.Length)
				SetWorld(gm.WorldIndex + 1);
		}

		public void GoToPrevWorld()
		{
			if (gm.WorldIndex > 0)
				SetWorld(gm.WorldIndex - 1);
		}

		public void GoToSpecificWorld(int index)
		{
			SetWorld(index);
		}

		// The daily bonus comes once a day; a first start only starts the day.
		private void CheckDailyBonus()
		{
			DateTime now = DateTime.UtcNow;
			string last = Libs.Storage.GetString(DailyBonusKey, "");
			if (last == "" || now - DateTime.FromBinary(long.Parse(last)) >= TimeSpan.FromDays(1))
			{
				Libs.Storage.SetString(DailyBonusKey, now.ToBinary().ToString());
				if (last != "" && dailyBonus)
					dailyBonus.ShowWindow(true);
			}
		}
	}

	// The loading screen (tag "loading"), shown until a loader tells it that its scene is in.
	public class LoadingController : MonoBehaviour
	{
		public static bool LoadingVisible = true;

		public GameObject screen;

		// Shows or hides the screen; onShown runs once it covers the scene, then onEnd.
		public void Show(bool show, System.Action onShown, System.Action onEnd)
		{
			LoadingVisible = show;
			if (screen)
				screen.SetActive(show);
			if (onShown != null)
				onShown();
			if (onEnd != null)
				onEnd();
		}

		public void LevelWasLoaded(string levelName)
		{
			LoadingVisible = false;
			if (screen)
				screen.SetActive(false);
		}
	}

	// The game scene's controller.
	public class GameController : MonoBehaviourGM
	{
		// Leaves the machine for the home screen.
		public void GoHome()
		{
			GameManagerStatics.sceneMode = SceneMode.home;
			LoadingController.LoadingVisible = true;
			Application.LoadLevel("loaderhome");
		}
	}

	// A slot machine in the game scene (tag "machine").
	public class Machine : MonoBehaviourGM
	{
		public bool autoSpin { get; private set; }
		public GameObject needCoins;

		public void AddCredits(long amount, bool animate)
		{
			gm.IncActualCredits(amount);
		}

		public void SetAutoSpin(bool on, bool refreshButton)
		{
			autoSpin = on;
		}

		public void WannaHideNeedCoins(bool hide)
		{
			if (needCoins)
				needCoins.SetActive(!hide);
		}

		public tk2dSpriteCollectionData collectionData;

		public tk2dUIItem[] menuButtons = new tk2dUIItem[0];

		public void EnableMenuButtons(bool enable)
		{
			foreach (tk2dUIItem b in menuButtons)
				b.enabled = enable;
		}

		public WindowGame bonusGame;

		// Loads the chosen machine's config and odds; a daily bonus opens its bonus game.
		public IEnumerator PrepareMachine()
		{
			gm.LoadMachineConfig(GameManagerStatics.machineToLoad);
			gm.CreateGameLogic();
			if (GameManagerStatics.dailyBonusLoadBonusGame && bonusGame)
				bonusGame.ShowWindow(true);
			yield return null;
		}
	}
}
