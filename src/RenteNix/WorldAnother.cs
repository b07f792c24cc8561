/*
 * Controls a button that leads to another world and handles downloading that world's asset bundle.
 * Awake resolves the target WorldInfo from gotoWorldIndex. With gotoSpecific set, a press confirms
 * a jump to that exact world through a GoToWorldWindow; otherwise it steps to the next or previous
 * world through the home controller. While the bundle is missing, a press downloads it instead,
 * and the BundleDownloader callbacks drive the progress bar, the button states and the downloaded
 * flag.
 */
#region Header

using UnityEngine;
using Libs;
using SolvoTix;

#endregion Header

namespace RenteNix
{
    public class WorldAnother : MonoBehaviourGM
    {
#region Inspector

        [Space(10)]
        public World world;
        [Space(10)]
        public int gotoWorldIndex;
        public bool gotoSpecific;
        [Space(10)]
        public tk2dUIItem anotherWorldButton;

        [Space(10)]
        public tk2dUIItem downloadButton;

        public ProgressBar progressBar;

#endregion Inspector

        protected HomeController homeController;
        private Windows windows;
        private BundleDownloader bundleDownloader;
        /// <summary>
        /// Direction for GoToAnotherWorld: true moves to the next world and false to the previous
        /// one.
        /// </summary>
        public bool gotoNext = true;

        private GoToWorldWindow goToWorldWindow;
        /// <summary>
        /// Confirmation window used only by GoToSpecificWorld; if none is set, that path does
        /// nothing once the bundle is present.
        /// </summary>
        public GoToWorldWindow GotoWorldWindow
        {
            set
            {
                goToWorldWindow = value;
            }

            get
            {
                return goToWorldWindow;
            }
        }

        private WorldInfo nextWorldInfo;

#region Unity

        protected void Awake()
        {
            // A specific-world link does not need a world reference, so the assert is skipped for
            // it.
            if (!gotoSpecific)
            {
                Assert.IsAssigned(world);
            }

            Assert.IsAssigned(anotherWorldButton);
            Assert.IsAssigned(downloadButton);
            Assert.IsAssigned(progressBar);

            homeController = Utils.FindComponentByObjectTag<HomeController>("homeController");
            Assert.IsAssigned(homeController);

            windows = Utils.FindComponentByObjectTag<Windows>("windows");
            Assert.IsAssigned(windows);

            bundleDownloader = GetComponent<BundleDownloader>();
            Assert.IsAssigned(bundleDownloader);

            // Indexes gm.worlds directly, so gotoWorldIndex must be a valid index into that list.
            nextWorldInfo = gm.worlds[gotoWorldIndex];
        }

        protected void Start()
        {
            // is downloaded?
            bool enabled = !IsDownloaded();
            // The download button is visible and clickable only while the target world's bundle is
            // missing.
            downloadButton.gameObject.SetActive(enabled);
            downloadButton.enabled = enabled;
            

            progressBar.Deactivate();
        }

        //---------------------
        private void OnEnable()
        {
            // Specific mode downloads without a confirmation dialog; the other mode asks first
            // through DownloadWorldBundle.
            if(gotoSpecific)
            {
                anotherWorldButton.OnClick += GoToSpecificWorld;
                downloadButton.OnClick += StartDownload;
            }
            else
            {
                anotherWorldButton.OnClick += GoToAnotherWorld;
                downloadButton.OnClick += DownloadWorldBundle;
            }
        }

        private void OnDisable()
        {
            if (gotoSpecific)
            {
                anotherWorldButton.OnClick -= GoToSpecificWorld;
                downloadButton.OnClick -= StartDownload;
            }
            else
            {
                anotherWorldButton.OnClick -= GoToAnotherWorld;
                downloadButton.OnClick -= DownloadWorldBundle;
            }
        }

        //---------
        // world
        //---------
        private void GoToSpecificWorld()
        {
            // Presses are ignored while the home machines are sliding.
            if (HomeController.slidingMachines)
            {
                return;
            }

            if (!IsDownloaded())
            {
                StartDownload(); return;
            }

            if (goToWorldWindow)
            {
                goToWorldWindow.ShowWindow(false, GoToWorldWithThisIndex);
            }
        }

        private void GoToWorldWithThisIndex()
        {
            homeController.GoToSpecificWorld(gotoWorldIndex);
        }

        private void GoToAnotherWorld()
        {
            if (HomeController.slidingMachines)
            {
                return;
            }

            if (!IsDownloaded())
            {
                DownloadWorldBundle(); return;
            }
            
            if (gotoNext)
            {
                homeController.GoToNextWorld();
            }
            else
            {
                homeController.GoToPrevWorld();
            }
        }

        #endregion Unity

        //------
        //  Dowload
        //------

        public void DownloadWorldBundle()
        {
            // Builds an OK/Cancel dialog naming the world; OK starts the download and Cancel runs
            // the empty CancelDownload.
            Window dialogWindow = windows.GetWindowReferenceObject(WindowType.dialog);
            DialogVindow dialog = dialogWindow.GetComponent<DialogVindow>();

            string mes = CSingleton<CTranslation>.Instance.GetText("Base.AssetsWorld", gotoWorldIndex);

            dialog.InitDialog(CSingleton<CTranslation>.Instance.GetText("Base.DownloadRequired"),
                mes,
                DialogVindow.DialogVindowMode.okCancel,
                StartDownload,
                CancelDownload,
                true);

            windows.ShowWindow(WindowType.dialog);
        }

        private void StartDownload()
        {
            if (nextWorldInfo == null)
            {
                return;
            }

            // Both buttons are disabled for the whole download; OnDownloadEnd re-enables them.
            downloadButton.enabled = false;
            anotherWorldButton.enabled = false;

            // The URL and the local file path both come from the bundle manager for the target
            // world.
            string url = gm.bundle.GetWorldUrlForDownload(nextWorldInfo);
            string bundlePath = gm.bundle.GetWorldLocalFileName(nextWorldInfo);

            bundleDownloader.DownloadBundle(url, bundlePath, OnDownloadStart, OnDownloadProgress, OnDownloadEnd);
        }

        private void CancelDownload()
        {
            // noop
        }

#region Callbacks

        public void OnDownloadStart()
        {
            downloadButton.enabled = false;
            progressBar.SetProgress(0);
            progressBar.Activate();
        }

        public void OnDownloadProgress(float pr)
        {
            progressBar.SetProgress(pr);
        }

        public void OnDownloadEnd(bool succ)
        {
            // The travel button is re-enabled whatever the outcome. On success the download button
            // disappears and the world is marked as downloaded; on failure the download button is
            // re-enabled and a connection error dialog names the world.
            progressBar.Deactivate();
            anotherWorldButton.enabled = true;

            if (succ)
            {
                downloadButton.gameObject.Deactivate();
                gm.bundle.SetWorldToDownloaded(nextWorldInfo);
            }
            else
            {
                downloadButton.enabled = true;
                Window dialogWindow = windows.GetWindowReferenceObject(WindowType.dialog);
                DialogVindow dialog = dialogWindow.GetComponent<DialogVindow>();

                string mes = CSingleton<CTranslation>.Instance.GetText("Base.UnableToDownload",
                        CSingleton<CTranslation>.Instance.GetText("Base.World") + " " + gotoWorldIndex);

                dialog.InitDialog(CSingleton<CTranslation>.Instance.GetText("Base.ConnectionError"),
                    mes,
                    DialogVindow.DialogVindowMode.ok, null, null, true);

                windows.ShowWindow(WindowType.dialog);
            }
        }

#endregion Callbacks

        public bool IsDownloaded()
        {
            if (nextWorldInfo == null)
            {
                return false;
            }

            // A world without a bundle counts as downloaded; otherwise the bundle manager decides.
            return !nextWorldInfo.bundle ||
                gm.bundle.IsWorldDownloaded(nextWorldInfo);
        }

        public void ShowDisabledState()
        {
            //arrow
            tk2dSprite sprite = null;
            // Searches only the button's direct children for one named downArrow and takes its
            // sprite.
            Transform t = anotherWorldButton.transform;
            for (int j = 0; j < t.childCount; j++)
            {
                if (t.GetChild(j).gameObject.name == "downArrow")
                {
                    sprite = t.GetChild(j).gameObject.GetComponent<tk2dSprite>();
                    break;
                }
            }

            if (sprite != null)
            {
                int spriteId = sprite.Collection.GetSpriteIdByName("arrow_disabled");
                // Applies the disabled arrow and activates the arrow object only when the lookup
                // returns a nonzero id.
                if (spriteId != 0)
                {
                    sprite.gameObject.SetActive(true);
                    sprite.SetSprite(spriteId);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            homeController = null;
            windows = null;
            bundleDownloader = null;
        }
    }
}
