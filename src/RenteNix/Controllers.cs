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

		void Start()
		{
			Libs.Assert.IsAssigned(windows);
			RefreshCredits();
			if (GameManagerStatics.openWindowAtSceneStart != WindowType.none)
			{
				windows.ShowWindow(GameManagerStatics.openWindowAtSceneStart);
				GameManagerStatics.openWindowAtSceneStart = WindowType.none;
			}
		}

		public void AddCredits(long amount, bool animate, bool showEffect)
		{
			gm.IncActualCredits(amount);
			RefreshCredits();
		}

		public void RefreshCredits()
		{
			if (levelText)
				levelText.text = gm.ActualLevel.ToString();
			if (creditsText)
				creditsText.text = gm.ActualCredits.ToString();
		}
	}

	// The loading screen (tag "loading"), shown until a loader tells it that its scene is in.
	public class LoadingController : MonoBehaviour
	{
		public static bool LoadingVisible = true;

		public GameObject screen;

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
