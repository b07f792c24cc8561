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
	}
}
