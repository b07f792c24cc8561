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
		public tk2dTextMesh playerNameText;
		public tk2dTextMesh tournamentsWinText;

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

		public void RefreshCredits()
		{
			if (levelText)
				levelText.text = gm.ActualLevel.ToString();
			if (creditsText)
				creditsText.text = gm.ActualCredits.ToString();
		}

		// Adds to the player's credits (saved if asked) and shows the new sum; countUp is the art's count-up.
		public void AddCredits(long credits, bool countUp, bool save)
		{
			gm.IncRealCredits(credits, save);
			RefreshCredits();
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
		public bool autoSpin;
		public Vector3 TournamentClockPos;
		public tk2dUIItem[] menuButtons = new tk2dUIItem[0];

		public void AddCredits(long credits, bool save)
		{
			gm.ActualCredits += credits;
			if (save)
				gm.SavePlayer();
		}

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
			yield return null;
		}
	}
}
