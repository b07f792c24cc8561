using System.Xml.Linq;

namespace RenteNix
{
	// One pack of the store: its market id, price and the coins (or boost) it gives.
	public class StoreItemInfo
	{
		public enum StoreItemType
		{
			coins,
			xp
		}

		// The plain coin packs of the store's first page.
		private static readonly string[] normalPacks = { "mega", "huge", "big", "mostpopular", "small2" };

		public string itemId { get; private set; }
		public float price;
		public string priceText;
		public long coins;
		public bool IsSpecial;
		public StoreItemType ItemType;
		public bool IsNormal;

		public StoreItemInfo(XElement xel) : this(xel, xel.StringAttribute("id", xel.Name.LocalName))
		{
		}

		public StoreItemInfo(XElement xel, string id)
		{
			itemId = id;
			price = xel.FloatAttribute("price", 0);
			priceText = xel.StringAttribute("priceText", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
			coins = xel.IntAttribute("coins", 0);
			ItemType = xel.StringAttribute("type", "coins") == "xp" ? StoreItemType.xp : StoreItemType.coins;
			IsNormal = System.Array.IndexOf(normalPacks, xel.Name.LocalName) >= 0;
		}

		public void SetItemId(string id)
		{
			itemId = id;
		}

		// The coins given at the player's level coefficient.
		public long Total(float cf)
		{
			return (long)(coins * cf);
		}

		public bool IsPurchased()
		{
			return Utils.GetBoolPref("purch_" + itemId, false);
		}

		public void SetPurchased()
		{
			Utils.SetBoolPref("purch_" + itemId, true);
		}
	}
}
