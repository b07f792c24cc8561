using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RenteNix
{
	// A machine's paylines: per line, the row that it crosses on each reel ("1,1,1,1,1").
	public class PayLines
	{
		public List<int[]> Lines = new List<int[]>();

		public PayLines(XElement node)
		{
			foreach (XElement line in node.Elements("line"))
				Lines.Add(line.Value.Split(',').Select(int.Parse).ToArray());
		}
	}
}
