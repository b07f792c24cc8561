/*
 * Tests the game's network jobs against the Server that ServerTest provides: league sync, batched
 * action logging, raw Hitter requests, bundle downloads, avatar caching, Facebook login, share and
 * logout, and cross-promotion. Each test first seeds Server state and then drives a component. It
 * then pumps the host with RunUntilAnswered or Host.Run until the asynchronous reply arrives.
 * Finally it checks both the game state and what Server recorded. The tests share singletons such
 * as GameManager.Instance, UserActions.Instance and PlayerPrefs, so each one sets the fields it
 * depends on before acting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Prime31;
using SolvoTix;
using RenteNix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The jobs that talk to the game's server, against its stand-in.
	public class ServerJobTests : ServerTest
	{
		/// <summary>
		/// Returns the shared GameManager with a fixed player name and the given league points,
		/// after calling SetLanguage with null.
		/// </summary>
		private static GameManager NamedPlayer(long points)
		{
			GameManager gm = GameManager.Instance;
			SolvoTix.CTranslation.Instance.SetLanguage(null);
			gm.PlayerName = "Anna";
			gm.league.LeaguePoints = points;
			return gm;
		}

		[Fact]
		public void LeagueSyncPostsTheStatsAndTakesThePlaceOnlineCountTimeAndAdSettings()
		{
			Server.Players["other"] = new Player { Uid = "other", Points = 500, LastSeen = DateTime.UtcNow };
			Server.AdSettings["adsBetween"] = "120";
			GameManager gm = NamedPlayer(300);
			HTTP http = Create<HTTP>();
			bool done = false;
			// The first call starts a sync and returns true. A second call while that sync is
			// still pending returns false, so only one request is ever in flight.
			Assert.True(http.CheckToHitOnlineInfo(() => done = true, true));
			Assert.False(http.CheckToHitOnlineInfo(null, true));
			RunUntilAnswered(() => done);
			Player p = Server.Players[gm.onlineInfo.UserId];
			Assert.Equal("Anna", p.Name);
			Assert.Equal(300, p.Points);
			Assert.Equal(5000, p.Credits);
			// The other player has 500 points and this one has 300, so this player is second. The
			// online count is 2 because the other player's LastSeen is now.
			Assert.Equal(2, gm.onlineInfo.LastLeaguePosition);
			Assert.Equal(2, gm.onlineInfo.LastOnlineInfo);
			Assert.Equal(p.Sid, gm.onlineInfo.SID);
			Assert.True(Math.Abs((GameManagerStatics.serverTime - DateTime.Now).TotalMinutes) < 1);
			// The ad setting is stored as the string "120" and comes back as the float 120.
			Assert.Equal(120f, AdManager.Instance.MinimalSecondsBetweenAds);
			Assert.False(http.IsHitting);
		}

		[Fact]
		public void LeagueSyncKeepsTheNewLeagueOfAPromotionAtTheSamePlaceAndGivesTheErrorCallbackOffline()
		{
			GameManager gm = NamedPlayer(900);
			HTTP http = Create<HTTP>();
			int calls = 0;
			http.CheckToHitOnlineInfo(() => calls++, true);
			RunUntilAnswered(() => calls == 1);
			// Raising the points from 900 to 1500 moves the player into the silver league, where
			// they are the only player and so take place 1.
			gm.league.LeaguePoints = 1500;
			http.CheckToHitOnlineInfo(() => calls++, true);
			RunUntilAnswered(() => calls == 2);
			Assert.Equal(1, gm.onlineInfo.LastLeaguePosition);
			Assert.Equal("silver", gm.onlineInfo.LastLeagueLevel);

			// When the device is offline, the call returns false but still runs the callback at
			// once, with no pumping, and resets the online count to -1 and the place to 0.
			Application.internetReachability = NetworkReachability.NotReachable;
			try
			{
				Assert.False(http.CheckToHitOnlineInfo(() => calls++, true));
			}
			finally
			{
				// Restoring reachability in finally keeps later tests online even if the assertion
				// throws.
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
			Assert.Equal(3, calls);
			Assert.Equal(-1, gm.onlineInfo.LastOnlineInfo);
			Assert.Equal(0, gm.onlineInfo.LastLeaguePosition);
		}

		private static void LogSpins(int from, int to)
		{
			for (int i = from; i < to; i++)
			{
				UserActions.Instance.LogAction(UserActions.UserAction.SPIN, i);
			}
		}

		[Fact]
		public void ActionLogSendsEachFullBatchInOrderUntilTheServerTurnsLoggingOff()
		{
			GameManager gm = NamedPlayer(0);
			// Twenty-four spins are one short of a batch, so nothing has reached Server yet.
			LogSpins(0, 24);
			Assert.False(Server.ActionLogs.ContainsKey(gm.onlineInfo.UserId));
			Server.ActionLogging = false;
			Server.ActionBatch = 30;
			// The 25th spin completes the first batch. Server's reply carries the new settings:
			// logging turned off and a batch size of 30.
			LogSpins(24, 25);
			RunUntilAnswered(() => !UserActions.Instance.LoggingActive);
			List<string> log = Server.ActionLogs[gm.onlineInfo.UserId];
			// In each stored row, field 0 is the action code (7 for SPIN) and field 2 is the spin
			// index. Rows arrive in the order they were logged.
			Assert.Equal(Enumerable.Range(0, 25).Select(i => "7;" + i), log.Select(r => r.Split(';')[0] + ";" + r.Split(';')[2]));
			Assert.Equal(30, UserActions.Instance.SendNum);
			// With logging off, a whole new batch of 30 spins sends nothing, so the log stays at
			// 25 rows.
			LogSpins(0, 30);
			Host.Run(30);
			Assert.Equal(25, log.Count);
		}

		[Fact]
		public void ActionLogKeepsTheRecordsLoggedWhileABatchIsOnItsWay()
		{
			GameManager gm = NamedPlayer(0);
			// Spins 0 to 24 go out as one batch, while 25 to 27 stay queued. The wait lasts until
			// Server has stored the batch and Hitter has no pending request.
			LogSpins(0, 28);
			RunUntilAnswered(() => Server.ActionLogs.ContainsKey(gm.onlineInfo.UserId) && Hitter.Instance.requests.Count == 0);
			LogSpins(28, 50);
			List<string> log = Server.ActionLogs[gm.onlineInfo.UserId];
			// The 22 new spins plus the 3 leftovers make a second batch of 25. Row 25 is spin 25,
			// which shows the leftovers were kept ahead of the newer records.
			RunUntilAnswered(() => log.Count == 50);
			Assert.Equal("7", log[25].Split(';')[0]);
			Assert.Equal("25", log[25].Split(';')[2]);
		}

		[Fact]
		public void HitterAnswersNullWithoutAReplyOrOnAnErrorStatus()
		{
			string reply = "none";
			// A path that Server does not answer produces a null reply, and the request is removed
			// from Hitter's list.
			Hitter.Instance.StartCoroutine(Hitter.Instance.Hit("http://game-server.example/nothing", "x", true, r => reply = r));
			RunUntilAnswered(() => reply != "none");
			Assert.Null(reply);
			Assert.Empty(Hitter.Instance.requests);
			// Once Server is stopped, even a path it normally serves produces null.
			Server.Stop();
			reply = "none";
			Hitter.Instance.StartCoroutine(Hitter.Instance.Hit("http://game-server.example/au", "x", false, r => reply = r));
			RunUntilAnswered(() => reply != "none");
			Assert.Null(reply);
		}

		[Fact]
		public void BundleDownloadWritesTheFileOnlyForAnOctetStreamOfTheRightLength()
		{
			// Casting i to a byte wraps it, so the 5000 bytes repeat 0 to 255.
			Server.Bundles["machine_3.unity3d"] = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
			BundleDownloader downloader = Create<BundleDownloader>();
			string file = Path.Combine(Application.persistentDataPath, "machine_3.unity3d");
			bool started = false;
			float progress = 0f;
			bool? ok = null;
			downloader.DownloadBundle("http://game-server.example/bundles/machine_3.unity3d", file, () => started = true, p => progress = p, r => ok = r);
			RunUntilAnswered(() => ok != null);
			Assert.True(started);
			Assert.Equal(1f, progress);
			Assert.True(ok);
			Assert.Equal(Server.Bundles["machine_3.unity3d"], File.ReadAllBytes(file));

			string other = Path.Combine(Application.persistentDataPath, "world_1.unity3d");
			ok = null;
			// This endpoint does not return a bundle stream of the expected length. The download
			// therefore reports false and writes no file, and null start and progress callbacks
			// are accepted.
			downloader.DownloadBundle("http://game-server.example/server", other, null, null, r => ok = r);
			RunUntilAnswered(() => ok != null);
			Assert.False(ok);
			Assert.False(File.Exists(other));
		}

		private static byte[] Png(int width, int height)
		{
			return new Texture2D(width, height).EncodeToPNG();
		}

		[Fact]
		public void AvatarIsFetchedOnceThenServedFromTheCache()
		{
			Server.Images["1234"] = Png(5, 4);
			Texture2D got = null;
			// On a cache miss, GetTexture returns null and delivers the texture later through the
			// callback.
			Assert.Null(PlayerImages.Instance.GetTexture("1234", t => got = t));
			RunUntilAnswered(() => got != null);
			Assert.Equal(5, got.width);
			// Clearing Server's images shows the second call is served from the cache: it returns
			// the same texture at once and also passes it to the callback.
			Server.Images.Clear();
			Texture2D again = null;
			Assert.Same(got, PlayerImages.Instance.GetTexture("1234", t => again = t));
			Assert.Same(got, again);
			// An empty id returns null, even with a null callback.
			Assert.Null(PlayerImages.Instance.GetTexture("", null));
		}

		[Fact]
		public void FacebookLoginNamesTheGuestAndKeepsThePictureShareUsesTheLinkLogoutSignsOut()
		{
			GameManager gm = GameManager.Instance;
			FCB fcb = Create<FCB>();
			string picture = Path.Combine(Application.persistentDataPath, "profileImage.png");
			// Without a device user, Login leaves the player a guest with no valid session.
			FacebookCombo.deviceUser = null;
			fcb.Login();
			Assert.True(gm.PlayerIsGuest);
			Assert.False(fcb.IsSessionValid());

			FacebookCombo.deviceUser = new FacebookMeResult { id = "1234", name = "Bob" };
			Server.Images["1234"] = Png(6, 6);
			try
			{
				fcb.Login();
			}
			finally
			{
				// The device user is reset in finally so other tests log in as a guest.
				FacebookCombo.deviceUser = null;
			}
			Assert.False(gm.PlayerIsGuest);
			Assert.Equal("Bob", gm.PlayerName);
			Assert.Equal("1234", (string)gm.FcbId);
			// The profile picture is saved to disk asynchronously after Login returns.
			RunUntilAnswered(() => File.Exists(picture));
			Assert.Equal(6, fcb.ProfilePicture.width);

			fcb.Share();
			Assert.Equal(gm.urls.Get("stonehenge_royal"), FacebookCombo.shareDialogs.Last()["link"]);
			fcb.Logout();
			Assert.False(fcb.IsSessionValid());
			// Logout deletes the saved profile picture.
			Assert.False(File.Exists(picture));
		}

		private static void PromoApps(Server server, params string[] bundleIds)
		{
			foreach (string id in bundleIds)
			{
				// Each app gets the display name "Game " plus its id and a store URL built from
				// the id.
				server.PromoApps.Add(new PromoApp { Name = "Game " + id, BundleId = id, Url = "market://details?id=" + id });
			}
		}

		[Fact]
		public void CrossPromotionShowsTheFirstAppNotInstalledAndInstallOpensItsStorePage()
		{
			Server.PromoSettings = "{\"adsEvery\":\"3\"}";
			PromoApps(Server, "com.example.installed", "com.example.other");
			Server.Images["com.example.other"] = Png(7, 3);
			// Marking the first package as installed makes the promotion skip it. The list is
			// cleared in finally.
			AndroidJavaObject.InstalledPackages.Add("com.example.installed");
			try
			{
				// The game's start asks for the promo list.
				GameManager.Instance.InitGameManager();
				CTranslation.Instance.SetLanguage(null);
				RunUntilAnswered(() => CPromoManager.Instance.PromoAppInfo != null);
			}
			finally
			{
				AndroidJavaObject.InstalledPackages.Clear();
			}
			string every;
			// The JSON in PromoSettings reaches COnlineSettings as string settings.
			Assert.True(COnlineSettings.Instance.StringSetting("adsEvery", out every));
			Assert.Equal("3", every);
			CPromoManager.AppInfo app = CPromoManager.Instance.PromoAppInfo;
			Assert.Equal("com.example.other", app.BundleId);
			Assert.Equal(7, app.Image.width);

			// The window is built inactive so its fields can be assigned before ShowWindow runs.
			GameObject go = new GameObject("CrossSellPromo");
			go.SetActive(false);
			CrossSellPromo window = go.AddComponent<CrossSellPromo>();
			foreach (string f in new[] { "title", "offer" })
				Set(window, f, new GameObject(f).AddComponent<tk2dTextMesh>());
			Set(window, "image", new GameObject("image").AddComponent<tk2dSpriteFromTexture>());
			tk2dUIItem install = new GameObject("install").AddComponent<tk2dUIItem>();
			Set(window, "installButton", install);
			Set(window, "laterButton", new GameObject("later").AddComponent<tk2dUIItem>());
			window.ShowWindow(true);
			Assert.Equal("Install Game com.example.other", window.title.text);
			Assert.Equal("and get +1,000 coins!", window.offer.text);
			Assert.Same(app.Image, window.image.texture);
			install.SimulateClick();
			Assert.Equal("market://details?id=com.example.other", Host.OpenedUrls.Last());
			// Clicking install stores promoInstallTime as a DateTime.ToBinary string, set later
			// than now.
			Assert.True(DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("promoInstallTime"))) > DateTime.Now);
			// After the click, the window must deactivate itself within 600 host steps.
			Assert.True(Host.RunUntil(() => !go.activeSelf, 600));
		}

		[Fact]
		public void CrossPromotionRejectsAListWithAnAppWithoutBundleId()
		{
			// A null BundleId makes the parser reject the whole list. The next hit time still
			// moves off "0", PromoAppInfo stays null, and no exception is logged.
			PromoApps(Server, "com.example.other", null);
			CPromoManager.Instance.SetResponseParser(new LinqPromoResponseParser());
			CPromoManager.Instance.RefreshInfo();
			RunUntilAnswered(() => PlayerPrefs.GetString("promoNextHitTime") != "0");
			Host.Run(5);
			Assert.Null(CPromoManager.Instance.PromoAppInfo);
			Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
		}
	}
}
