/*
 * Tests for the game's start through its loader scenes, the saved player, language and font
 * switching, swipes, network watching, error reporting and two small scene helpers. StartAt
 * registers the example scenes, can add extra setup to the home scene, loads a loader scene and
 * steps until the Loader object is gone. The other tests build single components and drive them
 * with Host frames or with touches set on Input.
 */
using System.Collections.Generic;
using System.Linq;
using RenteNix;
using SolvoTix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game's start through its loader scenes, and the small always-there parts.
	public class GameStartTests : GameTest
	{

		// Unity's start on the given first scene, then the loop until its loader has gone; the home scene may hold more.
		internal static void StartAt(string scene, System.Action home = null)
		{
			Example.Scenes.Register();
			// Replaces the home scene with one that builds the example home and then runs the
			// caller's extra setup.
			if (home != null)
				Host.RegisterScene("home", () => { Example.Scenes.Home(); home(); });
			Host.LoadScene(scene);
			// Fails if the loader is still there after 600 frames.
			Assert.True(Host.RunUntil(() => GameObject.Find("Loader") == null, 600));
		}

		private static HomeController Home()
		{
			return GameObject.FindWithTag("homeController").GetComponent<HomeController>();
		}

		[Fact]
		public void FirstStartLoadsHomeWithAFreshPlayer()
		{
			// No window is asked for at start, so home opens none.
			GameManagerStatics.openWindowAtSceneStart = WindowType.none;
			StartAt("loaderhome");
			Assert.Null(GameObject.Find("LoaderCamera"));
			Assert.False(GameObject.FindWithTag("loading").GetComponent<LoadingController>().screen.activeSelf);
			Assert.Single(GameObject.FindGameObjectsWithTag("homeController"));
			Assert.Equal(SceneMode.home, GameManagerStatics.sceneMode);
			Assert.Equal(1, (int)GameManager.Instance.ActualLevel);
			// A fresh player starts at level 1 with 5000 credits.
			Assert.Equal("5000", Home().creditsText.text);
			Host.Run(60);
			// A further second of frames must log no error or exception.
			Assert.DoesNotContain(Logs, l => l.StartsWith("Error") || l.StartsWith("Exception"));
		}

		[Fact]
		public void NextStartHoldsTheSavedPlayer()
		{
			StartAt("loaderhome");
			GameManager.Instance.ActualLevel = 7;
			// This value is beyond int range, so it checks that credits are kept as a long through
			// saving and loading.
			GameManager.Instance.ActualCredits = 12345678901L;
			// Quit and Reset make the second start read back what the first one saved.
			Host.Quit();
			Host.Reset();
			StartAt("loaderhome");
			Assert.Equal("7", Home().levelText.text);
			Assert.Equal("12345678901", Home().creditsText.text);
		}

		[Fact]
		public void HomeOpensTheWindowAskedForOnce()
		{
			GameManagerStatics.openWindowAtSceneStart = WindowType.dialog;
			HomeController home = new GameObject("HomeController") { tag = "homeController" }.AddComponent<HomeController>();
			home.windows = Create<Windows>();
			home.windows.dialog = GameWindowTests.Dialog();
			// After one frame the asked-for window is open and the request is reset to none, so
			// the window opens only once.
			Host.Step(0.1f);
			Assert.True(home.windows.WindowOpened());
			Assert.Equal(WindowType.none, GameManagerStatics.openWindowAtSceneStart);
		}

		[Fact]
		public void LoaderGamePreparesTheChosenMachine()
		{
			GameManagerStatics.machineToLoad = 2;
			StartAt("loadergame");
			Assert.Equal(2, GameManager.Instance.machineInfo.num);
			Assert.Equal(2, GameManager.Instance.machine.AssetNumber);
			Assert.Null(GameObject.Find("LoaderCamera"));
			Assert.False(GameObject.FindWithTag("loading").GetComponent<LoadingController>().screen.activeSelf);
			Assert.Equal(SceneMode.game, GameManagerStatics.sceneMode);
		}

		// A label as a scene holds it: a text in the given font with its translation key.
		private static tk2dTextMesh Label(tk2dFontData font)
		{
			GameObject go = new GameObject("label");
			go.SetActive(false);
			tk2dTextMesh text = go.AddComponent<tk2dTextMesh>();
			text.font = font;
			go.AddComponent<tk2dTextMeshTranslation>().key = "Base.Claim";
			go.SetActive(true);
			return text;
		}

		private static tk2dFontData Font(string name)
		{
			return new tk2dFontData { name = name, lineHeight = 32 };
		}

		[Fact]
		public void LanguageChangeGivesTextsTheirTextAndFont()
		{
			Font("coll_Arial32 data");
			tk2dFontData tahoma = Font("coll_Tahoma32 data");
			tk2dTextMesh text = Label(Font("coll_Arial32 data"));
			Assert.Equal("Claim", text.text);
			// Czech must change both the text and the font, swapping the label's Arial for the
			// Tahoma made above.
			CTranslation.Instance.SetLanguage("cs");
			Assert.Equal("Vyzvednout", text.text);
			Assert.Same(tahoma, text.font);
		}

		[Fact]
		public void LanguageWithoutTheFontOrSizeLeavesTheFont()
		{
			tk2dFontData tahoma = Font("coll_Tahoma32 data"), arial48 = Font("coll_Arial48 data");
			tk2dTextMesh text = Label(Font("coll_Arial32 data")), big = Label(arial48);
			CTranslation.Instance.SetLanguage("cs");
			// The 48 Arial has no Czech counterpart made here, so it stays.
			Assert.Same(arial48, big.font);
			// German brings English text back but leaves the Tahoma chosen for Czech in place.
			CTranslation.Instance.SetLanguage("de");
			Assert.Equal("Claim", text.text);
			Assert.Same(tahoma, text.font);
			Assert.Same(arial48, big.font);
		}

		[Fact]
		public void StartSetsTheSavedLanguageElseTheSystems()
		{
			// With no saved language the system's German is used. The system language is reset to
			// English straight after the start.
			Application.systemLanguage = SystemLanguage.German;
			StartAt("loaderhome");
			Application.systemLanguage = SystemLanguage.English;
			Assert.Equal("de", CTranslation.Instance.CurrentLanguage);
			Host.Reset();
			// A saved language wins over the system one on the next start.
			Libs.Storage.SetString("Language", "cs");
			StartAt("loaderhome");
			Assert.Equal("Vyzvednout", Label(Font("coll_Arial32 data")).text);
		}

		// A one-finger drag from (100, 100) by (dx, dy), one frame each end.
		private static List<GestureDetector.SwipeDirection> Drag(float dx, float dy)
		{
			List<GestureDetector.SwipeDirection> swipes = new List<GestureDetector.SwipeDirection>();
			// A new detector is made for each drag, and it records only the direction of each
			// swipe.
			Create<GestureDetector>().OnSwipe += (dir, start, length) => swipes.Add(dir);
			Input.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Began });
			Host.Step(0.02f);
			Input.SetTouches(new Touch { position = new Vector2(100 + dx, 100 + dy), phase = TouchPhase.Ended });
			Host.Step(0.02f);
			return swipes;
		}

		[Fact]
		public void HorizontalDragRaisesSwipe()
		{
			// A drag of 60 right and 40 up still counts as one right swipe.
			Assert.Equal(new[] { GestureDetector.SwipeDirection.right }, Drag(60, 40));
		}

		/// <summary>
		/// A drag of 60 left is a left swipe; 50 is too short; 60 across with 80 down is too steep,
		/// so it gives none.
		/// </summary>
		[Theory]
		[InlineData(-60, 0, 1)]
		[InlineData(50, 0, 0)]
		[InlineData(60, -80, 0)]
		public void OnlyLongHorizontalDragsSwipe(float dx, float dy, int count)
		{
			List<GestureDetector.SwipeDirection> swipes = Drag(dx, dy);
			Assert.Equal(count, swipes.Count);
			// In these cases only left swipes may ever appear.
			Assert.All(swipes, s => Assert.Equal(GestureDetector.SwipeDirection.left, s));
		}

		[Fact]
		public void ReachabilityChangeIsSeenWithinItsPeriod()
		{
			Create<NetworkWatcher>();
			// Three seconds without a change log nothing.
			Host.Run(60, 0.05f);
			Assert.DoesNotContain(Logs, l => l.Contains("CHANGE DETECTED"));
			Application.internetReachability = NetworkReachability.NotReachable;
			// Within 2.5 s of the change exactly one detection is logged.
			Host.Run(50, 0.05f);
			int seen = Logs.Count(l => l == "Log: ## CHANGE DETECTED: NotReachable");
			// Five more seconds without a further change must add no second log.
			Host.Run(100, 0.05f);
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Assert.Equal(1, seen);
			Assert.Single(Logs, l => l.Contains("CHANGE DETECTED"));
		}

		[Fact]
		public void LoggedErrorBecomesOneEvent()
		{
			GoogleAnalyticsV3 ga = Create<GoogleAnalyticsV3>();
			// InitGlobalStuff must hook logging so that a logged error becomes a single event hit.
			GlobalStuff.Instance.InitGlobalStuff();
			Debug.LogError("boom");
			EventHitBuilder hit = Assert.IsType<EventHitBuilder>(Assert.Single(ga.hits));
			Assert.Equal("Error", hit.EventCategory);
			// The action starts with the message and may carry more after it.
			Assert.StartsWith("boom", hit.EventAction);
		}

		[Fact]
		public void OnlyErrorsAndExceptionsAreReportedWhileGlobalStuffLives()
		{
			GoogleAnalyticsV3 ga = Create<GoogleAnalyticsV3>();
			GlobalStuff.Instance.InitGlobalStuff();
			Debug.Log("note");
			Debug.LogWarning("careful");
			Debug.LogException(new System.InvalidOperationException("bad"));
			// The log and the warning add no hit; the exception adds one, with category
			// "Exception".
			Assert.Equal("Exception", Assert.IsType<EventHitBuilder>(Assert.Single(ga.hits)).EventCategory);
			// Once GlobalStuff is destroyed, errors are no longer reported.
			Object.Destroy(GlobalStuff.Instance.gameObject);
			Debug.LogError("after");
			Assert.Single(ga.hits);
		}

		[Fact]
		public void FpsDisplayShowsOnlyInDebugMode()
		{
			// debugMode is read as each display is created: on for the first, off for the second,
			// which must destroy itself. Unity's == null is true for a destroyed object.
			ConfigDebug.Instance.debugMode = true;
			GameObject shown = new GameObject("fps", typeof(tk2dTextMesh), typeof(FPSDisplay));
			ConfigDebug.Instance.debugMode = false;
			GameObject hidden = new GameObject("fps", typeof(tk2dTextMesh), typeof(FPSDisplay));
			Host.Run(100, 1f / 60f);
			Assert.Equal("60 fps", shown.GetComponent<tk2dTextMesh>().text);
			Assert.True(hidden == null);
		}

		[Fact]
		public void ObjectMoveGoesBackAndForth()
		{
			GameObject go = new GameObject("mover");
			go.SetActive(false);
			ObjectMove move = go.AddComponent<ObjectMove>();
			// Set before activation so the mover starts with these values.
			Set(move, "startPosition", new Vector2(10, 0));
			Set(move, "moveDirection", new Vector2(10, 20));
			Set(move, "time", 1f);
			go.SetActive(true);
			List<float> ys = new List<float>();
			for (int i = 0; i < 8; i++)
			{
				Host.Run(10, 0.05f);
				ys.Add(go.transform.localPosition.y);
			}
			// Sampled every 0.5 s, y starts at 0, reaches 20 (start plus direction) at 1 s, is
			// back at 0 by 2 s and repeats. At 4 s the mover is at its start, where x is 10.
			Assert.Equal(new float[] { 10, 20, 10, 0, 10, 20, 10, 0 }, ys.Select(y => (float)System.Math.Round(y)));
			Assert.Equal(10f, go.transform.localPosition.x, 3);
		}
	}
}
