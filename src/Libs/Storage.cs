/*
 * Pass-throughs to Unity's PlayerPrefs that give the game one place for its saved keys. They read
 * and write the same entries as CPlayerPrefsX and any direct PlayerPrefs call.
 */
using UnityEngine;

namespace Libs
{
	// The player's saved state, kept in PlayerPrefs.
	public static class Storage
	{
		public static int GetInt(string key, int def = 0)
		{
			return PlayerPrefs.GetInt(key, def);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static string GetString(string key, string def = "")
		{
			return PlayerPrefs.GetString(key, def);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static float GetFloat(string key, float def = 0f)
		{
			return PlayerPrefs.GetFloat(key, def);
		}

		public static void SetFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public static bool GetBool(string key, bool def = false)
		{
			// Stored as int 1 or 0; any other stored int, such as 2, reads as false.
			return PlayerPrefs.GetInt(key, def ? 1 : 0) == 1;
		}

		public static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static void Save()
		{
			// Writes pending values to disk now; otherwise Unity writes them when the application
			// quits normally.
			PlayerPrefs.Save();
		}
	}
}
