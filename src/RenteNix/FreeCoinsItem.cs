/*
 * One free-coin offer row, covering a Facebook share, a Facebook like, a rewarded video or a
 * more-games link. Each row computes its coin value, pays it, and records the claim. Timed offers,
 * where SecondsToNext is greater than zero, store the claim time under "freeCoins_t_" plus the
 * item name and count down to the next claim. When the countdown ends, the row confirms the
 * elapsed time against server time before re-enabling the button. One-shot offers store a bool
 * under "freeCoins_" plus the item name and then show as done. Event subscriptions are added in
 * OnEnable and removed in OnDisable, and only for the offer types that use them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31;
using SolvoTix;

namespace RenteNix {
	public class FreeCoinsItem : MonoBehaviourGM {
		public Windows windows;
		public Window freeCoinsMenu;

		[Space(10)]
		public FreeCoins.FreeCoinsEnum type;
		public bool isBuyMenu = false;

		[Space(10)]
		public CoinStore coinStore;	//if in buy menu

		[Space(10)]
		public GameObject CFX_EffectPrefab;	//win effect

		[Space(10)]
		public tk2dTextMesh coinsText;
		public GameObject done;
		[Space(10)]
		public tk2dUIItem getButton;
		public tk2dTextMesh timeText;

		[Space(10)]
		public FCB fcb;

		/// <summary>
		/// The payout, recomputed by Refresh and paid by AddCoins.
		/// </summary>
		public ObscuredLong CoinsValue { get; private set; }

		/// <summary>
		/// Video offers take their cooldown from the free-coins config; every other type uses its
		/// own info record.
		/// </summary>
		private float SecondsToNext { get {
				if (type == FreeCoins.FreeCoinsEnum.video)
					return gm.freeCoins.RewardVideoSeconds;

				return fci.secondsToNext;
			} }

		private string itemName;
		private FreeCoins.FreeCoinsInfo fci;
		/// <summary>
		/// Fixed once in Awake. When true the offer is cooldown-based, and when false it is a
		/// one-shot offer.
		/// </summary>
		private bool isTime = false;

		/// <summary>
		/// Set only while a server time request made by RefreshTime is pending, so OnGetServerTime
		/// ignores replies that other callers requested.
		/// </summary>
		private bool waitingForServerTime = false;

		private void Awake() {
			Assert.IsAssigned(CFX_EffectPrefab);
			Assert.IsAssigned(coinsText);
			Assert.IsAssigned(done);
			Assert.IsAssigned(getButton);
			Assert.IsAssigned(timeText);

			itemName = gm.freeCoins.GetName(type);
			fci = gm.freeCoins.GetInfo(type);
			// A cooldown-based row starts on the countdown view, with the button hidden until the
			// server time check passes.
			isTime = SecondsToNext > 0;

			if (isTime) {
				done.Deactivate();
				getButton.gameObject.SetActive(false);
				timeText.Activate();
			}
				
			// In the buy menu, a video row hides itself when no rewarded video is available.
			if (type == FreeCoins.FreeCoinsEnum.video && isBuyMenu)
				if (!CheckShow()) gameObject.Deactivate();

			Refresh();
		}

		/// <summary>
		/// Returns whether the row should be visible and sets its active state to match. A video
		/// row depends on ad availability; every other row is always shown, switching to its
		/// offline state when IsOffline is true for the object's name.
		/// </summary>
		public bool CheckShow() {
			if (type == FreeCoins.FreeCoinsEnum.video) {
				var show = CSingleton<AdManager>.Instance.IsRewardedVideoAvailable();
				gameObject.SetActive(show);
				return show;
			}
				
			if (gameObject.name.IsOffline()) {
				SetToOffline();
			}

			gameObject.SetActive(true);
			return true;
		}

		void OnEnable() {
			gm.FontObserver.RegisterText(timeText);

			getButton.OnClick += GetReward;
			if (type == FreeCoins.FreeCoinsEnum.fcbShare) {
				FacebookManager.shareDialogSucceededEvent += DialogCompletedWithUrlEvent;
			}

			if (type == FreeCoins.FreeCoinsEnum.video) {
				CSingleton<AdManager>.Instance.OnRewardVideoSucces += OnRewardVideoSuccess;
				CSingleton<AdManager>.Instance.OnRewardVideoFailed += OnRewardVideoFailed;
			}

			// Clears any server time request still pending from an earlier activation before a new
			// countdown may start.
			waitingForServerTime = false;
			if (isTime) {
				CSingleton<ServerTimeInfo>.Instance.OnGetServerTime += OnGetServerTime;
				StartCoroutine(RefreshTime());
			}

			// Falls back to the object tagged "windows" when no Windows reference was assigned.
			if (!windows)
				windows = GameObject.FindWithTag("windows").GetComponent<Windows>();
			
			Refresh();
		}

		void OnDisable() {
			// The GameManager and AdManager singletons may already be gone during teardown, so
			// their unsubscribes are guarded.
			if (!CSingleton<GameManager>.IsNull)
				gm.FontObserver.UnregisterText(timeText);
			
			getButton.OnClick -= GetReward;
			if (type == FreeCoins.FreeCoinsEnum.fcbShare) {
				FacebookManager.shareDialogSucceededEvent -= DialogCompletedWithUrlEvent;
			}

			if (type == FreeCoins.FreeCoinsEnum.video && !CSingleton<AdManager>.IsNull) {
				CSingleton<AdManager>.Instance.OnRewardVideoSucces -= OnRewardVideoSuccess;
				CSingleton<AdManager>.Instance.OnRewardVideoFailed -= OnRewardVideoFailed;
			}

			if (isTime) {
				StopAllCoroutines();
				
				if (!CSingleton<ServerTimeInfo>.IsNull)
					CSingleton<ServerTimeInfo>.Instance.OnGetServerTime -= OnGetServerTime;
			}
			waitingForServerTime = false;

			StopAllCoroutines();
		}

		/// <summary>
		/// Pays out and logs the share bonus only when the share dialog returns a post id.
		/// </summary>
		void DialogCompletedWithUrlEvent(string postId) {
			// this does not mean the post was actually made, just that the dialog was shown
			if (string.IsNullOrEmpty(postId))
				return;

			AddCoins();
			long val = CoinsValue;
			Utils.GoogleAnalyticsFCBShareHit();
			UserActions.Instance.LogAction(UserActions.UserAction.BONUS_GET, 3, val);
		}

		void SetToOnline() {
			getButton.gameObject.SetActive(true);
			timeText.Deactivate();
		}

		void SetToOffline() {
			getButton.gameObject.SetActive(false);
			timeText.text = "" + CTranslation.Instance.GetText("Base.OfflineLater");
			timeText.Activate();
		}
		 
		/// <summary>
		/// Uses server time rather than the device clock to decide whether the cooldown has really
		/// passed. An invalid or too-early server time keeps the button hidden and shows the "try
		/// later" text.
		/// </summary>
		void OnGetServerTime(DateTime dt, bool isValid) {
			if (!waitingForServerTime)
				return;
			waitingForServerTime = false;

			if (isValid) {
				DateTime lastTime = Utils.GetDateTimePref("freeCoins_t_" + itemName);

				// For example, with a 3600-second cooldown and 3597 seconds elapsed on the server,
				// 3597 + 4 ≥ 3600, so the button is enabled.
				if (dt.Subtract(lastTime).TotalSeconds + 4 >= SecondsToNext) {	//4 seconds - prepovazujem, ze server time je riadne zasynchronizovany, v principe zoberieme v uvahu max. 4 sekundy chyby, ktora by mohla vzniknut v Update() loope
					getButton.gameObject.SetActive(true);
					timeText.Deactivate();
				} else {
					timeText.text = "" + CTranslation.Instance.GetText("Base.ErrorLater");
					getButton.gameObject.SetActive(false);
				}
			} else {
				timeText.text = "" + CTranslation.Instance.GetText("Base.ErrorLater");
				getButton.gameObject.SetActive(false);
			}				
		}

		/// <summary>
		/// Counts down to the last claim time plus SecondsToNext, using the device clock and
		/// updating every half second.
		/// </summary>
		IEnumerator RefreshTime() {
			DateTime lastTime = Utils.GetDateTimePref("freeCoins_t_" + itemName);
			DateTime endTime = lastTime.AddSeconds(SecondsToNext);

			 // The loop ends when the row or its time text is deactivated; OnEnable restarts it
			 // for timed rows.
			 while (true == gameObject.activeSelf && true == timeText.gameObject.activeSelf) {
				TimeSpan diff = endTime.Subtract(DateTime.Now);

				if (diff.TotalSeconds <= 0) {
					// Reaching zero sends only one server time request and ends the coroutine;
					// OnGetServerTime decides what to show next.
					if (false == waitingForServerTime) {
						waitingForServerTime = true;
						timeText.text = "" + CTranslation.Instance.GetText("Base.Loading");
						CSingleton<ServerTimeInfo>.Instance.GetTimeFromServer();
					}

					break;
				}

				// Shows the remaining TimeSpan's Hours, Minutes and Seconds as two-digit fields,
				// for example "01:05:09".
				timeText.text = string.Format("{0,2:00}:{1,2:00}:{2,2:00}", diff.Hours, diff.Minutes, diff.Seconds);

				yield return new WaitForSeconds(0.5f);
			}
		}
			
		/// <summary>
		/// Recomputes CoinsValue and, for one-shot rows only, switches between the done view and
		/// the button.
		/// </summary>
		public void Refresh() {			
			if (type == FreeCoins.FreeCoinsEnum.video) {
				CoinsValue = gm.freeCoins.RewardVideoCoins;

				// The stored counter selects the multiplier from ConfigGame.rewardVideoCoefs, and
				// the result is rounded to a whole coin.
				var vrCounter = Storage.GetInt("videoRewardChestShowNumber", 0);
				var coef = ConfigGame.rewardVideoCoefs[vrCounter];
				CoinsValue = Mathf.RoundToInt(CoinsValue * coef);

			} else {
				// For example, a level coefficient of 1.5 and a reward of 100 give 150 coins,
				// truncated to a long.
				var lc = gm.store.GetLevelCoefficient(gm.ActualLevel);
				CoinsValue = (long)(lc * fci.reward);
			}

			// When maxReward is positive, this caps the value at maxReward; a value already below
			// the cap is unchanged.
			if (fci.maxReward > 0)
				CoinsValue = (long)Mathf.Clamp(CoinsValue, CoinsValue, fci.maxReward);

			coinsText.text = Utils.GetNumber(CoinsValue, 9);

			if (!isTime) {
				var isDone = IsDone();
				done.SetActive(isDone);
				getButton.gameObject.SetActive(!isDone);
				timeText.gameObject.SetActive(isDone);
			}
		}

		/// <summary>
		/// Records the claim. A timed row saves the current time and restarts the countdown, while
		/// a one-shot row saves a flag that IsDone reads.
		/// </summary>
		void SetDone() {
			if (isTime) {
				Utils.SetDateTimePref("freeCoins_t_" + itemName, DateTime.Now);

				if (type == FreeCoins.FreeCoinsEnum.video)
					LeanTween.dispatchEvent((int)Events.ON_REWARD_VIDEO_DONE);

				timeText.Activate();
				getButton.gameObject.Deactivate();
				StartCoroutine(RefreshTime());
			} else {
				Storage.SetBool("freeCoins_" + itemName, true);
			}
		}

		/// <summary>
		/// Always false for timed rows, which are never marked done and only wait out their
		/// cooldown.
		/// </summary>
		public bool IsDone() {
			var done = false;
			if (!isTime) {
				done = Storage.GetBool("freeCoins_" + itemName, false);
			}

			return done;
		}

		void AddCoins() {
				// Offsets the effect's depth by -0.02 in the buy menu and by -2 elsewhere.
				ShowWinEffect(done.transform.position, isBuyMenu ? -0.02f : -2);

				// Inside the buy menu the coins go through the CoinStore, and elsewhere straight
				// to the GameManager's credits.
				if (coinStore != null) {
					coinStore.AddCredits(CoinsValue);
				} else {
					gm.IncActualCredits(CoinsValue);
				}

				SetDone();

				Refresh();
		}

		/// <summary>
		/// Share and video rewards are paid later by their completion events. Like and more-games
		/// rewards are paid right here.
		/// </summary>
		void GetReward() {
			switch (type) {
				case FreeCoins.FreeCoinsEnum.fcbShare:
					fcb.Share();
					break;
				case FreeCoins.FreeCoinsEnum.fcbLike:
					fcb.Like();

					// In debug mode, a like opens Facebook but pays nothing.
					if (!ConfigDebug.Instance.debugMode) {
						AddCoins();
						long val = CoinsValue;
						UserActions.Instance.LogAction(UserActions.UserAction.BONUS_GET, 4, val);
					}
					break;
				case FreeCoins.FreeCoinsEnum.video:
					CSingleton<AdManager>.Instance.ShowRewardedVideo(AdManager.RewardedVideoSource.freeCoinsItem);
					break;
				case FreeCoins.FreeCoinsEnum.moreGames:
					// Pays before leaving the app, preferring the promo manager's URL and falling
					// back to the "more_games" URL.
					AddCoins();

					// go to new app store
					var s = CSingleton<SolvoTix.CPromoManager>.Instance.MoreGamesAppInfo;
					if (!string.IsNullOrEmpty(s))
						Application.OpenURL(s);
                    else  // go to old app store
						gm.urls.OpenUrl("more_games");

					long val1 = CoinsValue;
					UserActions.Instance.LogAction(UserActions.UserAction.BONUS_GET, 5, val1);
					freeCoinsMenu.HideWindow();
					break;
			}
		}

		/// <summary>
		/// The AdManager raises this for every rewarded video, so videos started from other sources
		/// are ignored.
		/// </summary>
		void OnRewardVideoSuccess(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {
			if (source != AdManager.RewardedVideoSource.freeCoinsItem)
				return;

			AddCoins();
			freeCoinsMenu.HideWindow();

			// Opens the booster window afterwards when the rewarded video config asks for it.
			if (CSingleton<AdManager>.Instance.rewardedVideoConfig.BoosterWanted)
				windows.ShowWindow(WindowType.videoRewardBooster);

			if (ConfigDebug.Instance.debugMode)
				UnityEngine.Debug.Log("#### FreeCoinsItem OnVideoSuccess: " + provider);

			UserActions.Instance.LogAction(UserActions.UserAction.BONUS_GET, 6, CoinsValue);
			// Re-checks availability so the row hides when no further video is ready.
			CheckShow();
		}

		void OnRewardVideoFailed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {
			if (source != AdManager.RewardedVideoSource.freeCoinsItem)
				return;

			UnityEngine.Debug.Log("#### FreeCoinsItem OnRewardVideoFailed: " + provider);
			CheckShow();
		}

		/// <summary>
		/// The effect is parented to this row and turned 180° about Y.
		/// </summary>
		void ShowWinEffect(Vector3 pos, float zDiff = -2.0f) {
			GameObject CFX_Effect = Instantiate(CFX_EffectPrefab);

			CFX_Effect.transform.parent = gameObject.transform;
			CFX_Effect.transform.rotation = Quaternion.identity;
			CFX_Effect.transform.Rotate(0, 180, 0);

			// Only z is shifted, so the effect stays over the target's screen position.
			pos.z = pos.z + zDiff;
			CFX_Effect.transform.position = pos;

			CFX_Effect = null;
		}

		public override void OnDestroy() {
			base.OnDestroy();

			fcb = null;
		}
	}
}
