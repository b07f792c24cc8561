using System.Xml.Linq;

namespace RenteNix
{
	// A machine's chances per spin, as fractions.
	public class Probabilities
	{
		public float bonusGameWanted;
		public float diamonds;

		public Probabilities(XElement node)
		{
			bonusGameWanted = node.FloatAttribute("bonusGameWanted", 0f);
			diamonds = node.FloatAttribute("diamonds", 0f);
		}

		// 0.015 gives "1.5".
		public string GetProbabilityInPercents(float p)
		{
			return (p * 100f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
