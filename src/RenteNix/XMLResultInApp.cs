/*
 * Parses the server's answer text for one purchase. IsValid is set only when the text is
 * well-formed XML with a non-empty token and an integer status; optional fields that are missing
 * or unreadable keep their defaults.
 */
using System.Globalization;
using System.Xml.Linq;

namespace RenteNix
{
	// The verification server's answer for one purchase: <r><status/><token/><itemId/><type/><hm/><def/><tid/></r>.
	public class XMLResultInApp
	{
		public bool IsValid { get; private set; }
		public int status = -1;
		public string token;
		public string itemId;
		public string type;
		public long hm;
		public float defaultPrice;
		public string tournamentId;

		public XMLResultInApp(string data)
		{
			// Empty input leaves IsValid false and status at -1.
			if (string.IsNullOrEmpty(data))
				return;
			XElement root;
			try
			{
				root = XDocument.Parse(data).Root;
			}
			catch (System.Xml.XmlException)
			{
				return;
			}
			token = (string)root.Element("token");
			// A status that is not an integer leaves status 0, not -1, since TryParse writes 0
			// when it fails.
			if (string.IsNullOrEmpty(token) || !int.TryParse((string)root.Element("status"), out status))
				return;
			itemId = (string)root.Element("itemId");
			type = (string)root.Element("type");
			// A missing or bad hm leaves 0.
			long.TryParse((string)root.Element("hm"), out hm);
			// Invariant culture, so "4.99" reads as 4.99 on any device.
			float.TryParse((string)root.Element("def"), NumberStyles.Float, CultureInfo.InvariantCulture, out defaultPrice);
			tournamentId = (string)root.Element("tid");
			IsValid = true;
		}
	}
}
