/*
 * Pass-throughs to Unity's PlayerPrefs for the framework's string and int values. They share one
 * store with Storage, so the same key reaches the same entry from either class.
 */
using UnityEngine;

namespace SolvoTix
{
	// Access point for the framework's saved values, stored in PlayerPrefs.
	public static class CPlayerPrefsX
	{
		public static string GetString(string pKey, string pDefault)
		{
			return PlayerPrefs.GetString(pKey, pDefault);
		}

		public static void SetString(string pKey, string pValue)
		{
			PlayerPrefs.SetString(pKey, pValue);
		}

		public static int GetInt(string pKey, int pDefault)
		{
			return PlayerPrefs.GetInt(pKey, pDefault);
		}

		public static void SetInt(string pKey, int pValue)
		{
			PlayerPrefs.SetInt(pKey, pValue);
		}
	}
}
