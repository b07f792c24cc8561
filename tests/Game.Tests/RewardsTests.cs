using System;
using System.Collections.Generic;
using System.Net;
using GoogleMobileAds.Api;
using RenteNix;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Purchases, ads and the coins that videos and free-coin rows pay.
	public class RewardsTests : GameTest, IDisposable
	{
		// The game starts at its first use, which prepares the ads on the network and prefs that the test has set.
		private GameManager gm { get { return GameManager.Instance; } }

		public RewardsTests()
		{
			AdNetwork.Fill = false;
			LoadingController.LoadingVisible = false;
			Create<GoogleAnalyticsV3>();
		}

		// The network's ads end with the test.
		void IDisposable.Dispose()
		{
			AdNetwork.Fill = false;
			Dispose();
		}

		// An inactive object with the component; the test sets its fields, then activates it.
		private static T Inactive<T>(string name = null) where T : Component
		{
			GameObject go = new GameObject(name ?? typeof(T).Name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		private static T Child<T>(Component parent, string name) where T : Component
		{
			T c = Create<T>(name);
			c.transform.parent = parent.transform;
			// A text as a scene holds it, in its font.
			tk2dTextMesh text = c as tk2dTextMesh;
			if (text != null)
				text.font = new tk2dFontData { name = "coll_Arial32 data" };
			return c;
		}

		[Fact]
		public void InterstitialForNonPayersFromTheirLevelNotMoreOftenThanTheInterval()
		{
			AdNetwork.Fill = true;
			gm.ActualLevel = 7;
			AdManager ads = AdManager.Instance;
			Host.Run(10);
			Assert.Equal(AdManager.ShowAdType.none, ads.IsAdAvailable());
			gm.ActualLevel = 8;
			Assert.Equal(AdManager.ShowAdType.interstitial, ads.IsAdAvailable());
			Assert.True(ads.ShowAd());
			Assert.Equal(AdManager.ShowAdType.none, ads.IsAdAvailable());
			Assert.False(ads.ShowAd());
		}

		[Fact]
		public void BannerShrinksTheCameraAndRewardedVideoPaysItsSource()
		{
			Camera cam = Create<Camera>();
			cam.gameObject.AddComponent<AdBannerCameraMain>();
			// A player saved at level 2 gets a banner from the start.
			PlayerPrefs.SetInt("level", 2);
			AdNetwork.Fill = true;
			_ = gm;
			AdManager ads = AdManager.Instance;
			List<AdManager.RewardedVideoSource> paid = new List<AdManager.RewardedVideoSource>();
			ads.OnRewardVideoSucces += (p, s) => paid.Add(s);
			Host.Run(70);
			// A 90 dp banner at 320 dpi is 180 px of the 768 that the camera keeps.
			Assert.Equal(180f, ads.BannerSize);
			Assert.Equal(180f / 768f, cam.rect.y, 4);
			Assert.Equal(588f / 768f, cam.rect.height, 4);

			Assert.True(ads.ShowRewardedVideo(AdManager.RewardedVideoSource.rateUs));
			AdNetwork.Fill = false;
			Host.Run(2);
			Assert.Equal(new[] { AdManager.RewardedVideoSource.rateUs }, paid);
			Assert.Equal(1, ads.rewardedVideoConfig.DailyCounter);
			Assert.False(ads.IsRewardedVideoAvailable());
			Assert.False(ads.ShowRewardedVideo(AdManager.RewardedVideoSource.rateUs));
		}

		[Fact]
		public void DailyVideoLimitIsAThousandAndANewDayResetsIt()
		{
			PlayerPrefs.SetString("rewardedVideoCounter", "999;" + DateTime.Now.ToBinary());
			RewardedVideoConfig cfg = new RewardedVideoConfig();
			Assert.True(cfg.CanShowVideo);
			cfg.IncDailyCounter();
			Assert.False(cfg.CanShowVideo);
			PlayerPrefs.SetString("rewardedVideoCounter", "1000;" + DateTime.Now.AddDays(-1).ToBinary());
			Assert.True(new RewardedVideoConfig().CanShowVideo);
		}

		[Fact]
		public void VideoButtonFadesInAndPaysTheVideoReward()
		{
			AdNetwork.Fill = true;
			_ = gm;
			Host.Run(10);
			PlayerPrefs.SetInt("videoRewardChestShowNumber", 2);
			FreeCoinsButton b = Inactive<FreeCoinsButton>();
			b.gameObject.AddComponent<tk2dUIItem>();
			b.gameObject.AddComponent<AlphaHelper>();
			b.gameObject.AddComponent<Highlight>();
			b.machine = Create<Machine>();
			b.infoPanel = Create<InfoPanel>();
			b.windows = Create<Windows>();
			b.icon = Create<tk2dSprite>();
			b.valueText = Create<tk2dTextMesh>();
			b.gameObject.SetActive(true);
			Host.Step(0.1f);
			// 200 coins at the third step's 1.4.
			Assert.Equal("280", b.valueText.text);
			Assert.False(b.Enabled);
			b.WannaShow();
			Host.Run(40);
			Assert.True(b.Enabled);
			long credits = gm.ActualCredits;
			b.GetComponent<tk2dUIItem>().SimulateClick();
			Host.Run(2);
			Assert.Equal(credits + 280, (long)gm.ActualCredits);
			Assert.False(b.Enabled);
		}

		// Runs the loop in real time too, until the server's answer is in.
		private static bool RunUntilAnswered(Func<bool> answered)
		{
			for (int i = 0; i < 200 && !answered(); i++)
			{
				Host.Step(0.05f);
				System.Threading.Thread.Sleep(10);
			}
			return answered();
		}

		private FreeCoinsItem Row(FreeCoins.FreeCoinsEnum type, Window menu)
		{
			FreeCoinsItem item = Inactive<FreeCoinsItem>(type.ToString());
			item.type = type;
			item.freeCoinsMenu = menu;
			item.windows = Create<Windows>();
			item.CFX_EffectPrefab = new GameObject("fx");
			item.coinsText = Child<tk2dTextMesh>(item, "coins");
			item.done = Child<Transform>(item, "done").gameObject;
			item.getButton = Child<tk2dUIItem>(item, "get");
			item.timeText = Child<tk2dTextMesh>(item, "time");
			item.fcb = Create<FCB>();
			item.gameObject.SetActive(true);
			return item;
		}

		[Fact]
		public void FreeCoinsRowsShowCappedRewardsAndPayOnlyWhenDue()
		{
			// A port that no server holds yet (a stopped one may still hold connections).
			int port = ServerTest.FreePort();
			gm.ActualLevel = 20;
			FreeCoinsWindow menu = Inactive<FreeCoinsWindow>();
			FreeCoinsItem video = Row(FreeCoins.FreeCoinsEnum.video, menu);
			FreeCoinsItem like = Row(FreeCoins.FreeCoinsEnum.fcbLike, menu);
			menu.items = new List<FreeCoinsItem> { video, like };
			// Each ask for the server's time is answered before the next (the hidden video row asks once at the start).
			int answers = 0;
			ServerTimeInfo.Instance.OnGetServerTime += (t, valid) => answers++;
			menu.ShowWindow(true);
			Host.Run(30);
			Assert.True(RunUntilAnswered(() => answers == 1));
			// Level coefficient 5 times the reward; the video row is hidden without an ad.
			Assert.Equal("1,500", like.coinsText.text);
			Assert.Equal(170f, like.transform.localPosition.y);
			Assert.False(video.gameObject.activeSelf);
			long credits = gm.ActualCredits;
			like.getButton.SimulateClick();
			Assert.Equal(credits + 1500, (long)gm.ActualCredits);
			Assert.True(like.IsDone());
			Assert.False(like.getButton.gameObject.activeSelf);
			// At level 50 the coefficient is 20: 6000, capped at 2000.
			gm.ActualLevel = 50;
			like.Refresh();
			Assert.Equal("2,000", like.coinsText.text);
			gm.ActualLevel = 20;

			// With an ad the video row is due; without the server's time it cannot be claimed.
			AdNetwork.Fill = true;
			Host.Run(1250);
			Assert.True(video.CheckShow());
			Assert.True(RunUntilAnswered(() => answers == 2));
			Assert.False(video.getButton.gameObject.activeSelf);
			GameServer.Server server = new GameServer.Server();
			server.Start(port);
			try
			{
				video.gameObject.SetActive(false);
				video.gameObject.SetActive(true);
				Assert.True(RunUntilAnswered(() => answers == 3));
				Assert.True(video.getButton.gameObject.activeSelf);
			}
			finally
			{
				server.Stop();
			}
			// Get plays the video, pays it and starts its cooldown.
			credits = gm.ActualCredits;
			video.getButton.SimulateClick();
			Host.Run(2);
			Assert.Equal(credits + 1000, (long)gm.ActualCredits);
			Assert.False(video.getButton.gameObject.activeSelf);
			Assert.StartsWith("00:09:", video.timeText.text);
		}

		private TreasureChest Chest(Chests chests, VideoRewardWindow window, bool last)
		{
			TreasureChest c = Inactive<TreasureChest>();
			Set(c, "light", Child<tk2dSprite>(c, "light"));
			foreach (string part in new[] { "gold", "chestLock", "coverUp", "coverDown", "claimButton", "nike" })
				Set(c, part, Child<Transform>(c, part).gameObject);
			Set(c, "chests", chests);
			Set(c, "videoRewardBooster", window);
			Set(c, "winValueText", Child<tk2dTextMesh>(c, "win"));
			Set(c, "lastTreasure", last);
			Set(c, "CFX_EffectPrefab", new GameObject("fx"));
			c.gameObject.SetActive(true);
			return c;
		}

		// The video-reward window with its row of six chests, on the home screen.
		private Windows ChestWindow(List<TreasureChest> row)
		{
			AdNetwork.Fill = true;
			_ = gm;
			VideoRewardWindow window = Inactive<VideoRewardWindow>();
			Chests chests = Create<Chests>();
			for (int i = 0; i < 6; i++)
				row.Add(Chest(chests, window, i == 5));
			Set(chests, "videoRewardWindow", window);
			Set(chests, "treasureChests", row);
			Set(window, "chests", chests);
			Set(window, "treasureChests", row);
			Windows windows = Create<Windows>();
			windows.videoRewardBooster = window;
			HomeController home = new GameObject("Home") { tag = "homeController" }.AddComponent<HomeController>();
			home.windows = windows;
			return windows;
		}

		[Fact]
		public void ClaimedChestPlaysAVideoPaysItAndOpensTheNextElseTheWindowCloses()
		{
			List<TreasureChest> row = new List<TreasureChest>();
			Windows windows = ChestWindow(row);
			VideoRewardWindow window = windows.videoRewardBooster;
			windows.ShowWindow(WindowType.videoRewardBooster);
			// The first chest is the free one; after it the second lights up and waits for a video.
			Host.Run(300);
			Assert.Equal(1, window.ReturnChestsOpened());
			GameObject claim = row[1].transform.Find("claimButton").gameObject;
			Assert.True(claim.activeSelf);
			long credits = gm.ActualCredits;
			row[1].GetBonus();
			AdNetwork.Fill = false;
			Host.Run(2);
			// 200 coins at the second step's 1.2.
			Assert.Equal(credits + 240, (long)gm.ActualCredits);
			Assert.Equal(2, PlayerPrefs.GetInt("videoRewardChestShowNumber"));
			// The third chest finds no video within its wait: the window closes.
			Host.Run(400);
			Assert.False(window.gameObject.activeSelf);
		}

		[Fact]
		public void AfterTheChestJustWonTheNextLightsAndPaysItsOwnReward()
		{
			PlayerPrefs.SetInt("videoRewardChestShowNumber", 2);
			List<TreasureChest> row = new List<TreasureChest>();
			ChestWindow(row).ShowWindow(WindowType.videoRewardBooster);
			Host.Run(300);
			// Chest 2 was won by the video that opened the window; chest 3 waits for its own.
			Assert.False(row[2].transform.Find("claimButton").gameObject.activeSelf);
			Assert.True(row[3].transform.Find("claimButton").gameObject.activeSelf);
			long credits = gm.ActualCredits;
			row[3].GetBonus();
			Host.Run(2);
			// 200 coins at the fourth step's 1.6.
			Assert.Equal(credits + 320, (long)gm.ActualCredits);
		}

		[Fact]
		public void WindowShownAgainPaysOneRewardPerVideo()
		{
			List<TreasureChest> row = new List<TreasureChest>();
			Windows windows = ChestWindow(row);
			windows.ShowWindow(WindowType.videoRewardBooster);
			Host.Run(60);
			windows.videoRewardBooster.HideWindow();
			Host.Run(60);
			// Shown a second time, chest 2 lights after chest 1, the one just won.
			windows.ShowWindow(WindowType.videoRewardBooster);
			Host.Run(300);
			long credits = gm.ActualCredits;
			row[2].GetBonus();
			Host.Run(2);
			// Chest 2 alone: 200 coins at 1.4.
			Assert.Equal(credits + 280, (long)gm.ActualCredits);
		}
	}

	// A purchase against the server stand-in, from the market's answer to the coins.
	public class PurchaseRewardsTests : ServerTest
	{
		[Fact]
		public void PurchaseIsUnpaidUntilTheMarketPaysThenVerifiedAndGrantedOnce()
		{
			GameManager gm = GameManager.Instance;
			Create<GoogleAnalyticsV3>();
			// No verification is sent while the loading screen is up.
			LoadingController.LoadingVisible = true;
			StoreInventory.Pending.Clear();
			PlayerPrefs.SetInt("curentLogic", (int)GameLogicEx.Logics.brainB);
			GameObject home = new GameObject("Home") { tag = "homeController" };
			home.AddComponent<HomeController>();
			long credits = gm.ActualCredits;
			ShopEvents.Instance.BuyItem("coins_pack_big");
			Host.Run(5);
			Assert.Equal(credits, (long)gm.ActualCredits);
			Assert.False(gm.gameLogic.PlayerIsPayer);
			Assert.Equal("", PlayerPrefs.GetString("prch"));
			Assert.False(StoreInventory.CompletePurchase("coins_pack_mega", "o0", "t0"));

			Assert.True(StoreInventory.CompletePurchase("coins_pack_big", "o1", "tok1"));
			Host.Run(5);
			Assert.Equal("tok1\ncoins_pack_big|coins|18000|$9.99|o1", PlayerPrefs.GetString("prch"));
			Assert.Equal(credits, (long)gm.ActualCredits);
			Assert.True(gm.gameLogic.PlayerIsPayer);
			Assert.Equal(GameLogicEx.Logics.brainB, gm.gameLogic.CurentLogic);
			// The market telling the same token again queues nothing more.
			ShopEvents.Instance.BuyItem("coins_pack_big");
			StoreInventory.CompletePurchase("coins_pack_big", "o1", "tok1");

			// The server grants it once to the home screen; the first verified purchase makes a payer's odds.
			LoadingController.LoadingVisible = false;
			RunUntilAnswered(() => PlayerPrefs.GetString("prch") == "");
			Assert.Equal(credits + 18000, (long)gm.ActualCredits);
			Assert.Equal(18000, (long)gm.CoinsPurchased);
			Assert.Contains(gm.gameLogic.CurentLogic, new[] { GameLogicEx.Logics.brainP, GameLogicEx.Logics.brainS });

			// A token the server has granted grants nothing again.
			ShopEvents.Instance.BuyItem("coins_pack_big");
			StoreInventory.CompletePurchase("coins_pack_big", "o2", "tok1");
			RunUntilAnswered(() => PlayerPrefs.GetString("prch") == "");
			Assert.Equal(credits + 18000, (long)gm.ActualCredits);

			// A grant that comes while neither the home screen nor a machine is up still reaches the player.
			UnityEngine.Object.Destroy(home);
			ShopEvents.Instance.BuyItem("coins_pack_small2");
			StoreInventory.CompletePurchase("coins_pack_small2", "o3", "tok2");
			RunUntilAnswered(() => PlayerPrefs.GetString("prch") == "");
			Assert.Equal(credits + 19500, (long)gm.ActualCredits);
		}
	}
}
