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

		#region Numbers and objects
		// The number with thousands separators; past maxDigits digits it is shown in K or M.
		public static string GetNumber(long n, int maxDigits)
		{
			string[] suffixes = { "", "K", "M", "B" };
			int s = 0;
			while (s < suffixes.Length - 1 && System.Math.Abs(n).ToString().Length > maxDigits)
			{
				n /= 1000;
				s++;
			}
			return n.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture) + suffixes[s];
		}

		public static string GetNumberWithSign(long n)
		{
			return (n > 0 ? "+" : "") + GetNumber(n, 9);
		}

		// Keeps the two leading digits: 41 stays 41, 1234 becomes 1200.
		public static long RoundToNiceNumber(long n)
		{
			long step = 1;
			while (n / step >= 100)
				step *= 10;
			return RoundToNumber(n, step);
		}

		// The nearest multiple of step.
		public static long RoundToNumber(long n, long step)
		{
			return (long)System.Math.Round((double)n / step) * step;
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

		public static T FindComponentByObjectTag<T>(string tag) where T : Component
		{
			GameObject go = GameObject.FindWithTag(tag);
			return go != null ? go.GetComponent<T>() : null;
		}

		public static T GetComponentFromObject<T>(string objectName) where T : Component
		{
			GameObject go = GameObject.Find(objectName);
			return go != null ? go.GetComponent<T>() : null;
		}
		#endregion
	}
}
