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
			GameObject loading = new GameObject("loading") { tag = "loading" };
			LoadingController controller = loading.AddComponent<LoadingController>();
			controller.screen = new GameObject("screen");
			controller.screen.transform.SetParent(loading.transform);
			LoadingController.LoadingVisible = true;
			// The analytics tracker comes with the first scene and stays.
			if (GoogleAnalyticsV3.instance == null)
				new GameObject("GAv3").AddComponent<GoogleAnalyticsV3>();
			return new GameObject("Loader");
		}

		private static void Home()
		{
			Windows windows = new GameObject("windows") { tag = "windows" }.AddComponent<Windows>();
			HomeController home = new GameObject("HomeController") { tag = "homeController" }.AddComponent<HomeController>();
			home.windows = windows;
			home.levelText = new GameObject("LevelText").AddComponent<tk2dTextMesh>();
			home.creditsText = new GameObject("CreditsText").AddComponent<tk2dTextMesh>();
		}

		private static void Game()
		{
			new GameObject("GameController").AddComponent<GameController>();
			new GameObject("Machine") { tag = "machine" }.AddComponent<Machine>();
		}
	}
}
