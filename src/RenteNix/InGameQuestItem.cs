/*
 * Drives one row of the in-game quest menu for a single slot machine. Init binds the row to a
 * quest from the quest manager by index and fills in the icon, symbol, difficulty, progress and
 * reward. Refresh then picks among the claimed, finished and running layouts, while a
 * once-a-second countdown coroutine closes the quest when its end time passes. The play button
 * either downloads the machine's bundle through WWW and saves it locally, or hides the quest
 * window and hands over to the loading controller, which tears down the home scene and loads the
 * machine scene. Claiming or closing credits or drops the quest, nulls the field and queues this
 * row on the window for removal.
 */
using UnityEngine;
using System.Collections;
using Libs;
namespace RenteNix
{
    using SolvoTix;
    public class InGameQuestItem : MonoBehaviourGM, IQuestItem
    {

        /// <summary>
        /// Members run in the same order, 0 to 4, as the cases SetDifficulty maps to text.
        /// </summary>
        public enum difficulty
        {
            easy,
            medium,
            hard,
            quickQuest,
            longQuest
        }

        public tk2dSpriteCollectionData infoSymbols;
        /// <summary>
        /// Searched by Init for a sprite named "machine{asset}_{symbol}"; if the name is not found,
        /// the symbol sprite is hidden.
        /// </summary>
        public tk2dSpriteCollectionData questSymbols;

        #region components

        [Space(10)]
        public GameObject CFX_EffectPrefab;

        public tk2dTextMesh description;
        public tk2dTextMesh minimalBetText;
        public tk2dSprite coin;

        [Space(10)]
        public GameObject progressGroup;
        public tk2dClippedSprite progress;
        public tk2dTextMesh progressText;
        public Highlight claimHighlight;

        [Space(10)]
        public tk2dTextMesh coins;
        public tk2dUIItem claimButton;
        public tk2dUIItem playButton;
        public ProgressBar downloadProgress;
        public tk2dUIItem downloadButton;
        public GameObject completedText;
        public GameObject doneIcon;
        public GameObject rewards;

        public tk2dSprite machineIcon;
        public tk2dTextMesh difficultyText;
        public tk2dTextMesh difficultyObj;
        public tk2dSprite symbolSprite;
        public tk2dTextMesh timer;
        #endregion

        #region private

        /// <summary>
        /// Refresh and OnLanguageChanged compare achievedLevel with claimedLevel: while achieved is
        /// not above claimed the progress bar shows, otherwise the claim button.
        /// </summary>
        private int claimedLevel;
        private int achievedLevel;
        /// <summary>
        /// Set only by ClaimReward; once true, Refresh shows the finished layout without reading
        /// inGameQuest, which is null by then.
        /// </summary>
        private bool isClaimed;

        /// <summary>
        /// Guard so DoLoadMachine starts the scene load at most once per item.
        /// </summary>
        private bool loadingMachine = false;
        private Windows windows;
        private LoadingController loading;
        /// <summary>
        /// Machine whose assetNum equals inGameAssetNum, found by scanning gm.machinesInfo; Start,
        /// Init, RefreshInfo and LoadMachine each fill it in.
        /// </summary>
        private MachineInfo mi;
        /// <summary>
        /// True only when LoadMachine starts a download for the tournament machine in tournament
        /// mode, so a successful download loads the machine right away.
        /// </summary>
        private bool loadAfterDownload = false;

        /// <summary>
        /// Reward last shown by SetToLevel; ClaimReward credits exactly this amount.
        /// </summary>
        private long actualReward;

        private InGameQuest inGameQuest;
        private QuestsMenuWindow questWindow;
        private string spriteName;

        #endregion

        #region cached stuff
        /// <summary>
        /// Handle of the running countdown, kept so StartTimer can stop it before starting another.
        /// </summary>
        private Coroutine timeCoroutine;
        /// <summary>
        /// Asset number of the bound quest, copied in Init; every machine lookup matches on it.
        /// </summary>
        private int inGameAssetNum;
        #endregion
        /// <summary>
        /// Caches the loading controller and window manager by scene object name; both must exist
        /// when the row is created.
        /// </summary>
        void Awake()
        {
            var loadingObject = GameObject.Find("loadingController");
            Assert.IsAssigned(loadingObject);
            loading = loadingObject.GetComponent<LoadingController>();
            Assert.IsAssigned(loading);

            windows = Utils.GetComponentFromObject<Windows>("windows");
            Assert.IsAssigned(windows);
        }

        // Use this for initialization
        void Start()
        {
            Assert.IsAssigned(CFX_EffectPrefab);
            Assert.IsAssigned(description);
            Assert.IsAssigned(progressGroup);
            Assert.IsAssigned(progress);
            Assert.IsAssigned(progressText);
            Assert.IsAssigned(coins);
            Assert.IsAssigned(claimButton);
            Assert.IsAssigned(completedText);
            Assert.IsAssigned(doneIcon);
            Assert.IsAssigned(rewards);
            Assert.IsAssigned(machineIcon);
            Assert.IsAssigned(symbolSprite);
            Assert.IsAssigned(infoSymbols);
            Assert.IsAssigned(questSymbols);
            Assert.IsAssigned(difficultyObj);
            Assert.IsAssigned(difficultyText);
            Assert.IsAssigned(timer);

            // Takes the first MachineInfo whose assetNum matches; if none matches, mi keeps its
            // current value.
            foreach (var machineEntry in gm.machinesInfo)
            {

                if (machineEntry.Value.assetNum == inGameAssetNum)
                {
                    mi = machineEntry.Value;
                    break;
                }
            }
            // Subscribed here and removed only in OnDestroy, so language changes reach the row
            // even while it is disabled.
            CTranslation.Instance.OnLanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// Pairs with OnDisable, where the same click handlers are removed, so toggling the row
        /// does not stack duplicate handlers. StartTimer restarts the countdown, because Unity
        /// stops coroutines when their object is deactivated.
        /// </summary>
        void OnEnable()
        {
            gm.FontObserver.RegisterText(description);
            gm.FontObserver.RegisterText(difficultyText);
            gm.FontObserver.RegisterText(minimalBetText);
            gm.FontObserver.RegisterText(timer);
            claimButton.OnClick += ClaimReward;
            claimHighlight.StartEffect(HighlightMode.lightUp);
            playButton.enabled = true;
            playButton.OnClick += PlayClick;
            downloadButton.enabled = true;
            downloadButton.OnClick += StartDownload;
            StartTimer();
        }

        /// <summary>
        /// Re-applies localized text: the difficulty label and font checks, then progress and
        /// reward through SetToLevel with the same level choice as Refresh, then the difficulty
        /// value. A null quest has been closed or claimed, so only the timer gets the closed text.
        /// </summary>
        private void OnLanguageChanged(CTranslation trans)
        {
            difficultyObj.text = CTranslation.Instance.GetText("Difficulty.Difficulty");
            gm.FontObserver.CheckText(difficultyObj, CTranslation.Instance.FontName);
            gm.FontObserver.CheckText(minimalBetText, CTranslation.Instance.FontName);
            if (inGameQuest != null)
            {
                if (inGameQuest.IsDone())
                {
                    var value = inGameQuest.Value;
                    SetToLevel(value, claimedLevel - 1);
                }
                else
                {
                    var value = inGameQuest.Value;
                    var showClaim = achievedLevel <= claimedLevel;
                    if (showClaim)
                    {
                        SetToLevel(value, achievedLevel);
                    }
                    else
                    {
                        SetToLevel(value, claimedLevel);
                    }
                }
                SetDifficulty(inGameQuest.Difficulty);
            }
            else
            {
                timer.text = CTranslation.Instance.GetText("InGameQuests.Closed");
            }
        }


        /// <summary>
        /// Disables the button first, then downloads the field mi using the current
        /// loadAfterDownload flag.
        /// </summary>
        void StartDownload()
        {
            downloadButton.enabled = false;
            StartCoroutine(DownloadBundle(mi, loadAfterDownload));
        }

        void OnDisable()
        {
            // Font registrations are undone only while the GameManager still exists, which matters
            // during scene teardown.
            if (!GameManager.IsNull)
            {
                gm.FontObserver.UnregisterText(description);
                gm.FontObserver.UnregisterText(difficultyText);
                gm.FontObserver.UnregisterText(minimalBetText);
                gm.FontObserver.UnregisterText(timer);
            }

            claimButton.OnClick -= ClaimReward;
            playButton.OnClick -= PlayClick;
            downloadButton.OnClick -= StartDownload;
            claimHighlight.StopEffect();
        }

        void PlayClick()
        {
            LoadMachine();
        }

        /// <summary>
        /// Re-resolves mi on every call. A bundled machine that is not on disk starts a download
        /// instead of loading. Otherwise the load is skipped while a download bar is visible or the
        /// home machines are sliding. If neither applies, the quest menu is hidden and the loading
        /// controller receives DoDestroyHome and DoLoadMachine as its callbacks.
        /// </summary>
        public void LoadMachine(bool checkUnlocked = true)
        {
            MachineInfo questMachine = null;
            foreach (var machineEntry in gm.machinesInfo)
            {
                if (machineEntry.Value.assetNum == inGameAssetNum)
                {
                    questMachine = machineEntry.Value;
                    mi = machineEntry.Value;
                    break;
                }
            }
            bool okToLoad = true;
            // Non-bundled machines and a failed lookup leave okToLoad true.
            if (questMachine != null && questMachine.bundle)
            {
                okToLoad = gm.bundle.IsMachineDownloaded(questMachine);
            }
            if (!okToLoad)
            {
                loadAfterDownload = false;
                if (gm.TournamentMode && inGameAssetNum == GameManagerStatics.tournamentMachineId)
                {
                    loadAfterDownload = true;
                }
                downloadButton.enabled = false;
                StartCoroutine(DownloadBundle(questMachine, loadAfterDownload));
            }
            else
            {
                if (downloadProgress.gameObject.activeSelf)
                {
                    return;
                }
                if (HomeController.slidingMachines)
                {
                    return;
                }
                // Loading any machine other than the tournament one drops the tournament state.
                if (inGameAssetNum != GameManagerStatics.tournamentMachineId)
                {
                    gm.ClearTournament();
                }
                windows.questsMenu.ShowWindow(false, () => loading.Show(true, DoDestroyHome, DoLoadMachine));
            }
        }

        /// <summary>
        /// Destroys the home scene's top-level objects, found by name, before the machine scene
        /// loads; names that are not found are skipped.
        /// </summary>
        void DoDestroyHome()
        {
            var bg = GameObject.Find("bg");
            if (bg)
            {
                Destroy(bg);
                bg = null;
            }

            var machines = GameObject.Find("machines");
            if (machines)
            {
                Destroy(machines);
                machines = null;
            }

            var ws = GameObject.Find("windows");
            if (ws)
            {
                Destroy(ws);
                ws = null;
            }
            var hc = GameObject.Find("homeController");
            if (hc)
            {
                Destroy(hc);
                hc = null;
            }
        }


        /// <summary>
        /// Passes the machine number through the static GameManagerStatics.machineToLoad, which
        /// survives the scene switch to "loadergame".
        /// </summary>
        void DoLoadMachine()
        {
            if (loadingMachine) return;
            loadingMachine = true;
            GameManagerStatics.machineToLoad = mi.machineNumber;
            Application.LoadLevel("loadergame");
        }

        /// <summary>
        /// The mi parameter hides the field, so the machine saved is the one passed in. Progress is
        /// polled every fixed step until WWW finishes. A response counts as valid only when the
        /// CONTENT-LENGTH header parses and equals bytesDownloaded and CONTENT-TYPE is exactly
        /// application/octet-stream; a response with no headers fails. Example: length "5000" with
        /// 5000 bytes and octet-stream is written to disk, while 4800 bytes opens the error dialog.
        /// </summary>
        IEnumerator DownloadBundle(MachineInfo mi, bool loadAfterDownload)
        {
            string bundleUrl = gm.bundle.GetMachineUrlForDownload(mi);
            bool downloadOK = false;

            using (WWW www = new WWW(bundleUrl))
            {
                downloadProgress.gameObject.SetActive(true);
                while (!www.isDone)
                {
                    yield return new WaitForFixedUpdate();
                    downloadProgress.SetProgress(www.progress);
                }
                yield return www;
                yield return new WaitForEndOfFrame();

                bool statusOK = false;
                int checkBytes = -1;
                string statusString = string.Empty;
                if (www.responseHeaders.Count > 0)
                {
                    if (www.responseHeaders.ContainsKey("CONTENT-LENGTH"))
                    {
                        if (int.TryParse(www.responseHeaders["CONTENT-LENGTH"], out checkBytes))
                        {
                            statusOK = (checkBytes == www.bytesDownloaded);
                        }
                    }
                    if (statusOK)
                    {
                        bool isOctetStream = false;
                        if (www.responseHeaders.ContainsKey("CONTENT-TYPE"))
                        {
                            isOctetStream = (www.responseHeaders["CONTENT-TYPE"] == "application/octet-stream");
                        }
                        statusOK = statusOK && isOctetStream;
                    }
                }

                if (www.error == null && statusOK)
                {
                    string fileLocation = gm.bundle.GetMachineLocalFileName(mi);
                    // A failed write lands in the catch, which shows the same error dialog as a
                    // bad download.
                    try
                    {
                        System.IO.File.WriteAllBytes(fileLocation, www.bytes);
                        gm.bundle.SetMachineToDownloaded(mi);
                        RefreshInfo();
                        downloadButton.gameObject.SetActive(false);
                        downloadProgress.gameObject.SetActive(false);
                        playButton.enabled = true;
                        downloadOK = true;
                    }
                    catch (System.Exception saveex)
                    {
                        DownloadError(mi);
                        Debug.LogError("## bundle error saving: " + saveex.Message);
                    }
                }
                else
                {
                    DownloadError(mi);
                    Debug.LogError("## WWW ERROR bundle download: " + bundleUrl + "   -> status: " + statusString + "  " + www.error);
                }

                www.Dispose();
            }

            // Auto-load happens only in tournament mode, after a successful download that
            // requested it; LoadMachine then finds the bundle on disk and goes to the loading
            // screen.
            if (gm.TournamentMode)
            {
                if (downloadOK)
                {
                    if (loadAfterDownload)
                    {
                        LoadMachine();
                    }
                }
            }
            // Runs on every outcome, after the WWW has been disposed.
            gm.UnloadAssets();
        }

        /// <summary>
        /// isAvailable is true when no download is needed: the machine is not a bundle, or its
        /// bundle is already downloaded. In that case the download controls are hidden.
        /// </summary>
        public void RefreshInfo()
        {
            bool isAvailable = true;

            // Resolves the machine here if neither Start nor Init has set it.
            if (mi == null)
            {
                foreach (var machineEntry in gm.machinesInfo)
                {
                    if (machineEntry.Value.assetNum == inGameAssetNum)
                    {
                        mi = machineEntry.Value;
                        break;
                    }
                }
            }
            playButton.enabled = true;

            if (mi.bundle)
            {
                isAvailable = gm.bundle.IsMachineDownloaded(mi);
            }

            if (isAvailable)
            {
                downloadButton.gameObject.SetActive(false);
                downloadProgress.gameObject.SetActive(false);
            }
            else
            {
                downloadButton.gameObject.SetActive(true);
                downloadButton.enabled = true;
                downloadProgress.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Lets the user retry by showing the download controls again, drops the tournament state
        /// when the failed machine is the tournament one, and opens an OK dialog that names the
        /// machine. The explicit show after RefreshInfo keeps the button visible even where
        /// RefreshInfo would hide it.
        /// </summary>
        void DownloadError(MachineInfo mi)
        {
            RefreshInfo();
            if (gm.TournamentMode && (GameManagerStatics.tournamentMachineId == inGameAssetNum))
            {
                gm.ClearTournament();
            }
            downloadButton.gameObject.SetActive(true);
            downloadButton.enabled = true;
            downloadProgress.gameObject.SetActive(false);
            var w = windows.GetWindowReferenceObject(WindowType.dialog);
            var dlg = w.GetComponent<DialogVindow>();
            string text = CTranslation.Instance.GetText("Base.UnableToDownload", mi.name);
            dlg.InitDialog(CTranslation.Instance.GetText("Base.ConnectionError"),
            text, DialogVindow.DialogVindowMode.ok, null, null, true);
            windows.ShowWindow(WindowType.dialog, null, null, null);
            dlg = null;
            w = null;
        }


        /// <summary>
        /// Needs a non-null inGameQuest. The coin is placed right of the bet text: the text's right
        /// edge (center plus extents), plus half the coin width, plus 8. For example, center 40,
        /// extents 60 and coin width 20 give x = 118. Progress is value divided by end value,
        /// clamped to 0..1, so 150 / 200 shows the left 75% of the bar and any overshoot stays
        /// full.
        /// </summary>
        void SetToLevel(int statValue, int lvl)
        {
            int max = inGameQuest.GetEndValue();
            description.text = inGameQuest.Description;
            minimalBetText.text = string.Format(CTranslation.Instance.GetText("InGameQuests.MinimalBet") + ": {0}", Utils.GetNumber(inGameQuest.QuestBet));
            Bounds b = minimalBetText.GetEstimatedMeshBoundsForString(minimalBetText.text);
            Vector3 pos = Vector3.zero;
            pos.x = b.center.x + b.extents.x + coin.GetSpriteSize().x / 2 + 8;
            pos.y = coin.transform.localPosition.y;
            pos.z = coin.transform.localPosition.z;
            coin.transform.localPosition = pos;
            description.transform.localScale = new Vector3(inGameQuest.QuestInfo.textScale, inGameQuest.QuestInfo.textScale, 1);
            progressText.text = Utils.GetNumber(statValue) + " / " + Utils.GetNumber(max);
            float percent = Mathf.Clamp01((float)statValue / (float)max);
            progress.ClipRect = new Rect(0, 0, percent, 1);
            actualReward = inGameQuest.GetReward();
            coins.text = Utils.GetNumber(actualReward);
        }

        /// <summary>
        /// Places the value text 3 units past the full width (twice the extents) of the label, e.g.
        /// extents 45 gives x = 93, then picks the text in enum order; values outside 0–4 leave the
        /// old text unchanged.
        /// </summary>
        void SetDifficulty(int dif)
        {
            Bounds b = difficultyObj.GetEstimatedMeshBoundsForString(difficultyObj.text);
            Vector3 pos = Vector3.zero;
            pos.x = b.extents.x * 2 + 3;
            pos.y = difficultyText.transform.localPosition.y;
            pos.z = difficultyText.transform.localPosition.z;
            difficultyText.transform.localPosition = pos;
            switch (dif)
            {
                case 0:
                    difficultyText.text = CTranslation.Instance.GetText("Difficulty.Easy");
                    break;
                case 1:
                    difficultyText.text = CTranslation.Instance.GetText("Difficulty.Medium");
                    break;
                case 2:
                    difficultyText.text = CTranslation.Instance.GetText("Difficulty.Hard");
                    break;
                case 3:
                    difficultyText.text = CTranslation.Instance.GetText("Difficulty.Quick");
                    break;
                case 4:
                    difficultyText.text = CTranslation.Instance.GetText("Difficulty.Long");
                    break;
            }
        }

        /// <summary>
        /// The manager's quest list must hold index ind. mi is looked up only if it is not already
        /// set, and spriteName keeps its previous value when no machine matches. The quest symbol
        /// shows only when the quest names one and questSymbols contains "machine{asset}_{name}".
        /// Returns the quest's type string to the caller.
        /// </summary>
        public string Init(QuestsMenuWindow qw, int ind)
        {
            inGameQuest = gm.quests.inGameQuestManager.InGameQuests[ind];
            inGameAssetNum = inGameQuest.AssetNumber;
            questWindow = qw;
            if (mi == null)
            {
                foreach (var machineEntry in gm.machinesInfo)
                {
                    if (machineEntry.Value.assetNum == inGameQuest.AssetNumber)
                    {
                        mi = machineEntry.Value;
                        break;
                    }
                }
            }
            if (mi != null)
            {
                spriteName = mi.homeSpriteName;
            }

            machineIcon.SetSprite(spriteName);

            var h = machineIcon.gameObject.GetComponent<Highlight>();
            StartCoroutine(StartRandomHighlight(h));

            var symbolName = inGameQuest.GetSpriteName();
            if (string.IsNullOrEmpty(symbolName))
            {
                symbolSprite.gameObject.SetActive(false);
            }
            else
            {   
                var questSpriteName = string.Format("machine{0}_{1}", inGameQuest.AssetNumber, symbolName);
                if (questSymbols.GetSpriteIdByName(questSpriteName) != -1)
                {
                    symbolSprite.SetSprite(questSymbols, questSpriteName);
                    symbolSprite.gameObject.SetActive(true);
                }
                else
                {
                    symbolSprite.gameObject.SetActive(false);
                }
                
            }
            SetDifficulty(inGameQuest.Difficulty);
            Refresh();

            StartTimer();
            return inGameQuest.QuestInfo.type;
        }

        /// <summary>
        /// Waits a random 0 to 1 second first, so rows set up in the same frame start their effect
        /// at different times.
        /// </summary>
        IEnumerator StartRandomHighlight(Highlight h)
        {
            yield return new WaitForSeconds(UnityEngine.Random.value);
            h.StartEffect(HighlightMode.upDown);
        }

        #region timer

        /// <summary>
        /// Does nothing without a quest and hides the timer for a finished one; otherwise any
        /// running countdown is stopped first, so only one TimeSet runs.
        /// </summary>
        void StartTimer()
        {
            if (inGameQuest == null)
            {
                return;
            }
            if (inGameQuest.IsDone())
            {
                timer.gameObject.Deactivate();
                return;
            }
            if (timeCoroutine == null)
            {
                timeCoroutine = StartCoroutine(TimeSet());
            }
            else
            {
                StopCoroutine(timeCoroutine);
                timeCoroutine = StartCoroutine(TimeSet());
            }
        }


        /// <summary>
        /// Reads EndTime once, after a frame, then updates the text every second. The null checks
        /// end the loop once ClaimReward or CloseQuest clears the quest; at zero or fewer seconds
        /// left, it closes the quest and stops.
        /// </summary>
        IEnumerator TimeSet()
        {
            yield return new WaitForEndOfFrame();
            if (inGameQuest == null)
            {
                yield break;
            }
            var endTime = inGameQuest.EndTime;

            while (true)
            {
                if (inGameQuest == null)
                {
                    yield break;
                }
                var diff = endTime.Subtract(Utils.Now());
                if (diff.TotalSeconds <= 0)
                {
                    CloseQuest();
                    yield break;
                }
                // Hours use the whole TotalHours, so spans over a day show more than 24, for
                // example 26:05:09.
                timer.text = string.Format("{0,2:00}:{1,2:00}:{2,2:00}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
                yield return new WaitForSeconds(1);
            }
        }


        /// <summary>
        /// Removes the expired quest from the manager, which also calls its ClearStats, and queues
        /// this row on the window for removal. The nulled field is what OnLanguageChanged and
        /// StartTimer test to treat the quest as gone.
        /// </summary>
        void CloseQuest()
        {
            timer.text = CTranslation.Instance.GetText("InGameQuests.Closed");
            timer.color = Color.black;
            gm.quests.inGameQuestManager.RemoveQuest(inGameQuest);
            questWindow.InGameQuestsToRemove.Add(this);
            inGameQuest = null;
        }

        #endregion

        #region quest

        /// <summary>
        /// Shows one of three layouts. Claimed: completed text and done icon, with no progress,
        /// claim button or rewards. Finished but unclaimed: claim button and rewards, quest symbol
        /// hidden, progress at claimedLevel - 1. Running: progress bar or claim button, chosen by
        /// comparing achievedLevel with claimedLevel. Afterwards it refreshes the download controls
        /// and restarts the timer.
        /// </summary>
        private void Refresh()
        {
            if (isClaimed)
            {
                progressGroup.SetActive(false);
                claimButton.gameObject.SetActive(false);
                completedText.Activate();
                doneIcon.Activate();
                rewards.Deactivate();
            }
            else if (inGameQuest.IsDone())
            {
                var value = inGameQuest.Value;
                progressGroup.SetActive(false);
                claimButton.gameObject.SetActive(true);
                if (symbolSprite.gameObject.activeSelf)
                {
                    symbolSprite.gameObject.SetActive(false);
                }
                completedText.Activate();
                doneIcon.Deactivate();
                rewards.Activate();
                SetToLevel(value, claimedLevel - 1);
            }
            else
            {
                var value = inGameQuest.Value;
                completedText.Deactivate();
                doneIcon.Deactivate();
                rewards.Activate();
                var showClaim = achievedLevel <= claimedLevel;
                progressGroup.SetActive(showClaim);
                claimButton.gameObject.SetActive(!showClaim);
                if (showClaim)
                {
                    SetToLevel(value, achievedLevel);
                }
                else
                {
                    SetToLevel(value, claimedLevel);
                }
            }
            RefreshInfo();
            StartTimer();
        }

        public void ClaimReward()
        {
            // Set first, so the final Refresh takes the claimed branch and never reads the quest
            // nulled below; StartTimer inside Refresh returns early on the null quest.
            isClaimed = true;
            ShowWinEffect(coins.transform.position);
            gm.IncActualCredits(actualReward);

            UserActions.Instance.LogAction(UserActions.UserAction.BONUS_GET, 1, actualReward);
            gm.quests.inGameQuestManager.RemoveQuest(inGameQuest);
            gm.quests.inGameQuestManager.DifficultyManager.ClaimDifficulty(gm);
            questWindow.InGameQuestsToRemove.Add(this);
            inGameQuest = null;
            questWindow.OnRewardClaimed();
            questWindow.RafreshTabsInfo();
            Refresh();
        }

        /// <summary>
        /// Spawns the effect as a child of this row, turned 180 degrees around Y and placed 2 units
        /// lower in z than the given position.
        /// </summary>
        public void ShowWinEffect(Vector3 pos)
        {
            GameObject fx = Instantiate(CFX_EffectPrefab);
            fx.transform.parent = gameObject.transform;
            fx.transform.rotation = Quaternion.identity;
            fx.transform.Rotate(0, 180, 0);
            pos.z = pos.z - 2;
            fx.transform.position = pos;
            fx = null;
        }

        #endregion

        public override void OnDestroy()
        {
            // Unsubscribes only while the translation singleton still exists, since it may already
            // be gone during teardown.
            if (!CTranslation.IsNull)
            {
                CTranslation.Instance.OnLanguageChanged -= OnLanguageChanged;
            }
            base.OnDestroy();
            questWindow = null;
            inGameQuest = null;
            CFX_EffectPrefab = null;
        }
    }
}
