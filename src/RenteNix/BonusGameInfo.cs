using System.Xml.Linq;

namespace RenteNix
{
	// A bonus game's config: its wins are multiples of the spin bet up to betCoefficient.
	public class BonusGameInfo
	{
		public int betCoefficient;

		public BonusGameInfo(XElement node)
		{
			betCoefficient = node.IntAttribute("betCoefficient", 1);
		}
	}
}
