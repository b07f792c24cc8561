/*
 * A login prompt that offers Facebook sign-in (through the base Window's FCB methods) and Google
 * Play Games sign-in, and pays a one-time coin reward when either succeeds. OnShowWindowStart
 * picks the description text from WinType, parks the queen, bubble and close button at their start
 * positions, disables the buttons and works out the reward. A successful login credits the coins
 * through HomeController, plays a particle effect, and closes the window once the particles'
 * lifetime has passed. When the window hides, it reports the last login outcome to analytics and
 * refreshes the home screen's player info.
 */
using System;
using UnityEngine;
using Prime31;
using CodeStage.AntiCheat.ObscuredTypes;
using SolvoTix;
using Libs;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;

namespace RenteNix {
	public class EnterNameWindow : Window {
		public enum WindowType {question, tournament}
		private enum AnalyticsAction {Closed, Facebook, Facebook_Failed, Google, Google_Failed}
		/// <summary>
		/// Must be set before the window is shown: OnShowWindowStart reads it to choose between the
		/// optional-login and required-login descriptions.
		/// </summary>
		public WindowType WinType { get; set; }

		[Space(10)]
		public HomeController hc;
		[Space(10)]
		public GameObject queen;
		public GameObject bubble;	//jumping black bubble at window
		public tk2dUIItem closeButton;

		[Space(10)]
		public GameObject CFX_EffectPrefab; //win effect

		[Space(10)]
		public tk2dUIItem googleButton;
		public GameObject orText;

		[Space(10)]
		public tk2dTextMesh coinsText;
		public tk2dTextMesh descriptionText;
		public tk2dTextMesh infoText;

		/// <summary>
		/// Starts as Closed, the enum's first value, and stays that way unless a login attempt
		/// overwrites it. OnStartWindowHide reports whichever outcome was recorded last.
		/// </summary>
		private AnalyticsAction analyticsAction;
		private float animationTime = 0.6f;
		private string playerName;

		/// <summary>
		/// Local coordinates for the animated parts; OnShowWindowStart places the queen at
		/// queenDown, the bubble at bubbleRight and the close button at closeUp.
		/// </summary>
		private float queenDown = -500;
		private float queenNormal = -53;
		private float bubbleDown = -800;
		private float bubbleRight = 1555;
		private float bubbleNormal = 145;
		private float closeUp = 420;
		private float closeNormal = 350;
		/// <summary>
		/// Only a placeholder, since OnShowWindowStart recomputes it every time the window opens.
		/// </summary>
		private int loginCoins = 200;
		/// <summary>
		/// Once set, further successful logins on this instance award nothing, and nothing in this
		/// class clears it.
		/// </summary>
		private bool coinsAdded = false;
    	/// <summary>
    	/// Stays true from the Authenticate call until its callback runs, so a second tap cannot
    	/// start an overlapping sign-in.
    	/// </summary>
    	private bool mAuthenticating = false;

		public bool Authenticating { get { return mAuthenticating; } }
		public bool Authenticated { get { return Social.Active.localUser.authenticated; } }

		public override void Awake() {
			base.Awake();

			Assert.IsAssigned(hc);
			Assert.IsAssigned(queen);
			Assert.IsAssigned(bubble);
			Assert.IsAssigned(closeButton);
			Assert.IsAssigned(CFX_EffectPrefab);
			Assert.IsAssigned(orText);
			Assert.IsAssigned(googleButton);
			Assert.IsAssigned(coinsText);
			Assert.IsAssigned(descriptionText);
			Assert.IsAssigned(infoText);

			// The status line stays hidden until a login attempt shows "loading" or "login
			// failed".
			infoText.Deactivate();
		}

		void Start() {
			// Makes Play Games the active Social platform, which the Social.localUser calls and
			// the PlayGamesPlatform and PlayGamesUserProfile casts below rely on.
			PlayGamesPlatform.Activate();

			if (ConfigDebug.Instance.debugMode)
				PlayGamesPlatform.DebugLogEnabled = true;
		}

		public override void OnEnable() {
			base.OnEnable();

			gm.FontObserver.RegisterText(infoText);
			gm.FontObserver.RegisterText(descriptionText);
			gm.FontObserver.RegisterText(coinsText);

			googleButton.OnClick += GoogleLogin;
			closeButton.OnClick += WannaHideWindow;
		}

		public override void OnDisable() {
			// The GameManager singleton may already be destroyed when this runs during teardown,
			// so unregistering is skipped in that case.
			if (!CSingleton<GameManager>.IsNull) {
				gm.FontObserver.UnregisterText(infoText);
				gm.FontObserver.UnregisterText(descriptionText);
				gm.FontObserver.UnregisterText(coinsText);
			}

			base.OnDisable();

			googleButton.OnClick -= GoogleLogin;
			closeButton.OnClick -= WannaHideWindow;
		}

		/// <summary>
		/// Shows the loading text before the base class starts the Facebook login; the
		/// session-opened or login-failed override later replaces it.
		/// </summary>
		public override void FCBLogin() {
			infoText.text = "" + CTranslation.Instance.GetText("Base.Loading");
			infoText.Activate();
			base.FCBLogin();
		}
		/// <summary>
		/// Facebook success goes through the same AddCredits path as Google, so the coinsAdded
		/// guard covers both.
		/// </summary>
		public override void FCBOnSessionOpenedEvent() {
			analyticsAction = AnalyticsAction.Facebook;

			AddCredits();
			infoText.Deactivate();
		}
		public override void FCBOnLoginFailedEvent(P31Error error) {
			base.FCBOnLoginFailedEvent(error);
			analyticsAction = AnalyticsAction.Facebook_Failed;

			infoText.text = "login failed";
			infoText.Activate();
		}

		/// <summary>
		/// Disables the Google button for the duration of the attempt; only the failure branch
		/// turns it back on.
		/// </summary>
		void GoogleLogin() {
			googleButton.enabled = false;
			infoText.text = "" + CTranslation.Instance.GetText("Base.Loading");
			infoText.Activate();
            Debug.Log("#### GoogleLogin() Authenticated:  " + Authenticated + ", mAuthenticating: " + mAuthenticating);
            // Returns early when a user is already signed in or a request is still pending, so
            // Authenticate is never called twice.
            if (Authenticated || mAuthenticating) {
                Debug.LogWarning("#### Ignoring repeated call to Authenticate(). localUser:  name: " + Social.Active.localUser.userName + ", id: " + Social.Active.localUser.id);
                return;
            }

            mAuthenticating = true;
            // The callback clears mAuthenticating first, so it is reset whether the sign-in
            // succeeds or fails.
            Social.localUser.Authenticate((bool success) => {
                mAuthenticating = false;
                if (success) {
                    Debug.Log("#### Login successful, localUser: ! " + Social.Active.localUser.userName + ", id: " + Social.Active.localUser.id);
                    gm.PlayerName = Social.Active.localUser.userName;
                    // Stores the player id as "g_" followed by the Play Games user id.
                    gm.FcbId = "g_" + Social.Active.localUser.id;
                    gm.PlayerIsGuest = false;
                    Storage.Save();
                    
					analyticsAction = AnalyticsAction.Google;

					AddCredits();
					infoText.Deactivate();
 
                    // The avatar URL is stored, with a second save, only when Play Games returns a
                    // non-empty one.
                    if (!string.IsNullOrEmpty(((PlayGamesUserProfile)Social.localUser).AvatarURL)) {
						gm.AvatarURL = ((PlayGamesUserProfile)Social.localUser).AvatarURL;
						Storage.Save();
                    }
              	} else {
                    googleButton.enabled = true;

					Debug.LogWarning("### Failed to sign in with Google Play Games.");

					analyticsAction = AnalyticsAction.Google_Failed;

					infoText.text = "login failed";
					infoText.Activate();
              	}
            });
		}

		/// <summary>
		/// Only signs out when a user is authenticated and no sign-in is pending.
		/// </summary>
		public void SignOut() {
			Debug.Log("#### SignOut() Authenticated:  " + Authenticated + ", mAuthenticating: " + mAuthenticating);
            if (!Authenticated || mAuthenticating) {
                Debug.LogWarning("#### user is not authenticated!");
                return;
            }
			((PlayGamesPlatform)Social.Active).SignOut();
		}

		/// <summary>
		/// Credits loginCoins at most once per window instance, then uses the effect's end callback
		/// to close the window.
		/// </summary>
		void AddCredits() {
			if (coinsAdded)
				return;

			coinsAdded = true;

			hc.AddCredits(loginCoins, false, true);

			ShowWinEffect(coinsText.transform.position, WannaHideWindow);
		}

		void EnableButtons(bool en) {
			fcbLoginButton.enabled = en;
			googleButton.enabled = en;
			closeButton.enabled = en;
		}

        public override void OnShowWindowStart() {
            base.OnShowWindowStart();

		// Any other WinType value leaves the description text unchanged.
		switch (WinType) {
		case WindowType.question: 
			descriptionText.text = CTranslation.Instance.GetText("EnterNameWindow.YouCanLog");
			break;
		case WindowType.tournament:
			descriptionText.text = CTranslation.Instance.GetText("EnterNameWindow.YouNeedLog");
			break;
		}

			EnableButtons(false);

			queen.SetLocalPositionY(queenDown);
			bubble.SetLocalPositionX(bubbleRight);
			closeButton.gameObject.SetLocalPositionY(closeUp);


			closeButton.gameObject.Deactivate();

			// Both factors are truncated to int before multiplying; for example, a loginReward of
			// 200 and a multiplier of 2.7 give 200 × 2 = 400 coins.
			float multip = gm.GetOldMaxBetForLevel();
			loginCoins = (int)ConfigGame.loginReward * (int)multip;

			coinsText.text = CTranslation.Instance.GetText("EnterNameWindow.Coins", Utils.GetNumber(loginCoins, 9));
		}

		private void EnableAll() {
			EnableButtons(true);
		}

		public override void OnStartWindowHide() {
			base.OnStartWindowHide();

			// Analytics
      		EventHitBuilder builder = new EventHitBuilder().SetEventCategory("Login").SetEventAction(analyticsAction.ToString()).SetEventLabel(gm.ActualLevel.ToString());
   			// Sends an event in category "Login" whose action is analyticsAction and whose label
   			// is the current level.
   			GoogleAnalyticsV3.instance.LogEvent(builder);

			EnableButtons(false);

			// Refreshes the home screen so it shows the new player name and credits after a login.
			hc.SetPlayerInfo();
			hc.CheckHit(false);
		}

		void DoHideWindow() {
			closeButton.gameObject.Deactivate();

			HideWindow();
		}

		/// <summary>
		/// Parents the effect to this window and turns it 180° about Y.
		/// </summary>
		void ShowWinEffect(Vector3 pos, Action OnEnd) {
			GameObject CFX_Effect = Instantiate(CFX_EffectPrefab);

			CFX_Effect.transform.parent = gameObject.transform;
			CFX_Effect.transform.position = pos;
			CFX_Effect.transform.rotation = Quaternion.identity;
			CFX_Effect.transform.Rotate(0, 180, 0);

			// OnEnd is scheduled after the particle system's startLifetime, so the window closes
			// only after the particles have played.
			if (OnEnd != null)
				LeanTween.delayedCall(CFX_Effect.GetComponent<ParticleSystem>().startLifetime, OnEnd);
		}

		public override void OnDestroy() {
			base.OnDestroy();

			hc = null;
		}
	}
}
