/*
 * Exercises the profile, new-league, login, settings and rate-us windows against the game's
 * singletons and a test game server. Windows are assembled by Build, which gives every empty
 * inspector reference a fresh child object so the window can wake without a scene. Tests then
 * adjust a few fields, usually turn the window off, and open it through Shown so its opening has
 * run. Checks that need the server wait on RunUntilAnswered. The constructor clears any offered
 * sign-in account so each test starts signed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using Prime31;
using RenteNix;
using SolvoTix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The player's profile and league, the new-league window, login for coins, settings and rate-us.
	public class ProfileTests : ServerTest
	{
		public ProfileTests()
		{
			// With no account on offer, a Google login fails unless a test offers one with
			// OfferAccount first.
			PlayGamesPlatform.OfferAccount(null, null, null);
			PlayGamesPlatform.Instance.SignOut();
		}

		// A scene object as the inspector holds it: every empty object or component field gets a child
		// object of its own (filled the same way, a few levels down), or the object itself if of its
		// type; it wakes once filled.
		internal static T Build<T>(Action<T> setUp = null) where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			Fill(c, c, 3);
			// setUp runs while the object is still inactive, so its changes are in place when the
			// component wakes. Tests that deactivate the window inside it keep it asleep until
			// Shown.
			if (setUp != null)
				setUp(c);
			go.SetActive(true);
			return c;
		}

		private static void Fill(Component root, Component c, int depth)
		{
			// Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly
			// visits each inherited public field once, on the type that declares it.
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					// A field typed as the root (or a base of it) is pointed back at the root
					// instead of getting a new child.
					if (ft.IsInstanceOfType(root) && f.GetValue(c) == null)
						f.SetValue(c, root);
					// Fields already holding a live object are left as they are, and so are
					// abstract types and anything that is not a GameObject, Transform or
					// Component.
					if ((f.GetValue(c) as UnityEngine.Object) != null || ft.IsAbstract || !(ft == typeof(GameObject) || ft == typeof(Transform) || typeof(Component).IsAssignableFrom(ft)))
						continue;
					GameObject child = new GameObject(f.Name);
					child.transform.parent = c.transform;
					if (ft == typeof(GameObject))
						f.SetValue(c, child);
					else if (ft == typeof(Transform))
						f.SetValue(c, child.transform);
					else if (depth > 0 || ft.Namespace != "RenteNix")
					{
						Component added = child.AddComponent(ft);
						f.SetValue(c, added);
						if (added is tk2dTextMesh)
							((tk2dTextMesh)added).font = new tk2dFontData { name = "coll_Arial32 data" };
						if (ft.Namespace == "RenteNix")
							Fill(root, added, depth - 1);
					}
				}
			}
		}

		// A win effect as the art holds it: particles that live a second.
		internal static GameObject Effect()
		{
			GameObject fx = new GameObject("CFX");
			// A one-second particle lifetime gives the effect a finite length when a window spawns
			// it.
			fx.AddComponent<ParticleSystem>().startLifetime = 1f;
			return fx;
		}

		private static T Shown<T>(T w) where T : Window
		{
			w.ShowWindow(true);
			// The 30 steps let the show animation play before the test reads the window.
			Host.Run(30);
			return w;
		}

		[Fact]
		public void NewLeagueShowsTheLeagueReachedAndRemembersIt()
		{
			// 6000 points is expected to be the third league (index 2), shown as GOLD, and that
			// index is remembered so the window is not offered again for it.
			GameManager.Instance.league.LeaguePoints = 6000;
			NewLeagueWindow w = Build<NewLeagueWindow>();
			w.leagueSprites = new List<string> { "l0", "l1", "l2", "l3" };
			// Build leaves the window active. It is turned off so ShowWindow opens it from the
			// hidden state, as in the other window tests.
			w.gameObject.SetActive(false);
			Shown(w);
			Assert.Equal("You are now in GOLD league!", w.leagueText.text);
			Assert.Equal(" 10% chance of diamonds", w.diamondsText.text);
			Assert.Equal(2, GameManager.Instance.league.LastNewLeagueWindow);
		}
	
		private static EnterNameWindow Login()
		{
			// The analytics component exists before the window wakes, so login tracking has an
			// instance to report to.
			Create<GoogleAnalyticsV3>();
			EnterNameWindow w = Build<EnterNameWindow>();
			w.CFX_EffectPrefab = Effect();
			w.gameObject.SetActive(false);
			Shown(w).SendMessage("EnableAll");
			return w;
		}

		[Fact]
		public void GoogleLoginNamesThePlayerAndPaysTheCoinsOnce()
		{
			EnterNameWindow w = Login();
			PlayGamesPlatform.OfferAccount("Ann", "42", "http://127.0.0.1/ann.png");
			w.googleButton.SimulateClick();
			GameManager gm = GameManager.Instance;
			Assert.Equal("Ann", gm.PlayerName);
			Assert.Equal("g_42", gm.FcbId);
			Assert.False(gm.PlayerIsGuest);
			Assert.Equal("http://127.0.0.1/ann.png", gm.AvatarURL);
			// Credits start at 5000, and a first Google login pays 20 × 200 = 4000 on top, for
			// 9000.
			Assert.Equal(5000 + 20 * 200, (long)gm.ActualCredits);
			// A later session-opened event leaves credits at 9000, so the login reward is paid
			// only once.
			w.FCBOnSessionOpenedEvent();
			Assert.Equal(9000, (long)gm.ActualCredits);
			Host.Run(120);
			Assert.False(w.gameObject.activeSelf);
			Assert.Equal("Ann", w.hc.playerNameText.text);
		}

		[Fact]
		public void LoginAtHomePostsTheNewNameToTheServer()
		{
			// Starting at the home loader puts a real home controller in place, so the new name is
			// posted to the server, which the wait below checks for.
			GameStartTests.StartAt("loaderhome");
			EnterNameWindow w = Login();
			w.hc = GameObject.FindWithTag("homeController").GetComponent<HomeController>();
			PlayGamesPlatform.OfferAccount("Ann", "42", null);
			w.googleButton.SimulateClick();
			RunUntilAnswered(() => Server.Players.Values.Any(p => p.Name == "Ann"));
		}

		[Fact]
		public void FailedGoogleLoginSaysSoAndLetsTryAgain()
		{
			EnterNameWindow w = Login();
			// No account was offered, so the login fails. The window shows the failure text,
			// re-enables the button, and the player stays a guest on the starting 5000 credits.
			w.googleButton.SimulateClick();
			Assert.Equal("login failed", w.infoText.text);
			Assert.True(w.infoText.gameObject.activeSelf);
			Assert.True(w.googleButton.enabled);
			Assert.True(GameManager.Instance.PlayerIsGuest);
			Assert.Equal(5000, (long)GameManager.Instance.ActualCredits);
		}
	
		private static SettingsWindow Settings()
		{
			// The tagged home controller is in place before the settings window wakes; the two
			// steps then let its start code run.
			new GameObject("Home") { tag = "homeController" }.AddComponent<HomeController>();
			SettingsWindow w = Build<SettingsWindow>();
			w.homeCollectionData = new tk2dSpriteCollectionData();
			Host.Run(2);
			return w;
		}

		[Fact]
		public void SettingsChangeTheLanguageAndOpenTheLinks()
		{
			CTranslation.Instance.SetLanguage("en");
			SettingsWindow w = Settings();
			Transform cs = w.languages.transform.Find("cs");
			// Each language button has a child called "highlight" that is active only for the
			// current language.
			Func<string, bool> lit = lang => w.languages.transform.Find(lang + "/highlight").gameObject.activeSelf;
			Assert.Equal(2, w.languages.transform.childCount);
			Assert.True(lit("en"));
			Assert.False(lit("cs"));
			cs.GetComponent<tk2dUIItem>().SimulateClick();
			Assert.Equal("cs", CTranslation.Instance.CurrentLanguage);
			// The chosen language is both applied and saved under "Language".
			Assert.Equal("cs", Libs.Storage.GetString("Language"));
			Assert.False(lit("en"));
			Assert.True(lit("cs"));
			w.privacyPolicy.SimulateClick();
			w.SendMessage("OpenHelpUrl");
			// Both links are opened through the host in click order, one by the button and one by
			// the OpenHelpUrl message.
			Assert.Equal(new[] { "http://game-server.example/privacy", "http://game-server.example/help" }, Host.OpenedUrls);
			Assert.False(w.debugText.gameObject.activeSelf);
			Assert.False(w.fcbShareButton.activeSelf);
			// Debug-only buttons and text are decided when the window is built, so a second window
			// is built with the flag on. The finally block resets the shared flag so other tests
			// see it off.
			ConfigDebug.Instance.debugMode = true;
			try
			{
				w = Settings();
				Assert.True(w.debugText.gameObject.activeSelf && w.fcbShareButton.activeSelf && w.fcbInviteButton.activeSelf);
			}
			finally
			{
				ConfigDebug.Instance.debugMode = false;
			}
		}
	
		private static RateUsWindow RateUs(RateUsType type)
		{
			RateUsWindow w = Build<RateUsWindow>(r =>
			{
				// The rate type decides which controls the window shows, so it is set before the
				// window wakes.
				r.rateType = type;
				r.rateStars = new[] { new GameObject("star").AddComponent<tk2dSprite>() };
				r.CFX_EffectPrefab = Effect();
				r.gameObject.SetActive(false);
			});
			return Shown(w);
		}

		[Fact]
		public void RateOpensTheStoreAndDontAskMarksTheGameRated()
		{
			RateUsWindow w = RateUs(RateUsType.request);
			w.rateButton.SimulateClick();
			Host.Run(30);
			Assert.Equal(new[] { "market://details?id=com.example.game" }, Host.OpenedUrls);
			Assert.False(w.gameObject.activeSelf);
			// Shown again after closing itself, the window's "don't ask" button marks the game as
			// rated.
			Shown(w).dontAskButton.SimulateClick();
			Assert.True(GameManager.Instance.GameRated);
		}

		[Fact]
		public void HavingFunPaysItsRewardOnlyAfterASuccessfulShare()
		{
			GameManager gm = GameManager.Instance;
			// The stored show count, last big win and current machine, together with a tagged
			// machine object, set the fun variant up with a share reward of 2,000.
			Libs.Storage.SetInt("rateFunShown", 6);
			gm.lastBigWin = 10000;
			gm.machineInfo = gm.GetMachineInfo(1);
			new GameObject("Machine") { tag = "machine" }.AddComponent<Machine>();
			RateUsWindow w = RateUs(RateUsType.fun);
			Assert.True(w.shareGroup.activeSelf);
			Assert.False(w.rateButton.gameObject.activeSelf);
			Assert.False(w.videoAddButton.gameObject.activeSelf);
			Assert.Equal("+2,000", w.shareCoins.text);
			w.shareButton.SimulateClick();
			Assert.Equal(1, gm.ShareFCBCounter);
			// A share ending with no post id pays nothing and re-enables the button for another
			// try.
			FacebookManager.EndShareDialog(null);
			Assert.True(w.shareButton.enabled);
			Assert.Equal(5000, (long)gm.ActualCredits);
			w.shareButton.SimulateClick();
			// Only a share with a post id pays: 5000 + 2000 = 7000, and the window closes
			// afterwards.
			FacebookManager.EndShareDialog("post1");
			Assert.Equal(7000, (long)gm.ActualCredits);
			Host.Run(120);
			Assert.False(w.gameObject.activeSelf);
		}
	
		private static ProfileWindow Profile()
		{
			return Build<ProfileWindow>(p =>
			{
				p.leagueSprites = new List<string> { "l0", "l1", "l2", "l3" };
				// Page 2 starts hidden so the swipe test can check that it turns on.
				p.page2.SetActive(false);
				// Four league items are built, each filled on its own.
				p.leagueItems = Enumerable.Range(0, 4).Select(i => Build<ProfileLeagueItem>()).ToList();
				p.gameObject.SetActive(false);
			});
		}

		private static void Swipe(float fromX, float toX)
		{
			// A touch begins at fromX and ends at toX one 0.02 step later, then all touches are
			// cleared so nothing lingers into the next step.
			Input.SetTouches(new Touch { position = new Vector2(fromX, 300), phase = TouchPhase.Began });
			Host.Step(0.02f);
			Input.SetTouches(new Touch { position = new Vector2(toX, 310), phase = TouchPhase.Ended });
			Host.Step(0.02f);
			Input.SetTouches();
		}

		[Fact]
		public void ProfileShowsStatsLevelAndLeagueAndTurnsPagesBySwipe()
		{
			GameManager gm = GameManager.Instance;
			gm.ActualLevel = 7;
			gm.globalStats.IncStat(GlobalStatsConstants.SPINS, 1234);
			gm.league.LeaguePoints = 1500;
			gm.onlineInfo.LastLeaguePosition = 12;
			gm.onlineInfo.LastLeaguePositionDiff = 3;
			ProfileWindow w = Profile();
			// With no internet while the window opens, the league lookup fails at once: the info
			// text shows the error and the last stat reads "???". Reachability is put back in
			// finally.
			Application.internetReachability = NetworkReachability.NotReachable;
			try
			{
				Shown(w);
			}
			finally
			{
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
			ProfileStatItem[] stats = w.statsGroup.GetComponentsInChildren<ProfileStatItem>();
			// Fourteen stat rows, with spins fourth at y = 100 and 1234 shown with a thousands
			// separator.
			Assert.Equal(14, stats.Length);
			Assert.Equal("Spins", stats[3].statTitle.text);
			Assert.Equal("1,234", stats[3].statValue.text);
			Assert.Equal(100f, stats[3].transform.localPosition.y);
			Assert.Equal("???", stats[13].statValue.text);
			Assert.Equal("7", w.playerLevel.text);
			// A nonzero position change (3) turns the trend arrow on beside the stored position
			// "12.".
			Assert.Equal("12.", w.playerPosition.text);
			Assert.True(w.playerPositionTrend.gameObject.activeSelf);
			Assert.Equal("silver", w.playerLeague.text);
			Assert.Equal("1,500/5,000", w.leagueProgressPoints.text);
			Assert.Equal("Silver League", w.leagueItems[2].titleText.text);
			Assert.Equal("Something went wrong.", w.leaguePostionInfoText.text);
			// A 20-pixel drag does not turn the page. A 200-pixel drag to the left does, once 60
			// steps have let the change play.
			Swipe(300, 320);
			Assert.False(w.page2.activeSelf);
			Swipe(500, 300);
			Host.Run(60);
			Assert.True(w.page2.activeSelf);
			Assert.False(w.page1.activeSelf);
		}

		[Fact]
		public void LeagueBoardComesFromTheServerWithThePlayerHighlighted()
		{
			ProfileWindow unknown = Shown(Profile());
			// With no stored league position the board request fails, and the window shows the
			// error text.
			RunUntilAnswered(() => unknown.leaguePostionInfoText.text == "Something went wrong.");
			Assert.True(unknown.leaguePostionInfoText.gameObject.activeSelf);

			GameManager.Instance.league.LeaguePoints = 1500;
			GameManager.Instance.onlineInfo.LastLeaguePosition = 3;
			foreach (GameServer.Player p in new[] { new GameServer.Player { Uid = GameManager.Instance.onlineInfo.UserId, Name = "Me", Points = 1500 },
				new GameServer.Player { Uid = "a", Name = "Ann", Points = 1900 }, new GameServer.Player { Uid = "c", Name = "Cid", Points = 1700 },
				new GameServer.Player { Uid = "b", Name = "Bob", Points = 1200 }, new GameServer.Player { Uid = "d", Name = "Dan", Points = 500 } })
				Server.Players[p.Uid] = p;
			// Four players are seeded around the player's 1500 points. The board is expected to
			// show four rows from the top, with the 500-point entry left off. The player's own row
			// is the window's leaguePosItem at third place, named "Guest" because no name was set.
			ProfileWindow w = Shown(Profile());
			RunUntilAnswered(() => w.leaguPosFocus.transform.parent == w.leaguePosItem.transform);
			// Rows are read in top-to-bottom screen order by sorting on local y.
			Func<ProfileLeaguePositionItem[]> board = () => w.leaguePosItem.transform.parent.GetComponentsInChildren<ProfileLeaguePositionItem>(true).OrderByDescending(r => r.transform.localPosition.y).ToArray();
			ProfileLeaguePositionItem[] rows = board();
			Assert.Equal(new[] { "Ann", "Cid", "Guest", "Bob" }, rows.Select(r => r.nameText.text));
			Assert.Equal(new[] { "1.", "2.", "3.", "4." }, rows.Select(r => r.positionText.text));
			Assert.Same(w.leaguePosItem, rows[2]);
			Assert.True(w.leaguPosFocus.activeSelf);
			Assert.False(w.leaguePostionInfoText.gameObject.activeSelf);
			// The arrow is off: the place has not changed.
			Assert.False(w.playerPositionTrend.gameObject.activeSelf);

			// Hidden and shown again, the board is built anew, not added to.
			Server.Players["b"].Name = "Ben";
			// A player is renamed on the server, and the window is hidden and shown again. The
			// board must then show the new name while still holding four rows.
			w.HideWindow();
			Host.Run(60);
			Shown(w);
			RunUntilAnswered(() => board().Any(r => r.nameText.text == "Ben"));
			Assert.Equal(new[] { "Ann", "Cid", "Guest", "Ben" }, board().Select(r => r.nameText.text));
			// The player's row alone holds the focus marker; no copied row carries one.
			RunUntilAnswered(() => w.leaguPosFocus.transform.parent == w.leaguePosItem.transform);
			Assert.Equal(new[] { false, false, true, false }, board().Select(r => r.GetComponentsInChildren<Transform>(true).Any(t => t.name == w.leaguPosFocus.name)));
		}
	}
}
