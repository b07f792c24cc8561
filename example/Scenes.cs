using System.Linq;
using RenteNix;
using UnityEngine;

namespace Example
{
	// What the game's scenes hold, built as Unity would build them when a scene loads.
	public static class Scenes
	{
		public static void Register()
		{
			Host.RegisterScene("loaderhome", () => LoadingScreen().AddComponent<LoaderHome>().sceneCamera = new GameObject("LoaderCamera", typeof(Camera)));
			Host.RegisterScene("home", Home);
			Host.RegisterScene("loadergame", () => LoadingScreen().AddComponent<LoaderGame>().sceneCamera = new GameObject("LoaderCamera", typeof(Camera)));
			Host.RegisterScene("game", Game);
		}

		// A loader scene's loading screen; the loader itself goes on the object handed back.
		private static GameObject LoadingScreen()
		{
			GameObject loading = new GameObject("loadingController") { tag = "loading" };
			LoadingController controller = loading.AddComponent<LoadingController>();
			controller.screen = new GameObject("screen");
			controller.screen.transform.SetParent(loading.transform);
			LoadingController.LoadingVisible = true;
			// The analytics tracker comes with the first scene and stays.
			if (GoogleAnalyticsV3.instance == null)
				new GameObject("GAv3").AddComponent<GoogleAnalyticsV3>();
			return new GameObject("Loader");
		}

		public static void Home()
		{
			Windows windows = new GameObject("windows") { tag = "windows" }.AddComponent<Windows>();
			windows.dialog = Part<DialogVindow>(Hidden("dialog").transform, "dialog");
			windows.dialog.title = Part<tk2dTextMesh>(windows.dialog, "title");
			windows.dialog.shadow = Part<tk2dTextMesh>(windows.dialog, "shadow");
			windows.dialog.message = Part<tk2dTextMesh>(windows.dialog, "message");
			windows.dialog.okButton = Part<tk2dUIItem>(windows.dialog, "ok");
			windows.dialog.cancelButton = Part<tk2dUIItem>(windows.dialog, "cancel");
			windows.dialog.gameObject.SetActive(false);
			windows.dialog.transform.parent = windows.transform;
			HomeController home = new GameObject("homeController") { tag = "homeController" }.AddComponent<HomeController>();
			home.windows = windows;
			home.levelText = new GameObject("LevelText").AddComponent<tk2dTextMesh>();
			home.creditsText = new GameObject("CreditsText").AddComponent<tk2dTextMesh>();
			// The home post to the game's server.
			home.http = new GameObject("HTTP").AddComponent<HTTP>();
			home.http.mode = HTTP.HTTPMode.home;
			Map(home);
		}

		// A hidden holder: what is put under it waits, unwoken, to be taken out or copied.
		public static GameObject Hidden(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		// A part under a parent, as the scene holds it.
		public static T Part<T>(Component parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			T part = go.AddComponent<T>();
			// A text comes in its font.
			if (part is tk2dTextMesh)
				(part as tk2dTextMesh).font = new tk2dFontData { name = "coll_Arial32 data" };
			return part;
		}

		// The home map: two worlds side by side under "machines", each with its way to the next
		// world, and the machine tile that the home controller copies for each machine. The parts
		// are set while the map is hidden, before they wake; the tile waits in a hidden holder.
		public static void Map(HomeController home)
		{
			home.machines = new GameObject("machines");
			home.machines.SetActive(false);
			home.worlds = new World[2];
			for (int i = 0; i < 2; i++)
			{
				World w = Part<World>(home.machines.transform, "World" + i);
				w.worldIndex = i;
				w.transform.localPosition = new Vector3(i * w.backgroundWidth, 0f, 0f);
				w.mapParallax = Part<MapParallax>(w, "parallax");
				Part<Transform>(w.mapParallax, "hills");
				w.worldNext = Part<WorldAnother>(w, "next");
				w.worldNext.gameObject.AddComponent<BundleDownloader>();
				w.worldNext.world = w;
				w.worldNext.gotoWorldIndex = i + 1;
				w.worldNext.anotherWorldButton = Part<tk2dUIItem>(w.worldNext, "button");
				w.worldNext.downloadButton = Part<tk2dUIItem>(w.worldNext, "download");
				w.worldNext.progressBar = Part<ProgressBar>(w.worldNext, "progress");
				home.worlds[i] = w;
			}
			MachineIcon icon = Part<MachineIcon>(Hidden("prefabs").transform, "MachineIcon");
			icon.gameObject.AddComponent<tk2dUIItem>();
			icon.gameObject.AddComponent<Highlight>();
			icon.iconSprite = Part<tk2dSprite>(icon, "icon");
			icon.playButton = Part<tk2dUIItem>(icon, "play");
			icon.lockBG = Part<Transform>(icon, "lock").gameObject;
			icon.unlockText = Part<tk2dTextMesh>(icon.lockBG.transform, "level");
			icon.popular = Part<Transform>(icon, "popular").gameObject;
			icon.infoButton = Part<tk2dUIItem>(icon, "info");
			icon.infoButtonNormal = Part<tk2dSprite>(icon.infoButton, "normal");
			icon.infoButtonActive = Part<tk2dSprite>(icon.infoButton, "active");
			icon.downloadButton = Part<tk2dUIItem>(icon, "download");
			icon.downloadButtonNormal = Part<tk2dSprite>(icon.downloadButton, "normal");
			icon.downloadButtonActive = Part<tk2dSprite>(icon.downloadButton, "active");
			icon.downloadProgress = Part<ProgressBar>(icon, "progress");
			icon.normalMaterial = new Material(null);
			icon.grayMaterial = new Material(null);
			icon.CFXM_starPrefab = new GameObject("star");
			// The tile's sprite collection.
			tk2dSpriteCollectionData art = new tk2dSpriteCollectionData();
			art.spriteDefinitions = new[] { "machine1", "machine2", "machine3", "machine4", "machine5", "infoBtn03", "infoBtn04", "infoBtn07", "infoBtn08",
				"DownloadBtn", "DownloadBtn01", "DownloadBtnLock", "DownloadBtnLock01" }.Select(n => new tk2dSpriteDefinition { name = n }).ToArray();
			foreach (tk2dSprite sprite in icon.GetComponentsInChildren<tk2dSprite>(true))
				sprite.SetSprite(art, "machine1");
			home.machineIconPrefab = icon;
			home.machines.SetActive(true);
		}

		private static void Game()
		{
			new GameObject("GameController").AddComponent<GameController>();
			new GameObject("Machine") { tag = "machine" }.AddComponent<Machine>();
			SidePanel();
		}

		// The side panel with the league and quest info, and the game's timed post to the server.
		private static void SidePanel()
		{
			SideInfoWindow side = Hidden("SideInfoWindow").AddComponent<SideInfoWindow>();
			side.http = new GameObject("HTTP").AddComponent<HTTP>();
			side.http.mode = HTTP.HTTPMode.game;
			side.anchor = Part<tk2dCameraAnchor>(side, "anchor");
			side.dummyRight = Part<Transform>(side, "dummyRight");
			side.depthMaskRight = Part<Transform>(side, "depthMaskRight");
			side.button = Part<tk2dUIItem>(side, "button");
			side.claimButton = Part<tk2dUIItem>(side, "claim");
			side.backButton = Part<Transform>(side, "back").gameObject;
			side.leagueText = Part<tk2dTextMesh>(side, "league");
			side.pointsText = Part<tk2dTextMesh>(side, "points");
			side.positionText = Part<tk2dTextMesh>(side, "position");
			side.positionTrend = Part<tk2dSprite>(side, "trend");
			side.collIcon = Part<tk2dSprite>(side, "collIcon");
			side.questDescText = Part<tk2dTextMesh>(side, "questDesc");
			side.questInfoText = Part<tk2dTextMesh>(side, "questInfo");
			side.inGameQuestAlpha = Part<AlphaHelper>(side, "inGameQuest");
			side.questSprite = Part<tk2dSprite>(side.inGameQuestAlpha, "symbol");
			side.progressGroup = Part<Transform>(side.inGameQuestAlpha, "progress").gameObject;
			side.inGameQuestProgressBar = Part<tk2dClippedSprite>(side.progressGroup.transform, "bar");
			side.ingameQuestProgressText = Part<tk2dTextMesh>(side.progressGroup.transform, "value");
			side.ingameQuestTimer = Part<tk2dTextMesh>(side.inGameQuestAlpha, "timer");
			side.ingameQuestTitle = Part<tk2dTextMesh>(side.inGameQuestAlpha, "title");
			side.coins = Part<tk2dTextMesh>(side.inGameQuestAlpha, "coins");
			side.coin = Part<tk2dSprite>(side.inGameQuestAlpha, "coin");
			side.gameObject.SetActive(true);
		}
	}
}
