using System.Collections;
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

		void Start()
		{
			Libs.Assert.IsAssigned(windows);
			RefreshCredits();
			GenerateInGameQuests();
			RefreshQuestNumber();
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

		// The home hit to the game's server (its HTTP part).
		public void CheckHit(bool force)
		{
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
		public int NumberOfSlots = 5;
		public bool autoSpin { get; private set; }
		public GameObject needCoins;
		// The odds the reels' weak symbols were last built with.
		public float weakCoefficient;
		public int weakSymbolsNumber;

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

		public void RefreshWeakSymbols(GameLogicEx.Coefficients coefficients)
		{
			weakCoefficient = coefficients.WeakCoefficient;
			weakSymbolsNumber = coefficients.WeakSymbolsNumber;
		}

		public tk2dSpriteCollectionData collectionData;
		public float HighlightAnimationTime = 0.5f;

		private MachineConfig config;

		public int AssetNumber
		{
			get { return gm.machineInfo.assetNum; }
		}

		public System.Collections.Generic.IList<char> BigWinItems
		{
			get { return Config.BigWinItems; }
		}

		private MachineConfig Config
		{
			get { return config ?? (config = gm.LoadConfig(AssetNumber)); }
		}

		public string GetSpriteName(char sign)
		{
			return Config.GetSpriteName(sign);
		}

		public Vector3 TournamentClockPos;
		public tk2dUIItem[] menuButtons = new tk2dUIItem[0];

		public void EnableMenuButtons(bool enable)
		{
			foreach (tk2dUIItem b in menuButtons)
				b.enabled = enable;
		}

		// Takes the machine chosen to load as the game's current machine.
		public IEnumerator PrepareMachine()
		{
			gm.machine = this;
			gm.machineInfo = gm.GetMachineInfo(GameManagerStatics.machineToLoad);
			gm.CreateGameLogic();
			yield return null;
		}
	}
}
