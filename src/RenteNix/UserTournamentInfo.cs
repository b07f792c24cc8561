/*
 * Fills the player's tournament result from the child elements of one server element, with 0 or a
 * null id for missing children and any non-zero hasWin counted as a win.
 */
using System.Xml.Linq;

namespace RenteNix
{
	// The player's part in one tournament: where they ended or stand, and their prize.
	public class UserTournamentInfo : IXmlInfo
	{
		public string tournamentId;
		public int automatId;
		public long finish;
		public bool hasWin;
		public int position;
		public long win;
		public int userCount;
		public int remaining;
		public long tournamentWin;

		public UserTournamentInfo(XElement xel)
		{
			Load(xel);
		}

		/// <summary>
		/// Virtual so a subclass can read more children. Because the constructor calls it, an
		/// override runs before the subclass's constructor body.
		/// </summary>
		public virtual void Load(XElement xel)
		{
			tournamentId = xel.ChildStringValue("id", null);
			automatId = xel.ChildIntValue("automat");
			finish = xel.ChildLongValue("finish");
			hasWin = xel.ChildIntValue("hasWin") != 0;
			position = xel.ChildIntValue("position");
			win = xel.ChildLongValue("win");
			userCount = xel.ChildIntValue("users");
			remaining = xel.ChildIntValue("remaining");
			tournamentWin = xel.ChildLongValue("tournamentWin");
		}
	}
}
