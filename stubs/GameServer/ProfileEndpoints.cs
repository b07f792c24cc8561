// Stand-in for the game's server: the league board that the profile shows.
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		// The rows shown above and below the player.
		public int BoardRows = 5;

		// The players just above and just below the player in its league, most points first.
		[Route("serverProfile")]
		private Reply Profile(Request r)
		{
			Player p;
			if (r.Data["uid"] == null || !Players.TryGetValue(r.Data["uid"], out p))
			{
				return Reply.Encrypted("<r><error>1</error></r>");
			}
			List<Player> board = Board(p);
			int pos = board.IndexOf(p);
			return Reply.Encrypted("<r><error>0</error>" + Users("usersUp", board.Take(pos).Skip(pos - BoardRows)) + Users("usersDown", board.Skip(pos + 1).Take(BoardRows)) + "</r>");
		}

		private static string Users(string list, IEnumerable<Player> players)
		{
			StringBuilder xml = new StringBuilder("<" + list + ">");
			foreach (Player o in players)
			{
				xml.Append("<user><name>" + SecurityElement.Escape(o.Name) + "</name><points>" + o.Points + "</points><level>" + o.Level + "</level><online>" + (IsOnline(o) ? 1 : 0) + "</online></user>");
			}
			return xml.Append("</" + list + ">").ToString();
		}
	}
}
