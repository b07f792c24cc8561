using System.Xml.Linq;

namespace RenteNix
{
	// A part of the game that reads its settings from the config XML.
	public interface IXmlInfo
	{
	}

	// Reads a probability from an attribute of the config: (value or def) times scale.
	public class ProbabilityReader
	{
		protected float LoadValue(XElement node, string name, float def, float scale)
		{
			float value;
			XAttribute a = node.Attribute(name);
			if (a == null || !float.TryParse(a.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
			{
				value = def;
			}
			return value * scale;
		}
	}
}
