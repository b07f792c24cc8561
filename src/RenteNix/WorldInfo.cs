/*
 * Holds one world's asset settings from its XML element; the machine range fields and coming-soon
 * flag stay at defaults until WorldsInfo fills them.
 */
#pragma warning disable 414

using System.Xml.Linq;

namespace RenteNix
{
	public class WorldInfo : IXmlInfo
	{
		public bool			hasComingSoon 			= false;

		public int			firstMachine 			= 0;
		public int			firstMachineLevel 		= 0;
		public int			lastMachine 			= 0;
		public int			lastMachineLevel 		= 0;

		/// <summary>
		/// Set from the element's position by WorldsInfo, not read from XML.
		/// </summary>
		public int			index 					{ get; set; }
		public int 			assetNum 				{ get; private set; }
		public int 			bundleVersion 			{ get; private set; }
		public bool 		bundle 					{ get; private set; }

		public WorldInfo(XElement xel) {
			Load(xel);
		}

		public void Load(XElement node)
		{
			assetNum 			= node.IntAttribute("assetNum", 0);	
			bundleVersion 		= node.IntAttribute("bundleVersion", 1);	
			bundle 				= node.BoolAttribute("bundle", true);
		}
	}
}
