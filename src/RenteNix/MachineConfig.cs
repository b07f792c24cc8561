/*
 * Built from a machine's XML node: reads the slot count, the asset number and the superWild flag,
 * then walks the symbol elements to map each sign to its sprite name, record special signs and
 * collect big-win signs, and finally lists the multiplier sprites. The Has properties answer
 * feature questions from which special signs were present.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace RenteNix
{
	// A machine's play config: its reels, its symbols' sprites and which of them make a big win, the special
	// symbols (by sign: G bonus game, W wild, M mystery, S special scatter, C collection item) and wild multipliers.
	public class MachineConfig
	{
		private const string SpecialSigns = "GWMSC";

		public int NumberOfSlots { get; private set; }
		public int AssetNumber { get; private set; }
		public Dictionary<char, SlotItemInfo> specialItems = new Dictionary<char, SlotItemInfo>();
		public string[] multiplikatorSprites;
		public List<char> BigWinItems = new List<char>();
		public float HighlightAnimationTime = 0.5f;
		public Vector3 TournamentClockPos;
		private Dictionary<char, string> sprites = new Dictionary<char, string>();
		private bool superWild;

		public MachineConfig(XElement node)
		{
			NumberOfSlots = node.IntAttribute("slots", 5);
			// assetNum wins; without it num is used, and 0 when neither is there.
			AssetNumber = node.IntAttribute("assetNum", node.IntAttribute("num", 0));
			superWild = node.BoolAttribute("superWild", false);
			foreach (XElement s in node.Elements("symbol"))
			{
				// Only the first character counts, so "W2" is W; a missing sign gives '?', and an
				// empty sign attribute throws.
				char sign = s.StringAttribute("sign", "?")[0];
				// The sprite defaults to the sign's text, such as "A". A repeated sign replaces
				// the earlier sprite and special entry.
				sprites[sign] = s.StringAttribute("sprite", sign.ToString());
				if (SpecialSigns.IndexOf(sign) >= 0)
					specialItems[sign] = new SlotItemInfo { spriteName = sprites[sign] };
				if (s.BoolAttribute("bigWin", false))
					BigWinItems.Add(sign);
			}
			multiplikatorSprites = node.Elements("multiplier").Select(m => m.StringAttribute("sprite", "")).ToArray();
		}

		public bool HasBonusGameSymbol { get { return specialItems.ContainsKey('G'); } }
		/// <summary>
		/// The flag alone is not enough; a W symbol must be present too.
		/// </summary>
		public bool HasSuperWild { get { return superWild && specialItems.ContainsKey('W'); } }
		/// <summary>
		/// Needs at least one multiplier element as well as a W symbol.
		/// </summary>
		public bool HasMultiplikatorWild { get { return multiplikatorSprites.Length > 0 && specialItems.ContainsKey('W'); } }
		public bool HasMystery { get { return specialItems.ContainsKey('M'); } }
		public bool HasSpecialScatter { get { return specialItems.ContainsKey('S'); } }
		public bool HasCollectionItem { get { return specialItems.ContainsKey('C'); } }

		public string GetSpriteName(char sign)
		{
			string name;
			// Null for a sign that had no symbol element.
			return sprites.TryGetValue(sign, out name) ? name : null;
		}
	}
}
