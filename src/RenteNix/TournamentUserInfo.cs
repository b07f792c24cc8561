/*
 * Holds one tournament player's uid, fcbId, name and points, set directly or read from the XML
 * children uid, fcbid, name and points. All four are obscured types; an empty fcbid is stored as
 * null, so an absent value shows up only as null.
 */
using System.Xml.Linq;

namespace RenteNix
{
	// simple tournament user info
	public class TournamentUserInfo : IXmlInfo
	{

		public CodeStage.AntiCheat.ObscuredTypes.ObscuredString uid { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredString fcbId { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredString name { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong points { get; private set; }

		public TournamentUserInfo(XElement xel)
		{
			this.Load(xel);
		}

		public TournamentUserInfo(string id, string fcbId, string nm, long pnts)
		{
			this.uid = id;
			this.fcbId = fcbId;
			this.name = nm;
			this.points = pnts;
		}

		public void Load(XElement xel)
		{
			uid = xel.ChildStringValue("uid", null);
			fcbId = xel.ChildStringValue("fcbid", null);
			if (string.IsNullOrEmpty(this.fcbId))
				this.fcbId = null;
			name = xel.ChildStringValue("name", null);
			points = xel.ChildLongValue("points");
		}
	}
}
