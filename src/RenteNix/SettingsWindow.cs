/*
 * Builds and runs the settings window. Start finds the home controller by tag, shows the
 * debug-only objects only in debug mode, writes the version line and lays out one clickable flag
 * per supported language. Clicking a flag switches the translation, stores the choice and moves
 * the highlight to that flag. The privacy-policy button is hooked on enable and unhooked on
 * disable. The other handlers open links by key through the game manager, share, or log and hide
 * the banner ad.
 */
using UnityEngine;
using System.Collections.Generic;
using SolvoTix;

namespace RenteNix
{
    public class SettingsWindow : Window
    {
        [Space( 10f )]
        public tk2dTextMesh debugText;
        public GameObject resetButton;
        public GameObject fcbShareButton;
        public GameObject fcbInviteButton;
        public GameObject testButton;
        public tk2dUIItem privacyPolicy;

        public GameObject languages;
        public tk2dSpriteCollectionData homeCollectionData;

        [Space( 10f )]
        public GameObject rateGroup;

        [Space( 10f )]
        public GameObject fcbGroup;

        [Space( 10f )]
        public tk2dTextMesh versionText;
        HomeController hc;
        int tctn;

        /// <summary>
        /// One highlight object per language flag, kept so that a click can hide all of them before
        /// showing its own.
        /// </summary>
        List<GameObject> languageHighlights = new List<GameObject>();

        void Start()
        {
            GameObject vs = GameObject.FindGameObjectWithTag("homeController");
            if (vs)
            {
                hc = vs.GetComponent<HomeController>();
            }
            Libs.Assert.IsAssigned(hc);            

            Libs.Assert.IsAssigned(debugText);
            // The debug text and the test, reset, share and invite buttons are visible only when
            // debug mode is on.
            debugText.SetActive(CScriptableSingleton<ConfigDebug>.Instance.debugMode);
            Libs.Assert.IsAssigned(testButton);
            testButton.SetActive(CScriptableSingleton<ConfigDebug>.Instance.debugMode);
            Libs.Assert.IsAssigned(resetButton);
            resetButton.SetActive(CScriptableSingleton<ConfigDebug>.Instance.debugMode);
            Libs.Assert.IsAssigned(fcbShareButton);
            fcbShareButton.SetActive(CScriptableSingleton<ConfigDebug>.Instance.debugMode);
            Libs.Assert.IsAssigned(fcbInviteButton);
            fcbInviteButton.SetActive(CScriptableSingleton<ConfigDebug>.Instance.debugMode);
            Libs.Assert.IsAssigned(rateGroup);
            Libs.Assert.IsAssigned(fcbGroup);
            Libs.Assert.IsAssigned(fcbLoginButton);
            Libs.Assert.IsAssigned(fcbLogoutButton);

            Libs.Assert.IsAssigned(versionText);
            string logic = gm.gameLogic.CurentLogic.ToString().ToLower();
            // The version reads as the bundle version, then the last character of the current
            // logic's lowercased name, then the last build id in parentheses.
            versionText.text = string.Format("{0}{1} ({2})", CScriptableSingleton<CVersionAsset>.Instance.BundleVersion, logic[logic.Length - 1], CScriptableSingleton<CVersionAsset>.Instance.LastBuildId);
  
           
            Libs.Assert.IsAssigned(privacyPolicy);
            Libs.Assert.IsAssigned(languages);
            Libs.Assert.IsAssigned(homeCollectionData);
            SetLanguages();
        }

        void SetLanguages()
        {
            // offset is half the number of languages, rounded down, and is the number of flags in
            // the first row.
            int offset = CSingleton<CTranslation>.Instance.GetSuppotedLanguages().Count / 2;
            int defX = 0;
            // Both branches give the same start, -(offset - 1) * 60, which centres a row of offset
            // flags 120 apart on zero: with 8 languages, offset is 4 and the row is at -180, -60,
            // 60, 180.
            if (offset % 2 == 0)
            {
                defX = -offset * 60 + 60;
            }
            else
            {
                defX = -(offset - 1) * 60;
            }

            int max = defX;

            bool firstPart = false;

            foreach (string lang in CSingleton<CTranslation>.Instance.GetSuppotedLanguages())
            {
                GameObject go = new GameObject(lang);
                go.transform.parent = languages.transform;
                go.transform.localPosition = Vector3.forward * -0.2f;
                go.transform.localPosition += Vector3.right * defX;
                if (firstPart)
                {
                    go.transform.localPosition += Vector3.down * 80;
                }
                defX += 120;

                // After offset flags, defX reaches max + offset * 120, so it goes back to the row
                // start and later flags drop 80 lower. With 5 languages, the first row holds 2
                // flags and the second holds 3, the last at 180.
                if (!firstPart && defX >= max + offset * 120)
                {
                    defX = max;
                    firstPart = true;
                }

                GameObject highlight = new GameObject("highlight");
                highlight.transform.parent = go.transform;
                highlight.transform.localPosition = Vector3.forward * 0.1f;

                tk2dSprite h = highlight.AddComponent<tk2dSprite>();
                h.SetSprite(homeCollectionData, "flagHighlight");
                h.scale = new Vector3(0.5f, 0.7f, 1f);

                // Only the current language's highlight starts active.
                if (CSingleton<CTranslation>.Instance.CurrentLanguage != lang)
                {
                    highlight.SetActive(false);
                }

                languageHighlights.Add(highlight);

                tk2dSprite s = go.AddComponent<tk2dSprite>();
                s.SetSprite(homeCollectionData, lang);
                // A box collider is added alongside the UI item so the flag can be clicked.
                go.AddComponent<BoxCollider>();
                tk2dUIItem item = go.AddComponent<tk2dUIItem>();

                // kod koristenja foreacha OnMouseUp metoda nije bacal error kod stiksanja ikonica
                string languageToChange = lang;
                item.OnClick += () =>
                {
                    CSingleton<CTranslation>.Instance.ChangeLanguage(languageToChange);
                    // The chosen language is saved in storage under "Language" as well as applied
                    // to the translation.
                    Storage.SetString("Language", languageToChange);

                    // All highlights are hidden, then the one captured for this flag is shown, so
                    // only the chosen flag stays highlighted.
                    foreach(GameObject hg in languageHighlights)
                    {
                        hg.SetActive(false);
                    }
                    highlight.SetActive(true);
                };
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Subscribed on enable and removed on disable, so repeated showings keep a single
            // handler.
            privacyPolicy.OnClick += OpenPrivacyPolicyUrl;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            privacyPolicy.OnClick -= OpenPrivacyPolicyUrl;
        }

        public override void FCBLogout()
        {
            base.FCBLogout();
            // After the base logout, the home controller's player info is refreshed so the home
            // screen matches the logged-out state.
            hc.SetPlayerInfo();
        }

        void OpenStoneHangeUrl()
        {
            gm.urls.OpenUrl("stonehenge");
        }

        void OpenPrivacyPolicyUrl()
        {
            gm.urls.OpenUrl("privacyPolicy");
        }

        void OpenHelpUrl()
        {
            gm.urls.OpenUrl("help");
        }

        void OpenRateUsUrl()
        {
            gm.OpenRateUs();
        }

        void FCBShareTest()
        {
            fcb.Share();
        }

        void TestFunction()
        {
            // Logs the tctn value and hides the banner through the AdManager singleton.
            Debug.Log("## TestFunction " + tctn);
            CSingleton<AdManager>.Instance.HideBanner();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            hc = null;
        }
    }
}
