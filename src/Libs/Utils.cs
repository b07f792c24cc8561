using System;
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

		// The scene that analytics events are labelled with.
		public static string GoogleAnalyticsGetSceneLabel()
		{
			return RenteNix.GameManagerStatics.sceneMode.ToString();
		}

		// A number with thousands separators; past maxDigits digits, the short form (12.3M).
		public static string GetNumber(long n, int maxDigits = 9)
		{
			if (Math.Abs(n).ToString().Length > maxDigits)
				return GetBigNumberText(n);
			return n.ToString("#,0", CultureInfo.InvariantCulture);
		}

		// A number with its sign: +1,000 or -1,000.
		public static string GetNumberWithSign(long n)
		{
			return (n > 0 ? "+" : "") + GetNumber(n);
		}

		// A big number shortened with K, M or B.
		public static string GetBigNumberText(long n)
		{
			string[] units = { "", "K", "M", "B", "T" };
			double v = n;
			int u = 0;
			while (Math.Abs(v) >= 1000 && u < units.Length - 1)
			{
				v /= 1000;
				u++;
			}
			return v.ToString(u == 0 ? "0" : "0.#", CultureInfo.InvariantCulture) + units[u];
		}

		// The text cut to length characters, ending with "..." when cut.
		public static string GetShortenedText(string s, int length)
		{
			return s == null || s.Length <= length ? s : s.Substring(0, length - 3) + "...";
		}

		// n rounded to the nearest multiple of step.
		public static long RoundToNumber(long n, int step)
		{
			return (long)Math.Round((double)n / step) * step;
		}

		// Unix seconds to local time.
		public static DateTime TimeStampToDateTime(long timeStamp)
		{
			return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
		}

		public static DateTime GetDateTimePref(string key)
		{
			long ticks;
			return long.TryParse(Storage.GetString(key), out ticks) ? new DateTime(ticks) : DateTime.MinValue;
		}

		public static void SetDateTimePref(string key, DateTime value)
		{
			Storage.SetString(key, value.Ticks.ToString());
		}

		public static string GetDecrypted(string data)
		{
			return new Crypt().GetDecrypted(data);
		}

		public static bool IsOffline()
		{
			return Application.internetReachability == NetworkReachability.NotReachable;
		}

		public static bool IsOffline(this string s)
		{
			return IsOffline();
		}

		// The component T of the object with the tag, or null.
		public static T FindComponentByObjectTag<T>(string tag) where T : Component
		{
			GameObject go = GameObject.FindWithTag(tag);
			return go != null ? go.GetComponent<T>() : null;
		}

		public static T GetComponentFromObject<T>(string tag) where T : Component
		{
			return FindComponentByObjectTag<T>(tag);
		}

		// Tells analytics that the player shared on Facebook.
		public static void GoogleAnalyticsFCBShareHit(string label = null)
		{
			if (GoogleAnalyticsV3.instance != null)
				GoogleAnalyticsV3.instance.LogEvent("Facebook", "Share", label ?? GoogleAnalyticsGetSceneLabel(), 1);
		}
	}
}
