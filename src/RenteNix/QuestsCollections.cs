using System.Collections.Generic;
using System.Xml.Linq;

namespace RenteNix
{
	// The machines' collection quests (<quests><collection machineAsset prob><lvl val/></collection></quests>): only what the odds read.
	public class Quests : IXmlInfo
	{
		public Dictionary<int, CollectionQuest> collectionQuests = new Dictionary<int, CollectionQuest>();

		public void Load(XElement xel)
		{
			if (xel == null)
				return;
			foreach (XElement c in xel.Elements("collection"))
			{
				CollectionQuest q = new CollectionQuest
				{
					machineAsset = c.IntAttribute("machineAsset", 0),
					probability = c.FloatAttribute("prob", 0) * 0.01f,
					needed = c.Element("lvl").IntAttribute("val", 0)
				};
				collectionQuests.Add(q.machineAsset, q);
			}
		}
	}

	public class CollectionQuest
	{
		public int machineAsset;
		public float probability;
		public int needed;

		public int collected
		{
			get { return Storage.GetInt(string.Format("quest_coll_{0}_collected", machineAsset), 0); }
			set { Storage.SetInt(string.Format("quest_coll_{0}_collected", machineAsset), value); }
		}
	}
}
