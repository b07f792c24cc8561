/*
 * Drives one machine tile on the home screen. Init reads the machine's info and may clone a
 * level-progress object. RefreshInfo then sets the lock state, material, buttons, badges and
 * progress from the current level and the bundle status. A click on the tile or its play button
 * goes through LoadMachine, which either starts the bundle download flow or hands two callbacks to
 * the loading controller that tear down the home objects and load the game scene. The download
 * coroutine checks the response headers, writes the bundle to disk, marks it downloaded and
 * refreshes the tile, while a failure restores the download button and shows an error dialog.
 */
using SolvoTix;
using Libs;
using UnityEngine;
using System;
using System.Collections;

namespace RenteNix
{
    public class MachineIcon : MonoBehaviourGM
    {
        [Space(10)]
        public tk2dSprite iconSprite;

        [Space(10)]
        public tk2dUIItem playButton;
        public GameObject lockBG;
        public tk2dTextMesh unlockText;
        [Space(10)]
        public GameObject newIcon;
        public GameObject popular;
        [Space(10)]
        public tk2dUIItem infoButton;
        public tk2dSprite infoButtonNormal;
        public tk2dSprite infoButtonActive;

        [Space(10)]
        public GameObject levelProgressArrow;

        [Space(10)]
        public tk2dUIItem downloadButton;
        public tk2dSprite downloadButtonNormal;
        public tk2dSprite downloadButtonActive;
        public ProgressBar downloadProgress;
        /// <summary>
        /// Set by RefreshInfo; LoadMachine refuses to load a locked machine unless checkUnlocked is
        /// false, and it picks gold or locked button sprites.
        /// </summary>
        private bool unlocked = false;
        private tk2dUIItem uiItem;
        /// <summary>
        /// Stays null until the first RefreshInfo with a non-empty effect name, so it also marks
        /// that the effect was already instantiated and later refreshes add no second copy.
        /// </summary>
        private GameObject iconEffectPrefab = null;
        private string iconEffectName;
        private bool comingSoon = false;
        private LoadingController loading;
        [Space(10)]
        public string spriteName;
        public MachineInfo machineInfo
        {
            get { return mi; }
        }
        private MachineInfo mi;
        [Space(10)]
        public Material normalMaterial;
        public Material grayMaterial;
        [Space(10)]
        public GameObject CFXM_starPrefab;
        public Highlight highlight = null;
        /// <summary>
        /// Guards DoLoadMachine so this tile requests the scene load at most once.
        /// </summary>
        private bool loadingMachine = false;
        public int AssetNumber
        {
            get { return assetNumber; }
        }
        /// <summary>
        /// Start of the range passed to levelProgress.Init, with mi.unlockLevel as the end.
        /// </summary>
        private int prevUnlockLevel = 0;
        private Windows windows;
        public LevelProgress levelProgress;
        /// <summary>
        /// Set only when a tournament-mode click hits the download button of the tournament
        /// machine, so a successful download then loads that machine.
        /// </summary>
        private bool loadAfterDownload = false;
        private int machineNumber;
        private int assetNumber;
        /// <summary>
        /// Becomes true only in the animated branch of the level-progress setup; until then every
        /// RefreshInfo reruns that setup.
        /// </summary>
        private bool inited = false;
        /// <summary>
        /// Runs after Awake and OnEnable, so by then the references that handlers and RefreshInfo
        /// use are checked; the download progress stays hidden until a download begins.
        /// </summary>
        void Start()
        {
            Libs.Assert.IsAssigned(iconSprite);
            Libs.Assert.IsAssigned(playButton);
            Libs.Assert.IsAssigned(lockBG);
            Libs.Assert.IsAssigned(infoButton);
            Libs.Assert.IsAssigned(unlockText);
            Libs.Assert.IsAssigned(popular);
            Libs.Assert.IsAssigned(infoButton);
            Libs.Assert.IsAssigned(infoButtonNormal);
            Libs.Assert.IsAssigned(infoButtonActive);
            Libs.Assert.IsAssigned(downloadButton);
            Libs.Assert.IsAssigned(downloadProgress);
            Libs.Assert.IsAssigned(downloadButtonNormal);
            Libs.Assert.IsAssigned(downloadButtonActive);
            Libs.Assert.IsAssigned(CFXM_starPrefab);

            highlight = gameObject.GetComponent<Highlight>();
            Libs.Assert.IsAssigned(highlight);

            downloadProgress.gameObject.SetActive(false);
        }

        void Awake()
        {
            // Found by name, so an object called loadingController must already exist when this
            // tile wakes.
            GameObject go = GameObject.Find("loadingController");
            Libs.Assert.IsAssigned(go);
            loading = go.GetComponent<LoadingController>();
            Libs.Assert.IsAssigned(loading);

            uiItem = gameObject.GetComponent<tk2dUIItem>();
            // The tile's own click handler is subscribed once for the object's lifetime, unlike
            // the button handlers that follow the enabled state.
            uiItem.OnClick += PlayClick;

            windows = Utils.GetComponentFromObject<Windows>("windows");
            Libs.Assert.IsAssigned(windows);

            Libs.Assert.IsAssigned(normalMaterial);
            Libs.Assert.IsAssigned(grayMaterial);
        }

        /// <summary>
        /// Each handler added here is removed in OnDisable, so a re-enabled tile still has one
        /// subscription per button.
        /// </summary>
        void OnEnable()
        {
            gm.FontObserver.RegisterText(unlockText);
            playButton.OnClick += PlayClick;
            infoButton.OnClick += ShowMachineInfo;
            downloadButton.OnClick += DownloadMachineBundle;
        }

        void OnDisable()
        {
            // During teardown the GameManager singleton may already be gone, so the font is
            // unregistered only while it exists.
            if (!CSingleton<GameManager>.IsNull)
            {
                gm.FontObserver.UnregisterText(unlockText);
            }
            playButton.OnClick -= PlayClick;
            infoButton.OnClick -= ShowMachineInfo;
            downloadButton.OnClick -= DownloadMachineBundle;
        }

        /// <summary>
        /// Must run before any click, because it sets mi and the numbers every other method uses. A
        /// null world, or one without a levelProgress template, leaves levelProgress null, and
        /// RefreshInfo then skips the progress setup.
        /// </summary>
        public void Init(int machNumber, int prevUnlockLvl, World world)
        {
            machineNumber = machNumber;
            mi = gm.GetMachineInfo(machineNumber);
            spriteName = mi.homeSpriteName;
            iconEffectName = mi.iconEffectName;
            assetNumber = mi.assetNum;
            prevUnlockLevel = prevUnlockLvl;

            if (world && world.levelProgress)
            {
                levelProgress = Instantiate(world.levelProgress);
                levelProgress.SetParent(gameObject);
                levelProgress.transform.localPosition = Vector3.zero;
            }
            RefreshInfo();
        }

        public void RefreshInfo()
        {
            unlockText.text = CTranslation.Instance.GetText("Base.Level") + " " + Utils.GetNumber(mi.unlockLevel, 9);
            downloadProgress.gameObject.SetActive(false);
            // && binds tighter than ||, so the debug flag unlocks every machine outright.
            // Otherwise a machine still queued in machinesToAnimate stays locked even after its
            // level is reached: level 10, unlockLevel 8, queued, debug off gives false.
            unlocked = gm.ActualLevel >= mi.unlockLevel && !GameManagerStatics.machinesToAnimate.Contains(machineNumber) || CScriptableSingleton<ConfigDebug>.Instance.allAutomatUnlocked;
            int lastUnlockedMachineNumber = gm.GetMachineByLevel(gm.ActualLevel);
            // Only the tile whose machine matches the current level gets this tag.
            if (machineNumber == lastUnlockedMachineNumber)
            {
                infoButton.tag = "home_machine_info";
            }

            comingSoon = mi.comingSoon;

            // Only machines 1 and 2 get play-button tags; any other machine keeps its existing
            // tag.
            switch (machineNumber)
            {
                case 1:
                    playButton.tag = "home_play_machine_1";
                    break;

                case 2:
                    playButton.tag = "home_play_machine_2";
                    break;
            }

            if (!uiItem)
            {
                uiItem = gameObject.GetComponent<tk2dUIItem>();
            }

            // The tile click stays enabled only for unlocked machines that are neither queued for
            // animation nor marked coming soon.
            uiItem.enabled = unlocked;

            if (GameManagerStatics.machinesToAnimate.Contains(machineNumber))
            {
                uiItem.enabled = false;
            }

            if (comingSoon)
            {
                uiItem.enabled = false;
            }

            iconSprite.SetSprite(spriteName);
            // Gray only when the machine is locked and not coming soon. For example, locked and
            // coming soon gives the normal material.
            iconSprite.GetComponent<Renderer>().material = !unlocked && !comingSoon ? grayMaterial : normalMaterial;

            GameObject iconEffectInst;

            // The effect instance is created on the first call only and parented to the tile; the
            // calls after a download keep it.
            if (iconEffectName != string.Empty && iconEffectPrefab == null)
            {
                iconEffectPrefab = (GameObject)Resources.Load(iconEffectName);
                iconEffectInst = Instantiate(iconEffectPrefab);

                iconEffectInst.transform.parent = transform;
                iconEffectInst.transform.localPosition = iconEffectPrefab.transform.localPosition;
                iconEffectInst.transform.rotation = iconEffectPrefab.transform.rotation;
            }

            // A coming-soon tile shows neither the play button, the lock background nor the info
            // button.
            playButton.gameObject.SetActive(unlocked && !comingSoon);
            lockBG.gameObject.SetActive(!unlocked && !comingSoon);
            InitInfoButton(!comingSoon, unlocked);

            bool downloadNecessary = false;

            // For a bundled machine, the download button shows while the bundle is missing and the
            // machine isn't coming soon. It is gold when unlocked, and the play button is disabled
            // meanwhile. Machines without a bundle never show the button.
            if (mi.bundle)
            {
                bool downloaded = gm.bundle.IsMachineDownloaded(mi);
                downloadNecessary = !downloaded && !comingSoon;
                InitDownloadButton(downloadNecessary, unlocked);

                if (downloadNecessary)
                {
                    playButton.enabled = false;
                }
            }
            else
            {
                downloadButton.gameObject.SetActive(false);
            }

            // Only hides the play button when a download is needed; it never re-shows one hidden
            // above.
            playButton.gameObject.SetActive(!downloadNecessary && playButton.gameObject.activeSelf);

            // A machine that isn't popular loses the badge object entirely rather than having it
            // hidden.
            if (!mi.popular)
            {
                Destroy(popular);
            }

            if (levelProgress)
            {
                WorldInfo wi = gm.worlds[mi.world];

                // The first machine of its world gets no progress object; clearing the reference
                // makes later refreshes skip this block.
                if (machineNumber == wi.firstMachine)
                {
                    Destroy(levelProgress.gameObject);
                    levelProgress = null;
                }
                else if (!inited)
                {
                    levelProgress.levelProgressArrow = levelProgressArrow;

                    if (GameManagerStatics.machinesToAnimate.Contains(machineNumber))
                    {
                        // The third argument is true for even machine numbers, e.g. machine 4
                        // gives true and machine 5 gives false.
                        levelProgress.Init(prevUnlockLevel, mi.unlockLevel, machineNumber % 2 == 0);

                        // Of the queued machines, only the one at the head of the queue resets via
                        // ResetPointsAsFirst.
                        if (GameManagerStatics.machinesToAnimate[0] == machineNumber)
                        {
                            levelProgress.ResetPointsAsFirst(machineNumber);
                        }
                        else
                        {
                            levelProgress.ResetPoints();
                        }

                        inited = true;
                    }
                    else
                    {
                        levelProgress.Init(prevUnlockLevel, mi.unlockLevel, machineNumber % 2 == 0);
                    }

                    levelProgress.gameObject.SetLocalPositionX(-180f);
                    levelProgress.gameObject.SetLocalPositionZ(0.2f);
                    levelProgress.gameObject.Activate();
                }
            }

            if (newIcon)
            {
                // check isnew status
                string isNewKey = string.Format("machine{0}_isNew", machineNumber);
                // Key per machine, e.g. machine 3 reads "machine3_isNew". A missing key defaults
                // to 1, so the badge shows until another value is stored.
                int isNew = Storage.GetInt(isNewKey, 1); // show on default

                // Machine 1 never shows the badge, nor does a locked, coming-soon or not yet
                // downloaded machine.
                newIcon.SetActive(isNew == 1 && unlocked && machineNumber != 1 && !comingSoon && !downloadNecessary);
                if (newIcon.activeSelf)
                {
                    // A repeat count of -1 loops the punch scale without end.
                    LeanTween.scale(newIcon, new Vector3(0.1f, 0.1f, 1f), 1f).setEase(LeanTweenType.punch).setRepeat(-1);
                }
            }
        }

        public void AdjustLevelProgressToBonus()
        {
            if (levelProgress)
            {
                // Moves by a fixed 360 units on each call, so repeated calls add up.
                levelProgress.transform.Translate(-360f, 0f, 0f);
            }
        }

        void PlayClick()
        {
            LoadMachine();
        }

        /// <summary>
        /// Checks run in order. A visible, enabled download button turns the click into the
        /// download flow. A running download blocks. A locked machine blocks unless checkUnlocked
        /// is false. Sliding tiles block. Only then is the tournament cleared for a non-tournament
        /// machine and the loading screen shown.
        /// </summary>
        public void LoadMachine(bool checkUnlocked = true)
        {
            if (downloadButton.gameObject.activeSelf && downloadButton.enabled)
            {
                if (gm.TournamentMode && assetNumber == GameManagerStatics.tournamentMachineId)
                {
                    loadAfterDownload = true;
                }
                DownloadMachineBundle();
                return;
            }

            if (downloadProgress.gameObject.activeSelf)
            {
                return;
            }

            if (checkUnlocked && !unlocked)
            {
                return;
            }

            if (HomeController.slidingMachines)
            {
                return;
            }

            if (assetNumber != GameManagerStatics.tournamentMachineId)
            {
                gm.ClearTournament();
            }

            loading.Show(true, DoDestroyHome, DoLoadMachine);
        }

        /// <summary>
        /// Destroys the home-screen root objects looked up by name, skipping any that are not
        /// found.
        /// </summary>
        void DoDestroyHome()
        {
            GameObject tmp = GameObject.Find("bg");
            if (tmp)
            {
                Destroy(tmp);
                tmp = null;
            }

            tmp = GameObject.Find("machines");
            if (tmp)
            {
                Destroy(tmp);
                tmp = null;
            }

            tmp = GameObject.Find("windows");
            if (tmp)
            {
                Destroy(tmp);
                tmp = null;
            }

            tmp = GameObject.Find("homeController");

            if (tmp)
            {
                Destroy(tmp);
                tmp = null;
            }
        }

        void DoLoadMachine()
        {
            if (loadingMachine)
            {
                return;
            }
            loadingMachine = true;

            // Publishes the machine number through the shared static before the scene named
            // loadergame is loaded.
            GameManagerStatics.machineToLoad = machineNumber;
            Application.LoadLevel("loadergame");
        }

        /// <summary>
        /// goldSprite picks the unlocked sprite pair; otherwise the locked pair is used.
        /// </summary>
        void InitInfoButton(bool show, bool goldSprite)
        {
            infoButton.gameObject.SetActive(show);

            if (show)
            {
                infoButtonNormal.SetSprite(goldSprite ? "infoBtn03" : "infoBtn07");
                infoButtonActive.SetSprite(goldSprite ? "infoBtn04" : "infoBtn08");
            }
        }

        void InitDownloadButton(bool show, bool goldSprite)
        {
            downloadButton.gameObject.SetActive(show);

            if (show)
            {
                downloadButtonNormal.SetSprite(goldSprite ? "DownloadBtn" : "DownloadBtnLock");
                downloadButtonActive.SetSprite(goldSprite ? "DownloadBtn01" : "DownloadBtnLock01");
            }
        }

        void ShowMachineInfo()
        {
            // The info window reads machineToLoad when it is shown, so the number must be set
            // before ShowWindow.
            GameManagerStatics.machineToLoad = machineNumber;
            windows.ShowWindow(
                WindowType.machineInfo,
                null,
                null,
                infoButton.gameObject);
        }

        /// <summary>
        /// The download button stays disabled while the dialog is open. OK starts the download
        /// coroutine, and Cancel re-enables the button and clears the tournament.
        /// </summary>
        void DownloadMachineBundle()
        {
            downloadButton.enabled = false;

            Window w = windows.GetWindowReferenceObject(WindowType.dialog);
            DialogVindow newVindow = w.GetComponent<DialogVindow>();
            string downloadMessage = mi.name + " " + CTranslation.Instance.GetText("Base.MachineWillBeDownloaded");
            newVindow.InitDialog(CTranslation.Instance.GetText("Base.DownloadRequired"), downloadMessage, DialogVindow.DialogVindowMode.okCancel, StartDownload, CancelDownload, true);
            windows.ShowWindow(WindowType.dialog, null, null, null);

            newVindow = null;
            w = null;
        }

        void StartDownload()
        {
            StartCoroutine(DownloadBundle());
        }

        void CancelDownload()
        {
            downloadButton.enabled = true;
            gm.ClearTournament();
        }

        /// <summary>
        /// Runs as a coroutine and updates the progress bar once per fixed step until the request
        /// finishes.
        /// </summary>
        IEnumerator DownloadBundle()
        {
            string bundleUrl = gm.bundle.GetMachineUrlForDownload(mi);

            {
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

                    // Success needs a CONTENT-LENGTH header equal to the bytes received and a
                    // CONTENT-TYPE of exactly application/octet-stream. A response without
                    // headers, or missing either one, fails. Example: a header of 1048576 with
                    // 1048575 bytes received fails.
                    if (www.responseHeaders.Count > 0)
                    {
                        if (www.responseHeaders.ContainsKey("CONTENT-LENGTH") && int.TryParse(www.responseHeaders["CONTENT-LENGTH"], out checkBytes))
                        {
                            statusOK = checkBytes == www.bytesDownloaded;
                        }

                        if (statusOK)
                        {
                            bool contentTypeOK = false;
                            if (www.responseHeaders.ContainsKey("CONTENT-TYPE"))
                            {
                                contentTypeOK = www.responseHeaders["CONTENT-TYPE"] == "application/octet-stream";
                            }

                            statusOK = contentTypeOK;
                        }
                    }

                    if (www.error == null && statusOK)
                    {
                        string localFileName = gm.bundle.GetMachineLocalFileName(mi);

                        try
                        {
                            // The bundle is written before it is marked downloaded, so RefreshInfo
                            // then sees it as present and hides the download button.
                            System.IO.File.WriteAllBytes(localFileName, www.bytes);

                            gm.bundle.SetMachineToDownloaded(mi);
                            RefreshInfo();

                            downloadButton.gameObject.SetActive(false);
                            downloadProgress.gameObject.SetActive(false);
                            playButton.enabled = true;

                            downloadOK = true;
                        }
                        catch (Exception e)
                        {
                            // A failure to write the file or to mark it downloaded is handled the
                            // same way as a failed request.
                            DownloadError();
                            Debug.LogError("## bundle error saving: " + e.Message);
                        }
                    }
                    else
                    {
                        DownloadError();
                        Debug.LogError("## WWW ERROR bundle download: " + bundleUrl + "   -> status: " + statusString + "  " + www.error);
                    }

                    www.Dispose();
                }

                // Loads automatically only on success in tournament mode, and only after a click
                // on the tournament machine set loadAfterDownload.
                if (gm.TournamentMode)
                {
                    if (downloadOK && loadAfterDownload)
                    {
                        LoadMachine();
                    }
                }
            }

            // Runs after both success and failure.
            gm.UnloadAssets();
        }

        void DownloadError()
        {
            // RefreshInfo runs first, and the lines after it then force the download button
            // visible and enabled again so the user can retry.
            RefreshInfo();
            if (gm.TournamentMode && GameManagerStatics.tournamentMachineId == assetNumber)
            {
                gm.ClearTournament();
            }

            downloadButton.gameObject.SetActive(true);
            downloadButton.enabled = true;
            downloadProgress.gameObject.SetActive(false);

            Window w = windows.GetWindowReferenceObject(WindowType.dialog);
            DialogVindow newVindow = w.GetComponent<DialogVindow>();
            string downloadMessage = CTranslation.Instance.GetText("Base.UnableToDownload", mi.name);
            newVindow.InitDialog(CTranslation.Instance.GetText("Base.ConnectionError"), downloadMessage, DialogVindow.DialogVindowMode.ok, null, null, true);
            windows.ShowWindow(WindowType.dialog, null, null, null);

            newVindow = null;
            w = null;
        }

        /// <summary>
        /// Clears the references this tile held, after the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            loading = null;
            uiItem = null;
            mi = null;
            windows = null;
            levelProgressArrow = null;
            iconSprite = null;
            playButton = null;
            lockBG = null;
            infoButton = null;
            unlockText = null;
            popular = null;
            infoButton = null;
            infoButtonNormal = null;
            infoButtonActive = null;
            iconSprite = null;
            levelProgress = null;
            newIcon = null;
            levelProgressArrow = null;
            normalMaterial = null;
            grayMaterial = null;
        }
    }
}
