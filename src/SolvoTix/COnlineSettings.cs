/*
 * Holds server settings as JSON text, stored in PlayerPrefs and parsed into a key-value
 * dictionary. SaveSettings replaces both the text and the dictionary; Settings<TClass> maps the
 * raw text onto a class with JsonUtility, while the typed getters read single keys through
 * StringSetting and parse its text.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// Serializable obsahujici data pro nastaveni, stazene z databaze a zpracovane v manageru
	/// </summary>
	[CSingleton(true)]
	public class COnlineSettings : CSingleton<COnlineSettings>
	{
        private const string prefsSettingsJson = "onlineSettingsJson";
        [SerializeField]
		private string settingsJson = string.Empty;

		private Dictionary<string, object> settings = new Dictionary<string, object>();

        protected override void Init()
        {
            // Reloads the last stored JSON; SaveSettings writes it back unchanged and rebuilds the
            // dictionary.
            SaveSettings(PlayerPrefs.GetString(prefsSettingsJson, string.Empty));
        }

        public void SaveSettings(string settingsJson)
		{
            // Null or empty input clears the stored settings, so every getter then reports no
            // value.
            if (string.IsNullOrEmpty(settingsJson))
            {
                this.settingsJson = string.Empty;
                settings?.Clear();
                PlayerPrefs.SetString(prefsSettingsJson, this.settingsJson);
                return;
            }

			this.settingsJson = settingsJson;
			// If the JSON is not an object the cast yields null, and StringSetting then answers
			// false for every key.
			settings = Json.Deserialize(this.settingsJson) as Dictionary<string, object>;
            PlayerPrefs.SetString(prefsSettingsJson, this.settingsJson);
        }

		public TClass Settings<TClass>() where TClass: class
		{
			if (string.IsNullOrEmpty(settingsJson))
			{
				return null;
			}
			return JsonUtility.FromJson<TClass>(settingsJson);
		}

		public bool StringSetting(string key, out string value)
		{
			if (settings == null)
			{
				value = string.Empty;
				return false;
			}

			object valueObject;
			bool hasKey = settings.TryGetValue(key, out valueObject);

			if (hasKey)
			{
				// Numbers and booleans come back as their invariant text, so the typed getters
				// read them as well as string-valued entries.
				value = System.Convert.ToString(valueObject, CultureInfo.InvariantCulture);
				return true;
			}
			value = string.Empty;
			return false;
		}

		public bool IntSetting(string key, out int value)
		{
            bool hasKey = StringSetting(key, out string number);

			if (hasKey)
			{
				// int.TryParse uses the current culture and rejects fractions: a stored 42 gives
				// 42, a stored 3.5 fails with value 0.
				return int.TryParse(number, out value);
			}

			value = 0;
			return false;
		}

		public bool FloatSetting(string key, out float value)
		{
			bool hasKey = StringSetting(key, out string number);

			if (hasKey)
			{
				// The server writes a point as the decimal separator, whatever the device's culture.
				return float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			}

			value = 0f;
			return false;
		}

		public bool BoolSetting(string key, out bool value)
		{
			bool hasKey = StringSetting(key, out string boolean);

			if (hasKey)
			{
				// The invariant text of a JSON boolean is "True" or "False", which bool.TryParse
				// accepts.
				return bool.TryParse(boolean, out value);
			}

			value = false;
			return false;
		}
	}
}
