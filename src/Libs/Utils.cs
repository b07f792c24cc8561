using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace Libs
{
	public static class Utils
	{
		// Loads a config document from Resources/Config.
		public static XDocument LoadConfigXML(string name)
		{
			TextAsset asset = Resources.Load<TextAsset>("Config/" + name);
			if (asset == null)
			{
				Debug.LogError("Config " + name + " not found");
				return null;
			}
			return XDocument.Parse(asset.text);
		}

		public static bool IsOffline()
		{
			return Application.internetReachability == NetworkReachability.NotReachable;
		}

		public static bool GetBoolPref(string key, bool def)
		{
			return Storage.GetInt(key, def ? 1 : 0) == 1;
		}

		public static void SetBoolPref(string key, bool value)
		{
			Storage.SetInt(key, value ? 1 : 0);
		}

		public static long DateTimeToTimestamp(DateTime value)
		{
			return new DateTimeOffset(value.ToUniversalTime()).ToUnixTimeSeconds();
		}

		// Unix seconds as local time.
		public static DateTime TimeStampToDateTime(double timestamp)
		{
			return DateTimeOffset.FromUnixTimeMilliseconds((long)(timestamp * 1000)).LocalDateTime;
		}

		public static string JoinValues(List<long> values, string separator)
		{
			return string.Join(separator, values);
		}

		// Decrypts what the game's server sends; null when it does not decrypt.
		public static string GetDecrypted(string data)
		{
			return new Crypt().GetDecrypted(data);
		}

		public static string GetFacebookImageUrl(string userId, string type, int size)
		{
			return "http://graph.facebook.com/" + userId + "/picture?type=" + type + "&width=" + size + "&height=" + size;
		}

		// E.g. 1500 -> "+1,500".
		public static string GetNumberWithSign(long value)
		{
			return (value > 0 ? "+" : "") + value.ToString("N0", CultureInfo.InvariantCulture);
		}

		// The scene that analytics events are labelled with.
		public static string GoogleAnalyticsGetSceneLabel()
		{
			return RenteNix.GameManagerStatics.sceneMode.ToString();
		}
	}
}
