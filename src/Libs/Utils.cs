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

		public static bool GetBoolPref(string key, bool def = false)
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

		// The game's clock, which the device's time setting cannot move.
		public static System.DateTime Now()
		{
			return UnbiasedTime.Instance.Now();
		}

		// A number with thousands separators; past maxDigits digits it is shortened with K, M, B.
		public static string GetNumber(long n, int maxDigits = 6)
		{
			string[] units = { "", "K", "M", "B" };
			int u = 0;
			while (u < units.Length - 1 && System.Math.Abs(n).ToString().Length > maxDigits)
			{
				n /= 1000;
				u++;
			}
			return n.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + units[u];
		}

		// Rounds to the nearest multiple of step.
		public static long RoundToNumber(long value, long step)
		{
			return (long)System.Math.Round((double)value / step, System.MidpointRounding.AwayFromZero) * step;
		}

		public static T GetComponentFromObject<T>(string name) where T : Component
		{
			GameObject go = GameObject.Find(name);
			return go != null ? go.GetComponent<T>() : null;
		}

		// Picks a key with a chance in proportion to its weight.
		public static T WeightedRandom<T>(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<T, float>> weighted)
		{
			float sum = 0f;
			foreach (var kv in weighted)
				sum += Mathf.Max(kv.Value, 0f);
			float r = UnityEngine.Random.value * sum;
			foreach (var kv in weighted)
			{
				r -= Mathf.Max(kv.Value, 0f);
				if (r < 0f)
					return kv.Key;
			}
			return weighted[0].Key;
		}

		// Tells analytics that the player passed a first-time step.
		public static void GoogleAnalyticFirstPassEvent(string name)
		{
			if (GoogleAnalyticsV3.instance != null)
				GoogleAnalyticsV3.instance.LogEvent("FirstPass", name, GoogleAnalyticsGetSceneLabel(), 0);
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

		public static void SetDateTimePref(string key, DateTime value)
		{
			Storage.SetString(key, value.ToBinary().ToString());
		}

		// The component T of the object with the tag, or null.
		public static T FindComponentByObjectTag<T>(string tag) where T : Component
		{
			GameObject go = GameObject.FindGameObjectWithTag(tag);
			return go ? go.GetComponent<T>() : null;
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

		// The reminders set as the game goes to the background belong to the notifications.
		public static void SetStartNotifications()
		{
		}

		public static bool IsOffline(string label)
		{
			return IsOffline();
		}

		// Tells analytics that the player shared on Facebook.
		public static void GoogleAnalyticsFCBShareHit(string label = null)
		{
			if (GoogleAnalyticsV3.instance != null)
				GoogleAnalyticsV3.instance.LogEvent("Facebook", "Share", label ?? GoogleAnalyticsGetSceneLabel(), 1);
		}
		#region Numbers and objects

		// Keeps the two leading digits: 41 stays 41, 1234 becomes 1200.
		public static long RoundToNiceNumber(long n)
		{
			long step = 1;
			while (n / step >= 100)
				step *= 10;
			return RoundToNumber(n, step);
		}

		public static long Random(long min, long max)
		{
			return min + (long)(UnityEngine.Random.value * (max - min));
		}

		// Sine and cosine of an angle in degrees.
		public static float Sin(float degrees)
		{
			return Mathf.Sin(degrees * Mathf.Deg2Rad);
		}

		public static float Cos(float degrees)
		{
			return Mathf.Cos(degrees * Mathf.Deg2Rad);
		}
		#endregion
	}
}
