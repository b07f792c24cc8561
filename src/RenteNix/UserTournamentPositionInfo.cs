/*
 * Extends the user tournament info with the player's standing, parsed from XML: the final result
 * when an end element exists, the current position, score and time limit, the users above and
 * below, the top three and the full prize table. Load runs the base parsing first, then fills
 * these fields.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace RenteNix
{
	public class UserTournamentPositionInfo : UserTournamentInfo
	{
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool tournamentComplete { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt endPosition { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong endPrize { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong endPoints { get; private set; }

		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt actPosition { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong actScore { get; private set; }
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt timeLimit { get; private set; }

		/// <summary>
		/// Filled by Load in document order; Load appends without clearing.
		/// </summary>
		public List<TournamentUserInfo> usersUp = new List<TournamentUserInfo>();
		public List<TournamentUserInfo> usersDown = new List<TournamentUserInfo>();
		public List<TournamentUserInfo> top3Users = new List<TournamentUserInfo>();
		public List<long> prizes = new List<long>();

		public UserTournamentPositionInfo(XElement xel) : base(xel)
		{
		}

		public override void Load(XElement xel)
		{
			base.Load(xel);

			// Reset first so a reply without an end element reads as unfinished; the end fields
			// are set only when it exists.
			tournamentComplete = false;
			XElement xEnd = xel.Element("end");
			if (xEnd != null)
			{
				tournamentComplete = true;
				endPosition = xEnd.ChildIntValue("position");
				endPrize = xEnd.ChildLongValue("prize");
				endPoints = xEnd.ChildLongValue("points");
				xEnd = null;
			}

			actPosition = xel.ChildIntValue("pos");
			// The current score comes from the top-level points child, separate from the end
			// element's points.
			actScore = xel.ChildLongValue("points");
			timeLimit = xel.ChildIntValue("timeLimit", 5);

			// usersUp, usersDown and top3Users are parsed the same way; a missing container leaves
			// its list empty.
			XElement xelUpFriends = xel.Element("usersUp");
			if (xelUpFriends != null)
			{
				var xusers = xelUpFriends.Elements("user");
				foreach (XElement xelUser in xusers)
				{
					TournamentUserInfo userInfo = new TournamentUserInfo(xelUser);
					usersUp.Add(userInfo);
				}
				xusers = null;
			}

			XElement xelDownFriends = xel.Element("usersDown");
			if (xelDownFriends != null)
			{
				var xusers = xelDownFriends.Elements("user");
				foreach (XElement xelUser in xusers)
				{
					TournamentUserInfo userInfo = new TournamentUserInfo(xelUser);
					usersDown.Add(userInfo);
				}
				xusers = null;
			}

			XElement xelTop3 = xel.Element("top3Users");
			if (xelTop3 != null)
			{
				var xusers = xelTop3.Elements("user");
				foreach (XElement xelUser in xusers)
				{
					TournamentUserInfo userInfo = new TournamentUserInfo(xelUser);
					top3Users.Add(userInfo);
				}
				xusers = null;
			}

			// Each prize element adds its win value, kept in document order.
			XElement xelPrizes = xel.Element("allPrizes");
			if (xelPrizes != null)
			{
				var xprizes = xelPrizes.Elements("prize");
				foreach (XElement xelPrize in xprizes)
				{
					long win = xelPrize.ChildLongValue("win");
					prizes.Add(win);
				}
				xelPrizes = null;
			}
		}
	}
}
