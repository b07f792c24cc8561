/*
 * Shows a window that asks the player to rate the game, in one of two modes chosen by rateType. In
 * request mode, the rate, don't-ask and remind buttons each close the window. Rate also opens the
 * rating page through gm, and don't-ask marks the game as rated. In fun mode, each enabling raises
 * a stored counter. From the seventh showing on, the rate button gives way to a share group that
 * pays coins for a completed share or a rewarded video; the payout adds credits, plays a particle
 * effect, then hides the window. Handlers are attached in OnEnable and detached in OnDisable, and
 * the star and rate-button animations start only when the show transition ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using CodeStage.AntiCheat.ObscuredTypes;

namespace RenteNix
{
    /// <summary>
    /// request wires the don't-ask and remind buttons; fun wires the share and video reward path
    /// and turns on facebookIntegration in Awake.
    /// </summary>
    public enum RateUsType
    {
        request,
        fun
    }

    public class RateUsWindow : Window
    {
        [Space(10)]
        public tk2dSprite[] rateStars;

        [Space(10)]
        public tk2dUIItem rateButton;
        public Highlight rateButtonHighlight;

        [Space(10)]
        public tk2dUIItem dontAskButton;
        public tk2dUIItem remindButton;

        [Space(10)]
        public GameObject CFX_EffectPrefab;

        public GameObject shareGroup;
        public tk2dUIItem shareButton;

        public GameObject coinsGroup;
        public tk2dTextMesh shareCoins;
        public tk2dUIItem videoAddButton;

        [Space(10)]
        public RateUsType rateType;

        /// <summary>
        /// Persisted through Storage on every access and defaulting to 0, so the count of fun-mode
        /// showings survives between sessions.
        /// </summary>
        int RateFunShown
        {
            get { return Storage.GetInt("rateFunShown", 0); }
            set { Storage.SetInt("rateFunShown", value); }
        }

        /// <summary>
        /// Unity runs Start after Awake and OnEnable, so these checks come after OnEnable has
        /// already used the references once.
        /// </summary>
        void Start()
        {
            Libs.Assert.IsAssigned(rateButton);
            Libs.Assert.IsAssigned(rateButtonHighlight);

            if (rateType == RateUsType.request)
            {
                Libs.Assert.IsAssigned(dontAskButton);
                Libs.Assert.IsAssigned(remindButton);
            }

            if (rateType == RateUsType.fun)
            {
                System.DateTime lastTime = gm.LastRateHavingFunTime;
                Libs.Assert.IsAssigned(CFX_EffectPrefab);
                Libs.Assert.IsAssigned(shareGroup);
                Libs.Assert.IsAssigned(shareButton);
                Libs.Assert.IsAssigned(shareCoins);
                Libs.Assert.IsAssigned(coinsGroup);
                Libs.Assert.IsAssigned(videoAddButton);
            }
        }

        /// <summary>
        /// The check matters in fun mode, where the rate button is deactivated from the seventh
        /// showing on and its highlight is skipped.
        /// </summary>
        void StartRateButtonHighLight()
        {
            if (rateButton.isActiveAndEnabled)
            {
                rateButtonHighlight.StartEffect(HighlightMode.pulse);
            }
        }

        void StopRateButtonHighLight()
        {
            if (rateButton.isActiveAndEnabled)
            {
                rateButtonHighlight.StopEffect();
            }
        }

        /// <summary>
        /// The mode must already be set when Awake runs; a later SetType changes the wiring in
        /// OnEnable but not this flag.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Libs.Assert.IsAssigned(rateStars);

            // FCB Share
            facebookIntegration = rateType == RateUsType.fun;            
        }

        /// <summary>
        /// Each star pulses for 0.6 s but the next starts 0.3 s plus one frame later, so pulses
        /// overlap. With five stars, a sweep takes about 1.5 s, then a 2 s pause before restarting.
        /// An empty array just waits between passes rather than spinning.
        /// </summary>
        IEnumerator StarHighlight()
        {
            int i = 0;
            while (true)
            {
                HighlightStar(i);
                yield return new WaitForSeconds(0.3f);
                yield return new WaitForEndOfFrame();
                i++;
                if (i >= rateStars.Length)
                {
                    yield return new WaitForSeconds(2.0f);
                    i = 0;
                }
            }
        }

        /// <summary>
        /// Two tweens: up to 1.3 scale over 0.3 s, then a second one delayed 0.3 s that returns to
        /// 1. Out-of-range indexes are ignored.
        /// </summary>
        void HighlightStar(int index)
        {
            if (index < 0 || index >= rateStars.Length) return;

            LeanTween.scale(rateStars[index].gameObject, 1.3f * Vector3.one, 0.3f)
                .setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scale(rateStars[index].gameObject, 1f * Vector3.one, 0.3f).setDelay(0.3f)
                .setEase(LeanTweenType.easeInOutQuad);
        }

        public override void OnShowWindowEnd()
        {
            base.OnShowWindowEnd();
            StartCoroutine(StarHighlight());
            StartRateButtonHighLight();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Two handlers on one button, so a click both rates and stops the pulse.
            rateButton.OnClick += RateUs;
            rateButton.OnClick += StopRateButtonHighLight;

            if (rateType == RateUsType.request)
            {
                dontAskButton.OnClick += DontAskAgain;
                remindButton.OnClick += RemindMeLater;
            }

            if (rateType == RateUsType.fun)
            {
                // Incremented before the comparison, so a stored 6 becomes 7 and this is the first
                // showing with the share group.
                RateFunShown += 1;
                bool bFCBAvailable = RateFunShown >= 7;
                rateButton.gameObject.SetActive(!bFCBAvailable);
                shareGroup.SetActive(bFCBAvailable);

                shareButton.OnClick += FCBShare;
                FacebookManager.shareDialogSucceededEvent += DialogCompletedWithUrlEvent;
                FacebookManager.shareDialogFailedEvent += DialogFailedEvent;
                AdManager.Instance.OnRewardVideoSucces += OnRewardVideoSuccess;
                AdManager.Instance.OnRewardVideoFailed += OnRewardVideoFailed;
                videoAddButton.OnClick += ShowVideoAd;

                if (bFCBAvailable)
                {
                    // Uses the last big win when it is positive, otherwise the last special-game
                    // win.
                    actWin = gm.lastBigWin > 0 ? gm.lastBigWin : gm.lastSpecialGameWin;
                    // + (20% of last win) [min 100]                    
                    fcbShareReward = Utils.RoundToNumber(Mathf.RoundToInt((long)actWin * 0.2f), 5);
                    if (fcbShareReward < 100) fcbShareReward = 100;
                    shareCoins.text = string.Format("+{0}", Utils.GetNumber(fcbShareReward));

                    // Each reward button is shown and clickable only when its source is available.
                    // With both, video sits at -240 and share at 240 with the coins centred; with
                    // one, that button takes -240 and the coins move to 240.
                    bool bShowRewardedVideoButtonAvailable = AdManager.Instance.IsRewardedVideoAvailable();
                    bool bShowFCBSharedButtonAvailable = gm.CanShowFCBShare();
                    videoAddButton.gameObject.SetActive(bShowRewardedVideoButtonAvailable);
                    videoAddButton.enabled = bShowRewardedVideoButtonAvailable;
                    shareButton.gameObject.SetActive(bShowFCBSharedButtonAvailable);
                    shareButton.enabled = bShowFCBSharedButtonAvailable;
                    if (bShowRewardedVideoButtonAvailable == true && bShowFCBSharedButtonAvailable == true)
                    {
                        videoAddButton.gameObject.SetLocalPositionX(-240);
                        shareButton.gameObject.SetLocalPositionX(240);
                        coinsGroup.transform.localPosition = new Vector3(0, 0, -0.2f);
                    }
                    else 
                    {
                        if (bShowRewardedVideoButtonAvailable == true) videoAddButton.gameObject.SetLocalPositionX(-240);
                        else shareButton.gameObject.SetLocalPositionX(-240);
                        coinsGroup.transform.localPosition = new Vector3(240, 0, -0.2f);
                    }
                }
            }
        }

        /// <summary>
        /// Detaching mirrors OnEnable so re-enabling does not register handlers twice. rateType
        /// should not change while enabled, because the branches here read its current value.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();
            StopCoroutine(StarHighlight());
            rateButton.OnClick -= RateUs;
            rateButton.OnClick -= StopRateButtonHighLight;

            if (rateType == RateUsType.request)
            {
                dontAskButton.OnClick -= DontAskAgain;
                remindButton.OnClick -= RemindMeLater;
            }

            if (rateType == RateUsType.fun)
            {
                shareButton.OnClick -= FCBShare;
                 FacebookManager.shareDialogSucceededEvent -= DialogCompletedWithUrlEvent;
                FacebookManager.shareDialogFailedEvent -= DialogFailedEvent;
                AdManager.Instance.OnRewardVideoSucces -= OnRewardVideoSuccess;
                AdManager.Instance.OnRewardVideoFailed -= OnRewardVideoFailed; 
                videoAddButton.OnClick -= ShowVideoAd;
            }
        }

        /// <summary>
        /// Credits are added at once; the window hides only after the particle effect's lifetime
        /// has passed.
        /// </summary>
        void AddCoinsAndHide()
        {
            machine.AddCredits(fcbShareReward, false);

            ShowWinEffect(shareCoins.transform.position, HideWindow);
        }

        public void DialogCompletedWithUrlEvent(string postId)
        {
            // A null or empty post id counts as no share and pays nothing.
            if (!string.IsNullOrEmpty(postId))
            {
                AddCoinsAndHide();
                Utils.GoogleAnalyticsFCBShareHit(null);
            }
        }

        private void OnRewardVideoSuccess(AdManager.AdProvider provider, AdManager.RewardedVideoSource source)
        {
            // AdManager events are shared, so videos started from other sources are ignored here.
            if (source != AdManager.RewardedVideoSource.rateUs) return;
            AddCoinsAndHide();
        }

        private void OnRewardVideoFailed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source)
        {
            if (source != AdManager.RewardedVideoSource.rateUs) return;
        }

        public void DialogFailedEvent(Prime31.P31Error error)
        {
            // Re-enables the button that FCBShare disabled, letting the player try again.
            shareButton.enabled = true;
        }

        void ShowVideoAd()
        {
            // Disabled so a second video cannot be requested while one is pending.
            videoAddButton.enabled = false;
            AdManager.Instance.ShowRewardedVideo(AdManager.RewardedVideoSource.rateUs);
        }

        /// <summary>
        /// Decides which branch OnEnable and OnDisable take, so it must be called before the window
        /// is enabled.
        /// </summary>
        public void SetType(RateUsType rt)
        {
            rateType = rt;
        }

        void RateUs()
        {
            gm.OpenRateUs();
            HideWindow();
        }

        void DontAskAgain()
        {
            // Marks the game as rated through gm.
            gm.GameRated = true;
            HideWindow();
        }

        void RemindMeLater()
        {            
            HideWindow();
        }

        /// <summary>
        /// Anti-cheat obscured longs keep these values hidden in memory. Both are set in OnEnable;
        /// actWin feeds the share text and link, and fcbShareReward is what gets credited.
        /// </summary>
        ObscuredLong actWin = 0L;
        ObscuredLong fcbShareReward = 0L;
        /// <summary>
        /// The share time and counter on gm are recorded before the share runs, so they advance
        /// even if the dialog later fails.
        /// </summary>
        void FCBShare()
        {
            shareButton.enabled = false;
            string title = string.Format("I just won {0} coins!", Utils.GetNumber(actWin));            
            string desc = "Let's play Royal Slots Journey for free with many machines and bonuses!";
            string url = string.Format("http://slots.example/game/?user={0}&coins={1}&machine={2}", gm.onlineInfo.SID, actWin.ToString(), gm.machineInfo.assetNum);
            gm.ShareFCBLastTime = System.DateTime.Now;
            gm.ShareFCBCounter++;
            fcb.DoShare(title, desc, url);
        }

        /// <summary>
        /// Spawns the effect under this window at pos, turned 180 degrees about Y. OnEnd is called
        /// through LeanTween after the particle system's start lifetime.
        /// </summary>
        void ShowWinEffect(Vector3 pos, System.Action OnEnd)
        {
            var particle = GameObject.Instantiate(CFX_EffectPrefab);
            particle.transform.parent = gameObject.transform;
            particle.transform.position = pos;
            particle.transform.rotation = Quaternion.identity;
            particle.transform.Rotate(0, 180, 0);
            if (OnEnd != null)
                LeanTween.delayedCall(particle.GetComponent<ParticleSystem>().startLifetime, OnEnd);
        }

        /// <summary>
        /// The Unity object test skips this when machine is unset or destroyed; otherwise the
        /// machine's menu buttons are turned back on as the window closes.
        /// </summary>
        public override void OnHideWindowEnd()
        {
            base.OnHideWindowEnd();

            if (machine)
                machine.EnableMenuButtons(true);
        }
    }
}
