using System.Collections.Generic;
using System.Xml.Linq;

namespace RenteNix
{
	// A machine's symbols: their sprites and which of them make a big win.
	public class MachineConfig : IXmlInfo
	{
		public List<char> BigWinItems = new List<char>();
		private Dictionary<char, string> sprites = new Dictionary<char, string>();

		public MachineConfig(XElement xel)
		{
			Load(xel);
		}

		public void Load(XElement node)
		{
			foreach (XElement s in node.Elements("symbol"))
			{
				char sign = s.StringAttribute("sign", "-")[0];
				sprites[sign] = s.StringAttribute("sprite", sign.ToString());
				if (s.BoolAttribute("bigWin", false))
					BigWinItems.Add(sign);
			}
		}

		public string GetSpriteName(char sign)
		{
			string name;
			return sprites.TryGetValue(sign, out name) ? name : null;
		}
	}
}
