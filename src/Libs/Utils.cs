using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using GoogleMobileAds.Api;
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

		public static DateTime GetDateTimePref(string key)
		{
			return DateTime.FromBinary(long.Parse(Storage.GetString(key, "0")));
		}

		public static void SetDateTimePref(string key, DateTime value)
		{
			Storage.SetString(key, value.ToBinary().ToString());
		}

		public static DateTime Now()
		{
			return UnbiasedTime.Instance.Now();
		}

		// The component T of the object with the tag, or null.
		public static T FindComponentByObjectTag<T>(string tag) where T : Component
		{
			GameObject go = GameObject.FindGameObjectWithTag(tag);
			return go ? go.GetComponent<T>() : null;
		}

		// A number with thousands separators; one longer than maxChars is shortened to K, M or B.
		public static string GetNumber(long value, int maxChars = 20)
		{
			string s = value.ToString("N0", CultureInfo.InvariantCulture);
			string[] units = { "K", "M", "B" };
			for (int i = 0; s.Length > maxChars && i < units.Length; i++)
			{
				value /= 1000;
				s = value.ToString("N0", CultureInfo.InvariantCulture) + units[i];
			}
			return s;
		}

		// The banner's height in screen pixels.
		public static float AndroidGetSizeInPixels(AdSize size)
		{
			return size.Height * Screen.dpi / 160f;
		}

		// Tells analytics the player's odds logic, labelled with the day they started.
		public static void GoogleAnalyticCheckStartDateHit(string logic)
		{
			GoogleAnalyticsV3.instance.LogEvent("Logic", logic, RenteNix.GameManager.Instance.StartDate ?? string.Empty, 1);
		}

		public static void GoogleAnalyticsFCBShareHit()
		{
			GoogleAnalyticsV3.instance.LogEvent("Facebook", "Share", GoogleAnalyticsGetSceneLabel(), 1);
		}

		// The reminders set as the game goes to the background belong to the notifications.
		public static void SetStartNotifications()
		{
		}
	}
}
