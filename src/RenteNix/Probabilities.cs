using System.Xml.Linq;

namespace RenteNix
{
	// The chances that the config gives, as fractions.
	public class Probabilities : IXmlInfo
	{
		public float collectionItem;

		public Probabilities(XElement xel)
		{
			Load(xel);
		}

		public void Load(XElement node)
		{
			collectionItem = node == null ? 0f : node.FloatAttribute("collectionItem", 0f);
		}
	}
}
