/*
 * A card for one open tournament in the TournamentsMenuWindow list. Set copies the buy-in, max
 * bet, points, machine asset number and end time into ObscuredTypes fields, then works out canPlay
 * from player level, credits and time left and lays out texts, lock and download hint. While the
 * card is enabled, RefreshTime counts down every second and closes paid entry near the end. The
 * play button runs WannaPlay, which either goes straight to the window with PlayWithMachine or
 * first downloads the machine bundle through BundleDownloader callbacks. PlayWithMachine writes
 * the tournament settings into GameManagerStatics and asks the HomeController to load the machine.
 */
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RenteNix
{
    public class TournamentItem : MonoBehaviourGM
    {
        [Space(10)]
        public TournamentsMenuWindow window;

        [Space(10)]
        public Transform itemsObject;

        [Space(10)]
        public ProgressBar progressBar;
        public tk2dTextMesh bundleInfoText;
        public tk2dSprite machineIcon;
        public GameObject lockObject;
        public tk2dTextMesh unlockLevelText;
        public tk2dTextMesh descText;
        public GameObject forBeginners;
        
        [Space(10)]
        public tk2dTextMesh playersText;
        public GameObject buyInGroup;
        public tk2dSprite buyInIcon;
        public tk2dTextMesh buyInText;
        public Color buyInTextColor;

        [Space(10)]
        public tk2dTextMesh maxBetText;

        [Space(10)]
        public tk2dTextMesh prizeText;
        public tk2dTextMesh timeText;

        [Space(10)]
        public tk2dUIItem playButton;
        public tk2dTextMesh playButtonText;

        public tk2dTextMesh infoText;

        [Space(10)]
        public Material normalMaterial;
        public Material grayMaterial;

        /// <summary>
        /// The id and the money values sit in CodeStage ObscuredTypes wrappers, which keep them
        /// masked in memory; they are read back when play starts.
        /// </summary>
        private ObscuredString tournamedId;

        private ObscuredInt buyIn = (ObscuredInt)0;
        /// <summary>
        /// Keeps the listed buy-in after buyIn is zeroed for an already played tournament; both are
        /// handed to GameManagerStatics.
        /// </summary>
        private ObscuredInt buyInOriginal = (ObscuredInt)0;
        private ObscuredInt maxBet = (ObscuredInt)0;

        private int assetNum;

        private ObscuredLong credits = (ObscuredLong)0;

        /// <summary>
        /// Computed in Set and cleared by RefreshTime near the end; RefreshMaterial reads it to
        /// choose the icon material.
        /// </summary>
        public bool canPlay = false;

        /// <summary>
        /// True when the entry already has a position (position &gt; 0).
        /// </summary>
        private ObscuredBool alreadyPlayed = (ObscuredBool)false;
        /// <summary>
        /// Paid entry closes when this many seconds or fewer remain.
        /// </summary>
        private float minimalSecondsToPlay = 60;

        private DateTime endTime;
        private MachineInfo machineIfInfo;
        private BundleDownloader bundleDownloader;

        void Awake()
        {
            Libs.Assert.IsAssigned(window);
            Libs.Assert.IsAssigned(itemsObject);
            Libs.Assert.IsAssigned(progressBar);
            // Hidden until a bundle download starts.
            progressBar.Deactivate();

            Libs.Assert.IsAssigned(bundleInfoText);
            Libs.Assert.IsAssigned(machineIcon);
            Libs.Assert.IsAssigned(lockObject);
            Libs.Assert.IsAssigned(unlockLevelText);
            Libs.Assert.IsAssigned(descText);
            Libs.Assert.IsAssigned(forBeginners);

            Libs.Assert.IsAssigned(playersText);
            Libs.Assert.IsAssigned(buyInGroup);
            Libs.Assert.IsAssigned(buyInIcon);
            Libs.Assert.IsAssigned(buyInText);
            Libs.Assert.IsAssigned(maxBetText);
            Libs.Assert.IsAssigned(prizeText);
            Libs.Assert.IsAssigned(timeText);
            Libs.Assert.IsAssigned(playButton);
            Libs.Assert.IsAssigned(playButtonText);

            Libs.Assert.IsAssigned(infoText);
            
            Libs.Assert.IsAssigned(normalMaterial);
            Libs.Assert.IsAssigned(grayMaterial);

            // BundleDownloader must sit on the same GameObject as this card.
            bundleDownloader = GetComponent<BundleDownloader>();
            Libs.Assert.IsAssigned(bundleDownloader);
        }

        /// <summary>
        /// Texts registered here are unregistered in OnDisable. RefreshTime reads endTime, so Set
        /// should have run before enabling; otherwise the default endTime is already past and the
        /// card ends at once on the complete label.
        /// </summary>
        void OnEnable()
        {
            gm.FontObserver.RegisterText(unlockLevelText);
            gm.FontObserver.RegisterText(playButtonText);
            gm.FontObserver.RegisterText(playersText);
            gm.FontObserver.RegisterText(buyInText);
            gm.FontObserver.RegisterText(maxBetText);
            gm.FontObserver.RegisterText(timeText);
            gm.FontObserver.RegisterText(bundleInfoText);

            playButton.OnClick += WannaPlay;
            StartCoroutine(RefreshTime());
        }

        void OnDisable()
        {
            // Unregistering is skipped when the GameManager singleton no longer exists.
            if (!CSingleton<GameManager>.IsNull)
            {
                gm.FontObserver.UnregisterText(unlockLevelText);
                gm.FontObserver.UnregisterText(playButtonText);
                gm.FontObserver.UnregisterText(playersText);
                gm.FontObserver.UnregisterText(buyInText);
                gm.FontObserver.UnregisterText(maxBetText);
                gm.FontObserver.UnregisterText(timeText);
                gm.FontObserver.UnregisterText(bundleInfoText);
            }

            playButton.OnClick -= WannaPlay;
            // Stops RefreshTime so that re-enabling does not leave two countdowns running.
            StopAllCoroutines();
        }

        public void Set(TournamentInfo ti)
        {
            tournamedId = ti.tournamentId;

            buyIn = ti.buyIn;
            buyInOriginal = ti.buyIn;
            maxBet = ti.maxBet;
            credits = ti.points;
            assetNum = ti.automatId;
            endTime = Utils.TimeStampToDateTime(ti.finish);

            machineIfInfo = gm.GetMachineInfoByAssetNum(ti.automatId);

            machineIcon.SetSprite(machineIfInfo.homeSpriteName);
            descText.text = machineIfInfo.name;

            int level = (int)gm.ActualLevel;
            int reqLevel = machineIfInfo.unlockLevel;

            // Resets the buy-in colour because a card may be Set again; it switches to
            // buyInTextColor below when the buy-in is unaffordable.
            buyInText.SetColor(255, 227, 140);

            alreadyPlayed = (ti.position > 0);
            // With buyIn at zero, the closing-time checks here and in RefreshTime are skipped, and
            // PlayWithMachine reports no buy-in.
            if (alreadyPlayed)
                buyIn = (ObscuredInt)0;

            // Worked cases: level 5 against a required 8 gives false; a paid tournament ending in
            // 45 s gives false; an unplayed one costing 1000 with 900 credits gives false and
            // turns the buy-in text to buyInTextColor.
            canPlay =
                level >= reqLevel;

            if (buyIn > 0)
                canPlay = canPlay &&
                          endTime.AddSeconds(-minimalSecondsToPlay) >= System.DateTime.Now;

            if (!alreadyPlayed)
            {
                canPlay = canPlay &&
                          !(gm.ActualCredits < ti.buyIn);
                if (ti.buyIn > gm.ActualCredits)
                    buyInText.SetColor(buyInTextColor);
            }

            if (ti.forBeginner)
            {
                forBeginners.Activate();
            }
            infoText.Deactivate();
            lockObject.Deactivate();
            // The lock and level label appear only when level is a reason play is blocked; other
            // reasons just hide the play button.
            if (!canPlay && level < reqLevel)
            {
                unlockLevelText.text = CTranslation.Instance.GetText("Base.Level") + " " + Utils.GetNumber(reqLevel);
                lockObject.Activate();
            }

            playButton.gameObject.SetActive(canPlay);

            playersText.text = CTranslation.Instance.GetText("Tournaments.Players") + " " + Utils.GetNumber(ti.userCount);

            prizeText.text = Utils.GetNumber(ti.win);
            prizeText.ScaleToSize(210);

            // A played entry offers the back label and shows its points with the score icon at
            // double scale. Otherwise the card shows the coin icon and the buy-in.
            playButtonText.text = alreadyPlayed ?
                CTranslation.Instance.GetText("Tournaments.GetBack") : CTranslation.Instance.GetText("Tournaments.BuyPlay");

            if (alreadyPlayed)
            {
                buyInIcon.SetSprite("ScoreIcon");
                buyInIcon.transform.localScale = new Vector3(2,2,1);
                buyInText.text = Utils.GetNumber(ti.points);
            }
            else
            {
                buyInIcon.SetSprite("smallCoin");
                buyInIcon.transform.localScale = Vector3.one;
                buyInText.text = CTranslation.Instance.GetText("Tournaments.BuyIn") + " " + Utils.GetNumber(ti.buyIn);
            }

            maxBetText.text = CTranslation.Instance.GetText("Tournaments.MaxBet") + " " + Utils.GetNumber(ti.maxBet);

            forBeginners.SetActive(ti.forBeginner);

            // The download hint shows only for a playable machine whose bundle is not yet
            // downloaded.
            if (canPlay)
            {
                if (machineIfInfo.bundle && !gm.bundle.IsMachineDownloaded(machineIfInfo))
                {
                    bundleInfoText.color = Color.white;
                    bundleInfoText.text = CTranslation.Instance.GetText("Tournaments.MachineWillBeDownloaded");
                    bundleInfoText.Activate();
                }
                else
                {
                    bundleInfoText.Deactivate();
                }
            }
            else
            {
                bundleInfoText.Deactivate();
            }
        }

        /// <summary>
        /// Called by RefreshTime when entry closes; a card that cannot be played gets grayMaterial
        /// on its machine icon.
        /// </summary>
        public void RefreshMaterial()
        {
            if (canPlay)
            {
                machineIcon.GetComponent<Renderer>().material = normalMaterial;
            }
            else
            {
                machineIcon.GetComponent<Renderer>().material = grayMaterial;
            }
        }

        /// <summary>
        /// Updates the countdown once a second as minutes:seconds, so 1 h 05 min 09 s shows as
        /// 65:09. Once the time has passed, it hides play, shows the completed label and
        /// stops.
        /// </summary>
        private IEnumerator RefreshTime()
        {
            while (true)
            {
                TimeSpan ts = endTime.Subtract(System.DateTime.Now);
                if (ts.TotalSeconds >= 0)
                {
                    // Each field is padded to two digits, so 3 min 7 s reads 03:07.
                    timeText.text = String.Format("{0,2:00}:{1,2:00}", (int)ts.TotalMinutes, ts.Seconds);
                    timeText.Activate();

                    // In the last minute of a paid tournament the card greys out and hides play.
                    // The check repeats each second with the same result.
                    if (buyIn > 0 && ts.TotalSeconds <= minimalSecondsToPlay)
                    {
                        canPlay = false;
                        RefreshMaterial();
                        playButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // After the end time the button is hidden, the complete label is shown and the
                    // coroutine ends. It only runs again on the next enable.
                    playButton.gameObject.SetActive(false);
                    timeText.text = CTranslation.Instance.GetText("Base.Complete");
                    yield break;
                }
                yield return new WaitForSeconds(1);
            }
        }

        private bool lastActivated = true;
        protected float visibleBorder = 400f;
        /// <summary>
        /// Same culling as the history rows, with a 400 border.
        /// </summary>
        public bool CheckActivation()
        {
            Vector3 relativePos = itemsObject.InverseTransformPoint(transform.position);
            float y = relativePos.y;
            bool activated = (y >= -visibleBorder && y <= visibleBorder);

            if (activated != lastActivated)
            {
                gameObject.SetActive(activated);
                lastActivated = activated;
            }
            return activated;
        }

        private void WannaPlay()
        {
            bool machineIsDownloaded = true;
            // Machines without a bundle count as downloaded.
            if (machineIfInfo.bundle)
            {
                machineIsDownloaded = gm.bundle.IsMachineDownloaded(machineIfInfo);
            }
            if (machineIsDownloaded)
            {
                // PlayWithMachine is handed to the window's ShowWindow, together with false.
                window.ShowWindow(false, PlayWithMachine);
            }
            else
            {
                StartDownload();
            }
        }

        private void PlayWithMachine()
        {
            GameManagerStatics.tournamentId = tournamedId;
            // A played entry carries its stored points, an unplayed one its buy-in. For example,
            // 1200 points played gives 1200; an unplayed 500 buy-in gives 500.
            GameManagerStatics.tournamentCredits = alreadyPlayed ? (long)credits : (int)buyIn;
            GameManagerStatics.tournamentBuyIn = buyIn;
            GameManagerStatics.tournamentBuyInOriginal = buyInOriginal;
            GameManagerStatics.tournamentMachineId = assetNum;
            GameManagerStatics.tournamentMaxBet = maxBet;
            // Beginner status is read from the forBeginners object's active state, which Set took
            // from ti.forBeginner.
            GameManagerStatics.tournamentForBeginner = forBeginners.activeSelf;

            HomeController hc = Utils.GetComponentFromObject<HomeController>("homeController");
            if (hc)
            {
                hc.LoadMachineByAssetNumber(assetNum, true);
                hc = null;
            }
        }

        private void StartDownload()
        {
            // Window buttons stay disabled during the download. OnDownloadEnd re-enables them only
            // on failure; on success it moves on to the window.
            window.EnableButtons(false);
            bundleInfoText.Deactivate();

            MachineInfo mi = gm.GetMachineInfoByAssetNum(assetNum);
            string url = gm.bundle.GetMachineUrlForDownload(mi);
            string localFile = gm.bundle.GetMachineLocalFileName(mi);
            bundleDownloader.DownloadBundle(url, localFile,
                                              OnDownloadStart,
                                              OnDownloadProgress,
                                              OnDownloadEnd);
        }

        private void CancelDownload()
        {
        }

        public void OnDownloadStart()
        {
            // The bar restarts from zero for each download, so a retry does not show old progress.
            progressBar.SetProgress(0);
            progressBar.Activate();
        }

        public void OnDownloadProgress(float pr)
        {
            progressBar.SetProgress(pr);
        }

        public void OnDownloadEnd(bool succ)
        {
            progressBar.Deactivate();
            if (succ)
            {
                // Marking the machine as downloaded lets later WannaPlay and Set calls skip the
                // download.
                gm.bundle.SetMachineToDownloaded(machineIfInfo);
                window.ShowWindow(false, PlayWithMachine);
            }
            else
            {
                // Re-enabled so the player can press play again to retry the download.
                window.EnableButtons(true);
                bundleInfoText.color = Color.red;
                bundleInfoText.text = "Unable to download machine,\nplease try again later.";
                bundleInfoText.Activate();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            window = null;
            itemsObject = null;

            machineIcon = null;
            descText = null;
            lockObject = null;
            unlockLevelText = null;
            playersText = null;
            prizeText = null;
            timeText = null;
            playButton = null;
            normalMaterial = null;
            grayMaterial = null;
            buyInGroup = null;
            buyInIcon = null;
            buyInText = null;
            playButtonText = null;
            infoText = null;
            bundleDownloader = null;
        }
    }
}
