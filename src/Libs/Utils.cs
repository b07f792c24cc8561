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

		public static string GetNumberWithSign(long n)
		{
			return (n > 0 ? "+" : "") + GetNumber(n);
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
			float r = Random.value * sum;
			foreach (var kv in weighted)
			{
				r -= Mathf.Max(kv.Value, 0f);
				if (r < 0f)
					return kv.Key;
			}
			return weighted[0].Key;
		}

		public static bool GetBoolPref(string key, bool def = false)
		{
			return Storage.GetBool(key, def);
		}

		public static void SetBoolPref(string key, bool value)
		{
			Storage.SetBool(key, value);
		}

		// Tells analytics that the player passed a first-time step.
		public static void GoogleAnalyticFirstPassEvent(string name)
		{
			if (GoogleAnalyticsV3.instance != null)
				GoogleAnalyticsV3.instance.LogEvent("FirstPass", name, GoogleAnalyticsGetSceneLabel(), 0);
		}

		public static string GoogleAnalyticsGetSceneLabel()
		{
			return RenteNix.GameManagerStatics.sceneMode.ToString();
		}
	}
}
