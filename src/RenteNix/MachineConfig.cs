using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RenteNix
{
	// A machine's play config: its reels, special symbols (by sign: G bonus game, W wild, M mystery,
	// S special scatter, C collection item) and wild multipliers.
	public class MachineConfig
	{
		public int NumberOfSlots { get; private set; }
		public int AssetNumber { get; private set; }
		public Dictionary<char, SlotItemInfo> specialItems = new Dictionary<char, SlotItemInfo>();
		public string[] multiplikatorSprites;
		private bool superWild;

		public MachineConfig(XElement node)
		{
			NumberOfSlots = node.IntAttribute("slots", 5);
			AssetNumber = node.IntAttribute("assetNum", node.IntAttribute("num", 0));
			superWild = node.BoolAttribute("superWild", false);
			foreach (XElement s in node.Elements("symbol"))
				specialItems[s.StringAttribute("sign", "?")[0]] = new SlotItemInfo { spriteName = s.StringAttribute("sprite", "") };
			multiplikatorSprites = node.Elements("multiplier").Select(m => m.StringAttribute("sprite", "")).ToArray();
		}

		public bool HasBonusGameSymbol { get { return specialItems.ContainsKey('G'); } }
		public bool HasSuperWild { get { return superWild && specialItems.ContainsKey('W'); } }
		public bool HasMultiplikatorWild { get { return multiplikatorSprites.Length > 0 && specialItems.ContainsKey('W'); } }
		public bool HasMystery { get { return specialItems.ContainsKey('M'); } }
		public bool HasSpecialScatter { get { return specialItems.ContainsKey('S'); } }
		public bool HasCollectionItem { get { return specialItems.ContainsKey('C'); } }
	}
}
