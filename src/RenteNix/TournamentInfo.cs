/*
 * Fills a tournament's fields from the child elements of one server element. A missing child
 * leaves 0, or null for the id, instead of throwing, and beginner counts as set for any non-zero
 * number.
 */
using System.Xml.Linq;

namespace RenteNix
{
	// One running tournament as the server lists it (the XML is described in Tournaments.cs).
	public class TournamentInfo : IXmlInfo
	{
		public string tournamentId;
		public int automatId;
		public int buyIn;
		public int maxBet;
		public long points;
		public long finish;
		public int position;
		public bool forBeginner;
		public int userCount;
		public long win;

		public TournamentInfo(XElement xel)
		{
			Load(xel);
		}

		public void Load(XElement xel)
		{
			tournamentId = xel.ChildStringValue("id", null);
			automatId = xel.ChildIntValue("automat");
			buyIn = xel.ChildIntValue("buyIn");
			maxBet = xel.ChildIntValue("maxBet");
			// The long fields parse with the current culture, unlike the int ones, and fall back
			// to 0.
			points = xel.ChildLongValue("points");
			finish = xel.ChildLongValue("finish");
			position = xel.ChildIntValue("position");
			forBeginner = xel.ChildIntValue("beginner") != 0;
			userCount = xel.ChildIntValue("users");
			win = xel.ChildLongValue("win");
		}
	}
}
