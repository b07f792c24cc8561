/*
 * A singleton that keeps two translation tables: English, loaded in Init, and the current
 * language, loaded by SetLanguage or ChangeLanguage. GetText reads the current table and falls
 * back to English when that table has no entry, an empty one or one marked new. OnLanguageChanged
 * fires after each load so that listeners such as text components re-read their keys. The device
 * language, mapped to a code in Init, is used when SetLanguage gets null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO; 

namespace SolvoTix {
    [CSingleton(true)]
    public class CTranslation : CSingleton<CTranslation> {

        public enum TextShowModifier
        {
            none = 0,
            scale = 1,
            scaleToWidth = 2,
            scaleToParentSprite = 3,
        }

        /// <summary>
        /// Parsed per entry from the optional trailing "mode;value" field of a translation line.
        /// </summary>
        public struct ShowModifier {
            public TextShowModifier modifier;
            public  int value;
            public ShowModifier(TextShowModifier mod, int val) {
                modifier = mod;
                value = val;
            }
        }

        public event Action<CTranslation> OnLanguageChanged;

        private string systemLanguage;

        private CTranslationData defaultTranslationData = null;
        private CTranslationData translationData = null;

        /// <summary>
        /// Guards Init so repeated calls do not reload the English table.
        /// </summary>
        private bool inited = false;

        //container to get language we want
        public string CurrentLanguage { get; private set; }

        //current loaded font
        public string FontName {
            // Empty until SetLanguage has created a table.
            get {
                if (translationData == null) {
                    return string.Empty;
                }
                return translationData.CurrentFont;
            }
        }

        public string DefaultFontName {
            get {
                if (defaultTranslationData == null) {
                    return string.Empty;
                }
                return defaultTranslationData.CurrentFont;
            }
        }

        /// <summary>
        /// The system language is resolved before the default table loads.
        /// </summary>
        protected override void Init() {
            if(inited) {
                return;
            }
            inited = true;
            AssignLanguageFromSystem();
            defaultTranslationData = new CTranslationData();
            defaultTranslationData.Load("en");
        }

        /// <summary>
        /// Each call builds a fresh table. If no resource exists for the code, the table stays
        /// empty and every lookup falls back to English. Listeners are notified only after loading.
        /// </summary>
        public void SetLanguage(string lang) {

			CurrentLanguage = (lang != null) ? lang : systemLanguage;

            translationData = new CTranslationData();
            translationData.Load(CurrentLanguage);

			if (OnLanguageChanged != null) {
				OnLanguageChanged (this);
			}
        }

		/// <summary>
		/// The code names the resource "Localizations/&lt;code&gt;". Any unlisted language gives
		/// "en", and more than one system language can map to the same code.
		/// </summary>
		private void AssignLanguageFromSystem() {

			switch(Application.systemLanguage) {
				case SystemLanguage.Czech: {
					systemLanguage = "cs";
					break;
				}
				case SystemLanguage.Slovak: {
					systemLanguage = "cs";
					break;
				}
				case SystemLanguage.German: {
					systemLanguage = "de";
					break;
				}
				case SystemLanguage.Russian: {
					systemLanguage = "ru";
					break;
				}
				case SystemLanguage.Italian: {
					systemLanguage = "it";
					break;
				}
				case SystemLanguage.Spanish: {
					systemLanguage = "es";
					break;
				}
				case SystemLanguage.Portuguese: {
					systemLanguage = "pt";
					break;
				}
				case SystemLanguage.French: {
					systemLanguage = "fr";
					break;
				}
				case SystemLanguage.Chinese: {
					systemLanguage = "zh";
					break;
				}
				case SystemLanguage.Japanese: {
					systemLanguage = "jp";
					break;
				}
				case SystemLanguage.Vietnamese: {
					systemLanguage = "zh";
					break;
				}
				case SystemLanguage.Romanian: {
					systemLanguage = "ro";
					break;
				}
				case SystemLanguage.Hungarian: {
					systemLanguage = "hu";
					break;
				}
				case SystemLanguage.Polish: {
					systemLanguage = "pl";
					break;
				}
				default: {
					systemLanguage = "en";
					break;
				}
			}
		}

        /// <summary>
        /// Checks only the English table, so a key present just in the current language counts as
        /// missing here.
        /// </summary>
        public bool KeyExists(string key) {
            return defaultTranslationData.KeyExists(key);
        }

        public string GetText(string key) {
            //will return null in case of missing key or new value
            var txt = (translationData != null) ? translationData.GetText(key) : null;
            //tests for default value scenario
            if (string.IsNullOrEmpty(txt)) {
                txt = defaultTranslationData.GetText(key);
            }
            return txt;
        }

        /// <summary>
        /// No English fallback here: without a current table or the key, the result is false with
        /// none/0.
        /// </summary>
        public bool GetTextShowModifier(string key, out ShowModifier modifier) {
            modifier.modifier = TextShowModifier.none;
            modifier.value = 0;
            if(translationData != null && translationData.GetTextShowModififer(key, out modifier)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for an empty key or a key absent from English. For example, text "Score
        /// {0}" with args 5 gives "Score 5".
        /// </summary>
        public string GetText(string key, params object[] args) {
            if(string.IsNullOrEmpty(key)) {
                return null;
            }
            if (!KeyExists(key)) {
                return null;
            }
            var txt = GetText(key);
			return String.Format(txt, args);
        }

		/// <summary>
		/// Reuses the existing table, so SetLanguage must have run first. If the resource is
		/// missing, Load returns before parsing and the previous language's entries stay.
		/// </summary>
		public void ChangeLanguage(string lang) {

			CurrentLanguage = lang;

			translationData.Load(lang);

			if (OnLanguageChanged != null) {
				OnLanguageChanged (this);
			}
		}
			
        /// <summary>
        /// Each line of "Localizations/build" becomes one entry. A missing asset returns null
        /// rather than an empty list.
        /// </summary>
        public List<string> GetSuppotedLanguages() {

            List<string> langs = new List<string>();

            TextAsset txtAsset = Resources.Load<TextAsset>("Localizations/build");

            if (txtAsset == null)
            {
                return null;
            }
            string txt = txtAsset.text;

            using (StringReader reader = new StringReader(txt)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    langs.Add(line);
                }
            }

            return langs;
        }

        /// <summary>
        /// Dropping the event releases subscribers. Both tables are cleared before the base
        /// teardown runs.
        /// </summary>
        protected override void OnDestroy() {

			OnLanguageChanged = null;

            if (defaultTranslationData != null) {
                defaultTranslationData.Clear();
                defaultTranslationData = null;
            }
            if (translationData != null) {
                translationData.Clear();
                translationData = null;
            }

            base.OnDestroy();
        }
    }
}
