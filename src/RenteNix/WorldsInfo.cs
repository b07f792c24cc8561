/*
 * Builds the world list from "world" elements in document order, numbering each by position, then
 * scans the game's machine table per world for its first and last machines and unlock levels.
 */
#pragma warning disable 414

using System.Collections.Generic;
using System.Xml.Linq;
using SolvoTix;

namespace RenteNix
{
	public class WorldsInfo : IXmlInfo
	{
		List<WorldInfo> 			worlds 			= new List<WorldInfo>();

		public int Count 			{ get { return worlds.Count; } }

		public WorldsInfo(XElement xel) {
			Load(xel);
			
			// prepare world access info
			GameManager gm 			= CSingleton<GameManager>.Instance;
			foreach(WorldInfo w in worlds)
			{
				foreach(KeyValuePair<int, MachineInfo> m in gm.machinesInfo)
				{
					if(m.Value.world != w.index) continue;
					// First and last follow the enumeration order of machinesInfo; zero counts as
					// unset, so a zero key or level is overwritten by the next match.
					if(w.firstMachine == 0) w.firstMachine = m.Key;
					if(w.firstMachineLevel == 0) w.firstMachineLevel = m.Value.unlockLevel;
					w.lastMachine = m.Key;
					w.lastMachineLevel = m.Value.unlockLevel;
					if(!w.hasComingSoon) w.hasComingSoon = m.Value.comingSoon;
				}
			}
			gm = null;
		}
		
		/* load world details */
		public void Load(XElement node)
		{
			if(node == null) return;
			int index = 0;
			IEnumerable<XElement> ddNodes = node.Elements("world");
			foreach(XElement xel in ddNodes)
			{
				worlds.Add(new WorldInfo(xel){index = index});
				index++;
			}
		}
		
		public WorldInfo this [int i] {
			get { if(i > worlds.Count - 1) return null; return worlds[i]; }
		}
	}
}
