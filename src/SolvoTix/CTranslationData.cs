using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO; 
using System.Linq;
using System.Text.RegularExpressions;

namespace SolvoTix 
{
    public class CTranslationData
    {
        //storage for localization
        private Dictionary<string, TranslationValue> data = new Dictionary<string, TranslationValue>();

        public enum TranslationFlags {
            /// <summary>
            /// none is 1, not 0, so a new TranslationValue starts with flag 0, and isNew is tested
            /// bitwise.
            /// </summary>
            none = 1,
            isNew = 2, //in case of "<new>" word as translation
        }

        public struct TranslationValue {
            public string text;
            public TranslationFlags flag;
            public CTranslation.ShowModifier showModifier;
        }

        //current loaded language
        private string currentLang = "en";
        public string CurrentFont { get { return currentFont; } }
        private string currentFont = string.Empty;

        public CTranslationData() { }
        public CTranslationData(string lang) {
            Load(lang);
        }

        public void Load(string lang) {
            currentLang = lang;
            TextAsset txtAsset = Resources.Load<TextAsset>("Localizations/" + lang);
            //undetermined localization, by default, english
            if (txtAsset == null) {
                // A missing resource leaves the previous data and font in place.
                return;
            }
            string txt = txtAsset.text;
            Parse(txt);
            txtAsset = null;
        }

        void Parse(string txt) {

            //clear data
            data.Clear();
            /*
             * so, we use regex for internal language resource, structured like that
             * "key":"comment":"value" - simple translation
             * "key":"comment":"value":"1;1" - more detailed translation to scale, or scale to witdh, etc
             * 
             * comment is here to make the translation file easier to maitain, user as
             * a helpful text that explains the purpose of this translation
             
             * parsing regex and line reader
             */

			Regex reg = new Regex("^\"(?<key>[^\"]+)\":\"(?<comment>[^\"]*)\":\"(?<value>[^\"]+)\"(:\"(?<showModifier>[^\"]*)\")*$");
            Regex regSettings = new Regex("^Font:\"(?<fontName>[^\"]*)\"$");

            bool foundSettings = false;

            using (StringReader reader = new StringReader(txt)) {
				string line;
				// Each line is matched against the entry pattern first, and only before any Font
				// line is found is the settings pattern also tried.
				while ( (line = reader.ReadLine()) != null ) {
					//we test the regex on every line in resource file
					var m = reg.Match(line);
					//and read possible localization language settings from a first line,
					//like Font:TargetFont
					if (!foundSettings) {
						var settingsMatch = regSettings.Match(line);
						if (settingsMatch.Success) {
							currentFont = settingsMatch.Groups["fontName"].Value;
							foundSettings = true;
							continue;
						}
					}

					if (m.Success) {

						var entry = new TranslationValue();

						entry.text = m.Groups["value"].Value;
						// A literal backslash-n in the file becomes a real newline.
						entry.text = entry.text.Replace("\\n", "\n");

                        //texts with <new> word marks an untranslated text
                        if (entry.text.IndexOf("<new>") != -1) {
                            entry.flag |= TranslationFlags.isNew;
                        }

						var showModifier = m.Groups["showModifier"].Value;
                        entry.showModifier = new CTranslation.ShowModifier(CTranslation.TextShowModifier.none, 0);
						if (!string.IsNullOrEmpty(showModifier)) {
							// Format "mode;value". For "2;40" the mode is scaleToWidth and the
							// value is 40. A value is read only when there are exactly two parts,
							// and numbers that fail to parse are left at 0.
							string[] mods = showModifier.Split(new char[] {';'});
							if (mods.Length >= 1) {
								int val = 0;
								if (int.TryParse(mods[0], out val)) {
                                    entry.showModifier.modifier = (CTranslation.TextShowModifier)val;
								}
							}
							if (mods.Length == 2) {
								int val = 0;
								if (int.TryParse(mods[1], out val)) {
                                    entry.showModifier.value = val;
                                }
							}
						}

						//adding to storage; a key on a second line keeps the later text
                        data[m.Groups["key"].Value] = entry;
					}
					m = null;
				}
			}
            reg = null;
        }

        public bool KeyExists(string key) {
            if (string.IsNullOrEmpty(key)) {
                return false;
            }
            return data.ContainsKey(key);
        }

        public bool GetTextShowModififer(string key, out CTranslation.ShowModifier modifier) {
            modifier.modifier = CTranslation.TextShowModifier.none;
            modifier.value = 0;
            if (string.IsNullOrEmpty(key)) {
                return false;
            }
            //test if key is valid
            if (!KeyExists(key)) {
                return false;
            }
            modifier = data[key].showModifier;
            return true;
        }

        //public accessor to get localized text
        public string GetText(string key) {
            //test if key is valid
            if (!KeyExists(key)) {
                return null;
            }
            //return null if we found "<new>" in translation
            if (HasFlag(key, TranslationFlags.isNew)) {
                return null;
            }
            return data[key].text;
        }

        bool HasFlag(string key, TranslationFlags flag) {
            if (!KeyExists(key)) {
                return false;
            }
            return (data[key].flag & flag) == flag;
        }

        //clear
        public void Clear() {
            data.Clear();
        }

        public string GetFont() {
            return null;
        }
    }
}
