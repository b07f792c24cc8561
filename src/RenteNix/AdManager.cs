/*
 * Manages AdMob interstitials, a bottom smart banner and rewarded videos, and decides when each
 * may show from the player's level, payer status, a minimal interval between ads and persisted
 * counters. InitAdManager must run first: it subscribes the internal reward handlers, backdates
 * lastAdTime and requests the ads. Rewarded-video SDK callbacks mostly just set flags, and Update
 * turns them into analytics, public events and reloads on a later frame. Game code asks
 * IsAdAvailable which kind of ad to show, then calls ShowAd or ShowRewardedVideo. Purchases remove
 * the banner, and new levels or availability checks may build it again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;
using GoogleMobileAds.Api;

namespace RenteNix
{
	[CSingleton(true)]
	public class AdManager : CSingleton<AdManager>
	{
		#region enums
		// ad manager can support various ad networks
		// we are currently using Admob as main provider
		public enum ShowAdType
		{
			none = 0,
			interstitial = 1, // interstitial ad from cross-promo partner app
			specialOffer = 2, // special offer random inside game
			crossSellPromo = 3, // promo of cross-sell app from our engine, xml
		};

		// each source of videos must be listed here
		public enum RewardedVideoSource
		{
			none = 0,
			freeCoinsItem = 1, // video is shown from free coins item.
			freeCoinsButton = 2, // video is shown from free coins button.
			rateUs = 3, // video for rate us
	        videoRewardBooster = 4, // video for free booster
		};
		#endregion
		////////////////////////////////////////////////////////////////////////////////

		#region properties: ad state (from / to game)
		public float BannerSize { get; private set; }
		/// <summary>
		/// Recorded by ShowRewardedVideo and passed to both the success and the failure event, so a
		/// later callback reports the source of the most recent request.
		/// </summary>
		private RewardedVideoSource rewardedVideoSource = RewardedVideoSource.none;

		/// <summary>
		/// Persisted through Storage with a default of 180 seconds; in debug mode InitAdManager
		/// writes 20 here, and that value is stored too.
		/// </summary>
		public float MinimalSecondsBetweenAds 
		{ 
			get{ return Storage.GetFloat( "minimalSecondsBetweenAds", 180.0f ); }
			set{ Storage.SetFloat( "minimalSecondsBetweenAds", value ); }
		}
		/// <summary>
		/// Default level 8; below it HasLevelToAd is false and IsAdAvailable always answers none.
		/// </summary>
		public int AdsMinimalLevel
		{
			get { return Storage.GetInt("adsMinimalLevel", 8); }
			set{ Storage.SetInt( "adsMinimalLevel", value ); }
		}
		/// <summary>
		/// Default level 2; AdShowBottomBanner compares the current level with this.
		/// </summary>
		public int AdsBannerMinimalLevel
		{
			get { return Storage.GetInt("adsBannerMinimalLevel", 2); }
			set{ Storage.SetInt( "adsBannerMinimalLevel", value ); }
		}
		public bool AdsBannerOn
		{
			get { return Utils.GetBoolPref("adsBannerOn", true); }
			set{ Utils.SetBoolPref( "adsBannerOn", value ); }
		}
		/// <summary>
		/// False without a GameManager; otherwise the banner switch must be on and the level at
		/// least AdsBannerMinimalLevel, so with the defaults level 1 gives false and level 2 gives
		/// true.
		/// </summary>
		public bool AdShowBottomBanner
		{
			get
			{
				if(CSingleton<GameManager>.IsNull)
					return false;
				
				GameManager gameManager = GameManager.Instance;
				gameManager.InitGameManager();

				bool returnVal = AdsBannerOn && (int)gameManager.ActualLevel >= AdsBannerMinimalLevel;
				gameManager = null;

				return returnVal;
			}
		}
		/// <summary>
		/// Default 13; IsAdAvailable picks the cross-sell promo when LastInterstitialCounter is a
		/// multiple of it, and a value of 0 or less turns that branch off.
		/// </summary>
		public int CrossSellPromoN
		{
			get { return Storage.GetInt("crossSellPromoN", 13); }
			set{ Storage.SetInt( "crossSellPromoN", value ); }
		}
		public int UnityAdsN
		{
			get { return Storage.GetInt("unityAdsN", 4); }
			set{ Storage.SetInt( "unityAdsN", value ); }
		}
		// determines whether an Ad should be displayed
		private bool AdsWanted
		{
			// True only for non-payers; without a GameManager it is false, which also stops
			// interstitial and banner preparation.
			get 
			{
				if(CSingleton<GameManager>.IsNull)
					return false;

				GameManager gameManager = GameManager.Instance;
				gameManager.InitGameManager();

				bool returnVal = !gameManager.gameLogic.PlayerIsPayer;
				gameManager = null;

				return returnVal;
			}
		}
        /// <summary>
        /// Level gate for interstitial-type ads, false when no GameManager exists.
        /// </summary>
        private bool HasLevelToAd
        {
            get
            {
                if (CSingleton<GameManager>.IsNull)
                    return false;

                GameManager gameManager = GameManager.Instance;
                gameManager.InitGameManager();

                bool returnVal = (int)gameManager.ActualLevel >= AdsMinimalLevel;
                gameManager = null;

                return returnVal;
            }
        }

		/// <summary>
		/// Set by ShowAd when an interstitial is shown and cleared when it closes; while true
		/// IsAdAvailable returns none.
		/// </summary>
		public bool AdVisible
		{
			get;
			private set;
		}
		/// <summary>
		/// Set by ShowRewardedVideo and cleared on close, reward or failure.
		/// </summary>
		public bool RewardVideoVisible
		{
			get;
			private set;
		}
        #endregion

        #region events
        /// <summary>
        /// Raised from Update after the reward callback; InitAdManager attaches
        /// InternalOnVideoSuccess so the daily video count rises along with outside listeners.
        /// </summary>
        public event Action<AdProvider, RewardedVideoSource> OnRewardVideoSucces;
        /// <summary>
        /// Raised for load failures as well as for playback, since the failed-to-load callback sets
        /// the flag that triggers it.
        /// </summary>
        public event Action<AdProvider, RewardedVideoSource> OnRewardVideoFailed;
        #endregion
        ////////////////////////////////////////////////////////////////////////////////

        #region persistence

        public RewardedVideoConfig rewardedVideoConfig = new RewardedVideoConfig();

        /// <summary>
        /// Increased by ShowAd on every attempt that passes the time and offline checks, even when
        /// no interstitial is loaded.
        /// </summary>
        int LastAdCounter
        {
            get { return Storage.GetInt("lastAdCounter", 0); }
            set { Storage.SetInt("lastAdCounter", value); }
        }
        /// <summary>
        /// Drives the rotation in IsAdAvailable; increased after a shown interstitial and in every
        /// branch that returns a promo, special offer or the payer's none.
        /// </summary>
        int LastInterstitialCounter
        {
            get { return Storage.GetInt("lastInterstitialCounter", 0); }
            set { Storage.SetInt("lastInterstitialCounter", value); }
        }

        public int StartAppN
        {
            get { return Storage.GetInt("startAppN", 3); }
            set { Storage.SetInt("startAppN", value); }
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////
        
        #region helpers: ad providers suppored (enum AdProvider)
        public enum AdProvider
		{
			/// <summary>
			/// The names of these values reach analytics through ToString, so renaming one changes
			/// the reported labels.
			/// </summary>
			AdMob = 0,
			Chartboost,
			AdColony,
			UnityAds,
			StartApp,
			GoogleRewardedVideo,
			Banner
		}

		private enum UnityAdsVideo
		{
			video,
			rewardedVideo
		}

		/// <summary>
		/// Names also go to analytics through ToString; VideoUser additionally adds a suffix to the
		/// provider label.
		/// </summary>
		enum AdAction
		{
			Interstitial,
			Video,
			VideoUser,
			Banner
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////

		#region start

        private DateTime lastAdTime;

		/// <summary>
		/// Set by the rewarded-video callbacks and consumed by Update, which clears each flag
		/// before acting on it so every callback is handled once.
		/// </summary>
		private bool rewardedVideoStarted;
		private bool rewardedVideoFailed;
		private bool rewardedVideoClosed;
        private bool rewardedVideoSuccess;

		/// <summary>
		/// Guards InitAdManager against double subscription and double requests;
		/// IsRewardedVideoAvailable reports false until it is set.
		/// </summary>
		bool inited = false;
		public void InitAdManager()
		{
			if(inited)
				return;
			inited = true;


            AdVisible = false;
            RewardVideoVisible = false;

            this.OnRewardVideoSucces += InternalOnVideoSuccess;
            this.OnRewardVideoFailed += InternalOnVideoFailed;

			if(ConfigDebug.Instance.debugMode)
			{
				MinimalSecondsBetweenAds = 20;
			}
			// Backdating by the full interval makes IsTimeToShowAd true right after start, so the
			// first ad is not held back.
			lastAdTime = DateTime.Now.AddSeconds(-MinimalSecondsBetweenAds);

            //***********************************************************************************
			// init all providers
			PrepareAdMob();
			// Rewarded videos are requested for payers too; only interstitials and the banner
			// depend on AdsWanted.
			PrepareGoogleRewardedVideo();
			if(AdShowBottomBanner)
				PrepareBanner();
		}

		/// <summary>
		/// The flags are checked in the order started, failed, closed, success, so if close and
		/// reward land in the same frame the next video is requested before the success event
		/// fires.
		/// </summary>
		void Update()
		{
            //***********************************************************************************
            if (rewardedVideoStarted)
            {
                rewardedVideoStarted = false;
                AnalyticsEvent(AdProvider.GoogleRewardedVideo, AdAction.VideoUser);
            }

            //***********************************************************************************
            if (rewardedVideoFailed)
            {
                rewardedVideoFailed = false;

                if(OnRewardVideoFailed != null)
                    OnRewardVideoFailed(AdProvider.GoogleRewardedVideo, rewardedVideoSource);

				// A failed load is retried after 20 seconds through LeanTween instead of at once.
				LeanTween.delayedCall(20.0f, PrepareGoogleRewardedVideo);
			}

            //***********************************************************************************
            if (rewardedVideoClosed)
            {
                // Closing a video sets the closed flag, so the next video is requested after
                // every close.
                Debug.Log("#### RewardedVideoState.rewarded 1");
                rewardedVideoClosed = false;
                PrepareGoogleRewardedVideo();
                Debug.Log("#### RewardedVideoState.rewarded 2");
            }

			//***********************************************************************************
			if(rewardedVideoSuccess)
			{
                // Clearing the flag before raising the event means a throwing listener cannot make
                // the event repeat on the next frame.
                rewardedVideoSuccess = false;
				// success
				if(OnRewardVideoSucces != null)
					OnRewardVideoSucces(AdProvider.GoogleRewardedVideo, rewardedVideoSource);
			}
		}

		/// <summary>
		/// These subscriptions are undone in OnDisable, which only touches ShopEvents while its
		/// singleton still exists.
		/// </summary>
		void OnEnable()
		{
			ShopEvents.Instance.OnItemPurchasedEvent += OnItemPurchasedEvent;
			LeanTween.addListener(gameObject, (int)LeanTweenExtension.LeanEvents.NEW_LEVEL, OnNewLevelEvent);
		}
		void OnDisable()
		{
			if(!ShopEvents.IsNull)
				ShopEvents.Instance.OnItemPurchasedEvent -= OnItemPurchasedEvent;

			LeanTween.removeListener(gameObject, (int)LeanTweenExtension.LeanEvents.NEW_LEVEL, OnNewLevelEvent);
		}

		// new level achieved ...
		private void OnNewLevelEvent(LTEvent ev)
		{
			// Builds the banner once the player reaches the banner level and none exists yet.
			CheckBanner();
		}

		// user just bought item, maybe NOADS
		private void OnItemPurchasedEvent(string itemId, float price)
		{
			if(ConfigDebug.Instance.debugMode)
			{
				UnityEngine.Debug.Log("#### AdManager OnItemPurchasedEvent, itemId: " + itemId + ", price: " + price );
			}
			// Any purchase destroys the banner; CheckBanner can rebuild it later if AdsWanted and
			// AdShowBottomBanner still hold afterwards.
			HideBanner();
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////

        #region helper functions
        private void AnalyticsEvent(AdProvider provider, AdAction action, bool sendAdditionalInfo = true)
		{
			// Analytics
			// Number of ads shown, per ad network + per ad action + scene/level info
			string label = Utils.GoogleAnalyticsGetSceneLabel();

			// For example GoogleRewardedVideo with VideoUser is logged with the action
			// GoogleRewardedVideo_user.
			string actionString = provider.ToString();
			if(action == AdAction.VideoUser)
			{
				actionString += "_user";
			}

			GoogleAnalyticsV3.instance.LogEvent("adImpression", actionString, label, 1);

			// The extra Google Analytics hit and the Facebook event need a GameManager and
			// sendAdditionalInfo; banner impressions pass false and get only the first event.
			if(sendAdditionalInfo && !CSingleton<GameManager>.IsNull)
			{
				GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
				                                    .SetEventCategory("Category_" + provider.ToString())
				                                    .SetEventAction(action.ToString())
				                                    .SetEventLabel(GameManager.Instance.ActualLevel.ToString())
				                                    .SetCustomMetric(1, "1"));
				// Facebook
				var eventParams = new Dictionary<string,object>();
				eventParams["provider"] = provider.ToString();
				eventParams["action"] = action.ToString();
				Prime31.FacebookCombo.logEvent("adImpression", eventParams);
			}
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////

        #region banner
        private void PrepareBanner()
		{
			// has user the rights for banners
			if(!AdsWanted)
				return;

			// is banner on
			if(!AdShowBottomBanner)
				return;

			if(ConfigDebug.Instance.debugMode)
				UnityEngine.Debug.Log("##### PrepareBanner start");

			string adUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";


			// determine options for first banner
			// These ad units will display banner ads in 50 or 90 pixels
			// of height, respectively, centered at the bottom of screen. 
			BannerSize = -1.0f;

			// determine values for creating banner
			this.bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

			// The loaded handler measures and animates the banner in; the failure handler destroys
			// the view so CheckBanner can create a new one later.
			this.bannerView.OnAdLoaded += this.HandleBannerAdLoaded;
			this.bannerView.OnAdFailedToLoad += this.HandleBannerAdFailedToLoad;

			AdRequest request = new AdRequest.Builder().Build();

			this.bannerView.LoadAd(request);
			// The view stays hidden after the request and only appears when the ShowBanner tween
			// completes.
			this.bannerView.Hide();

			if(ConfigDebug.Instance.debugMode)
				UnityEngine.Debug.Log("##### PrepareBanner end, height: ");
		}

		/// <summary>
		/// Pixel height measured when the banner loads; ShowBanner does nothing while it is 0 or
		/// less.
		/// </summary>
		float computedBannerSize = 0;
		/// <summary>
		/// Keeps repeated load events from restarting the show tween; HideBanner resets it.
		/// </summary>
		bool bannerAnimated = false;

		/// <summary>
		/// Tweens BannerSize from 0 to the measured height over one second with ease-in-out, and
		/// shows the view only when the tween completes.
		/// </summary>
		private void ShowBanner()
		{
			// show the ad only if we know the size of the banner and show banner is not animated ...
			if(!bannerAnimated && computedBannerSize > 0)
			{
				bannerAnimated = true;
				LeanTween.value( gameObject, ( float x ) => { BannerSize = x; }, 
				                0 , computedBannerSize, 1.0f ).setEase(LeanTweenType.easeInOutQuad).
					setOnComplete( bannerView.Show );
			}
		}

		/// <summary>
		/// Destroys the view rather than just hiding it; a second call finds it null and returns,
		/// and BannerSize is tweened from its current value back to 0.
		/// </summary>
		public void HideBanner()
		{
			if(bannerView == null)
				return;

			bannerView.Hide();
			bannerView.Destroy();
			bannerView = null;

			bannerAnimated = false;

			// remove it back to 0
			LeanTween.value( gameObject, ( float x ) => { BannerSize = x; }, 
			                BannerSize , 0, 1.0f ).setEase(LeanTweenType.easeInOutQuad);
		}

		private void HandleBannerAdLoaded(object sender, EventArgs args)
		{
			// Measured with Utils.AndroidGetSizeInPixels for the smart banner size used in
			// PrepareBanner.
			computedBannerSize = Utils.AndroidGetSizeInPixels( AdSize.SmartBanner );
			if(ConfigDebug.Instance.debugMode)
			{
				UnityEngine.Debug.Log("##### HandleBannerAdLoaded pixels: " + computedBannerSize + ", args: " + (args is AdFailedToLoadEventArgs));
				if(args is AdFailedToLoadEventArgs)
					UnityEngine.Debug.Log("##### HandleBannerAdLoaded load failed: " + (args as AdFailedToLoadEventArgs).Message);
			}
			ShowBanner();
			AnalyticsEvent(AdProvider.Banner, AdAction.Banner, false);
		}

		private void HandleBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			Debug.Log("##### HandleBannerAdFailedToLoad: " + args.Message);
			HideBanner();
		}
        #endregion
        ////////////////////////////////////////////////////////////////////////////////

        #region interstitial
        private void CheckBanner()
		{
			// Builds a banner only when none exists, so repeated calls from IsAdAvailable and
			// level events never stack views.
			if(bannerView == null)
			{
				if(AdsWanted && AdShowBottomBanner)
				{
					PrepareBanner();
				}
			}
		}

        /// <summary>
        /// Payers get no interstitial; each call makes a fresh InterstitialAd whose handlers
        /// ClearAdInterstitial later removes.
        /// </summary>
        private void PrepareAdMob()
		{
			if(!AdsWanted)
				return;
            interstitial = new InterstitialAd("YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");

            Debug.Log("#### PrepareAdMob");

			// Create an empty ad request.
			AdRequest request = new AdRequest.Builder().Build();

            interstitial.OnAdOpening += OnAdInterstitialOpened;
            interstitial.OnAdClosed += OnAdInterstitialClosed;
            interstitial.OnAdLoaded += OnAdInterstitialLoaded;
            interstitial.OnAdFailedToLoad += OnAdIntertitialFailed;

			// Load the interstitial with the request.
			this.interstitial.LoadAd(request);
		}

		/// <summary>
		/// Uses the shared RewardBasedVideoAd instance; rewardBasedEventHandlersSet attaches the
		/// handlers once even though this runs again after every close and failure.
		/// </summary>
		void PrepareGoogleRewardedVideo()
		{
            if (this.rewardBasedVideo == null)
            {
                this.rewardBasedVideo = RewardBasedVideoAd.Instance;
            }

            if (!this.rewardBasedEventHandlersSet)
            {
                this.rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
                this.rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                this.rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
                this.rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
                rewardBasedEventHandlersSet = true;
            }

            Debug.Log("#### request rewarded video");
            string mainId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
            AdRequest request = new AdRequest.Builder().Build();
            rewardBasedVideo.LoadAd(request, mainId);
            Debug.Log("#### request rewarded video done");
		}

		/// <summary>
		/// The rewarded-video callbacks below only record flags (closing also clears
		/// RewardVideoVisible), and Update does the real work.
		/// </summary>
		void HandleRewardBasedVideoStarted(object sender, EventArgs e)
		{
			Debug.Log("#### HandleRewardBasedVideoStarted ");
            this.rewardedVideoStarted = true;
        }

		void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
		{
            Debug.Log("#### HandleRewardBasedVideoFailedToLoad " + e.Message);
			rewardedVideoFailed = true;
		}

		void HandleRewardBasedVideoRewarded(object sender, Reward e)
		{
			Debug.Log("#### HandleRewardBasedVideoRewarded " + e);
            rewardedVideoSuccess = true;
        }

		void HandleRewardBasedVideoClosed(object sender, EventArgs e)
		{
			Debug.Log("#### HandleRewardBasedVideoClosed " + e);

            // This flag only triggers loading the next video.
            rewardedVideoClosed = true;
			// really not sure about this ...
			RewardVideoVisible = false;
		}


		/// <summary>
		/// The interstitial impression is counted when the ad opens, not when ShowAd is called.
		/// </summary>
		private void OnAdInterstitialOpened(object sender, EventArgs args)
		{
			AnalyticsEvent(AdProvider.AdMob, AdAction.Interstitial);
		}

		/// <summary>
		/// The old ad is torn down and a new one requested at once, so a later IsAdAvailable can
		/// find a loaded interstitial.
		/// </summary>
		private void OnAdInterstitialClosed(object sender, EventArgs args)
		{
			AdVisible = false;
            ClearAdInterstitial();
			// prepare another for tomorrow ... :))
			PrepareAdMob();
		}

		/// <summary>
		/// Handlers are removed before Destroy so the dropped ad can no longer call into this
		/// object.
		/// </summary>
		private void ClearAdInterstitial()
		{
			if(interstitial == null)
				return;
			
			interstitial.OnAdOpening -= OnAdInterstitialOpened;
			interstitial.OnAdClosed -= OnAdInterstitialClosed;
			interstitial.OnAdLoaded -= OnAdInterstitialLoaded;
			interstitial.OnAdFailedToLoad -= OnAdIntertitialFailed;
			
			interstitial.Destroy();
			interstitial = null;
		}

		/// <summary>
		/// Readiness is polled with IsLoaded in IsAdAvailable and ShowAd instead.
		/// </summary>
		private void OnAdInterstitialLoaded(object sender, EventArgs e)
		{
		}
		private void OnAdIntertitialFailed(object sender, AdFailedToLoadEventArgs e)
		{
            ClearAdInterstitial();
			// Like rewarded videos, a failed interstitial is requested again after 20 seconds.
			LeanTween.delayedCall(20.0f, PrepareAdMob);
		}
        #endregion
        ////////////////////////////////////////////////////////////////////////////////

        #region try show ads
        private InterstitialAd interstitial;
        private BannerView bannerView;
        private RewardBasedVideoAd rewardBasedVideo;
        private bool rewardBasedEventHandlersSet;

		/// <summary>
		/// Returns -1 to turn special offers off (no GameManager or tournament mode), 3 for players
		/// with small credit, else 6 below level 25, 11 below 50 and 21 from 50 on; at level 30 an
		/// offer comes whenever LastInterstitialCounter is a multiple of 11.
		/// </summary>
		private int GetSpecialOfferFrequency()
		{
			if(CSingleton<GameManager>.IsNull)
				return -1;

			GameManager gameManager = GameManager.Instance;
			int n = 1;
			if(gameManager.TournamentMode)
				return -1;
			if(gameManager.gameLogic.PlayerHasSmallCredit)
			{
				return 3;
			}
            else if ((int)gameManager.ActualLevel < 25)
			{
				n = 6;
			}
			else if ((int)gameManager.ActualLevel < 50)
			{
				n = 11;
			}
			else
			{
				n = 21;
			}
			gameManager = null;
			return n;
		}

		#region is ad available and ShowAd is here

		// show types ad (used for check and select it)
		public ShowAdType IsAdAvailable()
		{
            // Checks run from cheapest gate to rotation; for a non-payer at level 30 a counter of
            // 143 is a multiple of both 11 and 13, and the special offer wins because it is tested
            // first.
            if(!HasLevelToAd)
                return ShowAdType.none;

            // time between ads is prerequisity
            if (!IsTimeToShowAd())
				return ShowAdType.none;

			if(LoadingController.LoadingVisible)
				return ShowAdType.none;

			// is banner visible ? try show it ...
			CheckBanner();

			// it is already shown
			if(AdVisible)
				return ShowAdType.none;

			// The rotation starts only once the counter is above 0; at 0 a non-payer goes straight
			// to the interstitial check.
			if(LastInterstitialCounter > 0)
			{
				// if player paid - a lot of nag proof (for features, promo ...)
				if(!CSingleton<GameManager>.IsNull && GameManager.Instance.gameLogic.PlayerIsPayer)
				{
					// Payers rotate between promo and offer: counter 6 gives the cross-sell promo,
					// 7 gives the special offer, and without promo app info the offer is used.
					ShowAdType showAd = (LastInterstitialCounter % 3 == 0) 
						? ShowAdType.crossSellPromo 
						: ShowAdType.specialOffer;

					if( showAd == ShowAdType.crossSellPromo && CPromoManager.Instance.PromoAppInfo == null )
						showAd = ShowAdType.specialOffer;

					// These branches advance the counter, so IsAdAvailable changes state and
					// consecutive calls move through the rotation.
					LastInterstitialCounter++;
                    return showAd;
				}

				int specialOfferFrequency = GetSpecialOfferFrequency();
				if(specialOfferFrequency > 0 && LastInterstitialCounter % specialOfferFrequency == 0)
				{
					LastInterstitialCounter++;
					return ShowAdType.specialOffer;
				}

				if(CrossSellPromoN > 0 && LastInterstitialCounter % CrossSellPromoN == 0)
				{
					LastInterstitialCounter++;
					return CPromoManager.Instance.PromoAppInfo != null ? ShowAdType.crossSellPromo : ShowAdType.interstitial; 
				}
			}


			// For a payer at counter 0 this advances the counter so the next call enters the payer
			// rotation.
			if(!AdsWanted)
			{
				LastInterstitialCounter++;
				return ShowAdType.none;
			}


			// The counter is not advanced here; ShowAd does that once the interstitial is actually
			// shown.
			if( interstitial != null && interstitial.IsLoaded() )
			{
				return ShowAdType.interstitial;
			}

		
			return ShowAdType.none;
		}
        /// <summary>
        /// With the default 180 seconds, an ad shown 100 seconds ago gives false; only ShowAd moves
        /// lastAdTime, so offers and promos do not restart the interval.
        /// </summary>
        private bool IsTimeToShowAd()
		{
            TimeSpan timeSinceLastAd = DateTime.Now.Subtract(lastAdTime);
			return timeSinceLastAd.TotalSeconds >= MinimalSecondsBetweenAds;
        }

		// show ad
		public bool ShowAd()
		{
			// Returns true only when a loaded interstitial was shown; LastAdCounter has already
			// risen by the time an unloaded interstitial makes it return false.
			if(!IsTimeToShowAd())
				return false;

            if (Utils.IsOffline())
            {
                return false;
            }

			LastAdCounter++;
			if(ConfigDebug.Instance.debugMode)
			{
				Debug.Log("#### intersitial: " + interstitial);
				Debug.Log("#### intersitial loaded: " + (interstitial != null && interstitial.IsLoaded()));
			}
			if(interstitial != null && interstitial.IsLoaded())
			{
                //interstitial here ...
                AdVisible = true;
                lastAdTime = DateTime.Now;

                LastInterstitialCounter++;
                // Counters are saved before Show so they persist while the ad is on screen.
                Storage.Save();
				interstitial.Show();
			}
            else
            {
                return false;
            }
			return true;
        }
        #endregion
        #endregion
        ////////////////////////////////////////////////////////////////////////////////

        #region try show REWARDED VIDEO
        public bool IsRewardedVideoAvailable()
		{
            // Needs InitAdManager, the shared video instance, a daily allowance from
            // rewardedVideoConfig and a loaded video.
            if (!inited)
                return false;

            if (rewardBasedVideo == null)
                return false;

            return rewardedVideoConfig.CanShowVideo && rewardBasedVideo.IsLoaded(); 
		}

		/// <summary>
		/// Shows the google rewarded video ad if it is available
		/// </summary>
		/// <returns><c>true</c> if this instance show google rewarded video; otherwise, <c>false</c>.</returns>
		public bool ShowRewardedVideo(RewardedVideoSource source)
		{
			// The source is stored even when no video is shown, and the daily allowance is not
			// checked here, only in IsRewardedVideoAvailable.
			bool videoShown = false;
			rewardedVideoSource = source;

			if(ConfigDebug.Instance.debugMode)
			{
				Debug.Log("#### ShowRewardedVideo: rewardBasedVideo.IsLoaded = " + rewardBasedVideo.IsLoaded());
			}
            if(rewardBasedVideo.IsLoaded())
			{
                if (ConfigDebug.Instance.debugMode)
				{
					Debug.Log("#### ShowRewardedVideo: about to show video");
				}
				rewardBasedVideo.Show();
				RewardVideoVisible = true;
				videoShown = true;
			}
			return videoShown;
		}

		/// <summary>
		/// Counts the rewarded view in rewardedVideoConfig and clears the visibility flag.
		/// </summary>
		void InternalOnVideoSuccess(AdProvider provider, RewardedVideoSource source)
		{
			RewardVideoVisible = false;

			rewardedVideoConfig.IncDailyCounter();
		}
		void InternalOnVideoFailed(AdProvider provider, RewardedVideoSource source)
		{
			RewardVideoVisible = false;
		}

        #endregion
        ////////////////////////////////////////////////////////////////////////////////

        #region unity callbacks
        protected override void OnDestroy()
		{
			// Releases the interstitial and banner and clears both events, which drops every
			// outside subscriber too.
			if(interstitial != null)
			{
				interstitial.Destroy();
				interstitial = null;
			}

            this.OnRewardVideoSucces -= InternalOnVideoSuccess;
            this.OnRewardVideoFailed -= InternalOnVideoFailed;

            OnRewardVideoSucces = null;
			OnRewardVideoFailed = null;

			rewardBasedVideo = null;

			if(bannerView != null)
			{
				bannerView.Destroy();
				bannerView = null;
			}
			base.OnDestroy();
        }

        #endregion
        ////////////////////////////////////////////////////////////////////////////////
    }
    ////////////////////////////////////////////////////////////////////////////////
}
