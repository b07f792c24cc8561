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

		[Space(10)]
		// The map: the worlds side by side under machines, which slides to the world on show.
		public GameObject machines;
		public World[] worlds;
		public MachineIcon machineIconPrefab;
		public float machineSpacing = 360f;
		public GameObject levelProgressArrow;
		public GoToWorldWindow goToWorldWindow;
		public DailyBonus dailyBonus;

		public static bool slidingMachines;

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
			if (machines)
			{
				InitMap();
				CheckDailyBonus();
			}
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

		public void LoadMachineByAssetNumber(int assetNum, bool checkUnlocked)
		{
			MachineIcon icon = machineIcons.Find(i => i.AssetNumber == assetNum);
			if (icon)
				icon.LoadMachine(checkUnlocked);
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

		// Shows or hides the screen, then runs first and then.
		public void Show(bool show, Action first, Action then)
		{
			LoadingVisible = show;
			if (screen)
				screen.SetActive(show);
			first();
			then();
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
		public WindowGame bonusGame;

		// Loads the chosen machine's config; a daily bonus opens its bonus game.
		public IEnumerator PrepareMachine()
		{
			gm.LoadMachineConfig(GameManagerStatics.machineToLoad);
			if (GameManagerStatics.dailyBonusLoadBonusGame && bonusGame)
				bonusGame.ShowWindow(true);
			yield return null;
		}
	}
}
