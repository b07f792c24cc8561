/*
 * Reads a machine's config entry into public fields, filling gaps with defaults derived from its
 * number. It also holds a key-to-link table that opens links through Unity.
 */
using System;
using System.Xml.Linq;

namespace RenteNix
{
	// A slot machine as the config describes it.
	public class MachineInfo : IXmlInfo
	{
		public int num;
		public int world;
		public int unlockLevel;
		public int assetNum;
		public string name;
		public string homeSpriteName;
		public bool bundle;
		public bool comingSoon;
		public SpecialGameType specialGameType;
		public bool hasBonusGame;

		public int machineNumber
		{
			get { return num; }
		}
		public bool specialGame;
		public bool popular;
		public string iconEffectName;
		public string banner;

		public MachineInfo(XElement xel)
		{
			Load(xel);
		}

		public void Load(XElement node)
		{
			num = node.IntAttribute("num", 0);
			world = node.IntAttribute("world", 0);
			// A missing unlock level means level 1.
			unlockLevel = node.IntAttribute("unlockLevel", 1);
			// num is read first because the defaults below depend on it. Example: num 7 without
			// assetNum or sprite attributes gives "machine7" and "banner7".
			assetNum = node.IntAttribute("assetNum", num);
			name = node.StringAttribute("name", "");
			bundle = node.BoolAttribute("bundle", false);
			comingSoon = node.BoolAttribute("comingSoon", false);
			// Only the attribute's presence counts, so bonusGame="0" still marks a bonus game.
			hasBonusGame = node.Attribute("bonusGame") != null;
			popular = node.BoolAttribute("popular", false);
			homeSpriteName = node.StringAttribute("homeSprite", "machine" + assetNum);
			iconEffectName = node.StringAttribute("iconEffect", "");
			banner = node.StringAttribute("banner", "banner" + assetNum);
			specialGame = node.Attribute("specialGameType") != null;
			// Enum.Parse is case-sensitive and throws for a name not in SpecialGameType. A missing
			// attribute parses "none", so the enum needs a member by that name.
			specialGameType = (SpecialGameType)Enum.Parse(typeof(SpecialGameType), node.StringAttribute("specialGameType", "none"));
		}
	}

	// The game's links, by key.
	public class Urls : IXmlInfo
	{
		private readonly System.Collections.Generic.Dictionary<string, string> urls = new System.Collections.Generic.Dictionary<string, string>();

		public Urls(XElement xel)
		{
			Load(xel);
		}

		public void Load(XElement node)
		{
			foreach (XElement url in node.Elements("url"))
			{
				// A repeated key keeps the last value; an element with no key is stored under the
				// empty key.
				urls[url.StringAttribute("key", "")] = url.StringAttribute("value", "");
			}
		}

		public string Get(string key)
		{
			string url;
			// Null for an unknown key.
			return urls.TryGetValue(key, out url) ? url : null;
		}

		public void OpenUrl(string key)
		{
			UnityEngine.Application.OpenURL(Get(key));
		}
	}
}
