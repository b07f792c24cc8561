// Stand-in for the game's server: the tournaments (urls key serverTournaments), as Tournaments.cs describes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;

namespace GameServer
{
	public class Tournament
	{
		public string Id;
		public int Automat, BuyIn, MaxBet;
		// Unix time of the end.
		public long Finish;
		public bool Beginner;
		// The prize pool, and the prizes by place from the first.
		public long Win;
		public List<long> Prizes = new List<long>();
		// The players' points by user id.
		public readonly Dictionary<string, long> Points = new Dictionary<string, long>();
		// The players whose prize has been paid.
		public readonly HashSet<string> Paid = new HashSet<string>();

		public bool Finished
		{
			get { return Finish <= DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		// The players, most points first.
		public List<string> Ranking()
		{
			return Points.OrderByDescending(p => p.Value).ThenBy(p => p.Key).Select(p => p.Key).ToList();
		}

		// The player's place from 1, 0 if not entered.
		public int Position(string uid)
		{
			return Ranking().IndexOf(uid) + 1;
		}

		public long Prize(int position)
		{
			return position > 0 && position <= Prizes.Count ? Prizes[position - 1] : 0;
		}
	}

	public partial class Server
	{
		public readonly List<Tournament> Tournaments = new List<Tournament>();
		// The seconds until the game's next position poll.
		public int PollSeconds = 5;

		[Route("tournaments")]
		private Reply TournamentAction(Request r)
		{
			string uid = r.Data["uid"];
			Tournament t = Tournaments.FirstOrDefault(o => o.Id == r.Data["tid"]);
			StringBuilder xml = new StringBuilder();
			switch (uid == null ? null : r.Data["action"])
			{
				case "list":
					double min = double.Parse(r.Data["min"] ?? "0", CultureInfo.InvariantCulture);
					double max = r.Data["max"] == null ? double.PositiveInfinity : double.Parse(r.Data["max"], CultureInfo.InvariantCulture);
					foreach (Tournament o in Tournaments.Where(o => !o.Finished && o.BuyIn >= min && o.BuyIn < max))
					{
						long points;
						o.Points.TryGetValue(uid, out points);
						xml.Append("<t><id>" + SecurityElement.Escape(o.Id) + "</id><automat>" + o.Automat + "</automat><buyIn>" + o.BuyIn + "</buyIn><maxBet>" + o.MaxBet + "</maxBet>");
						xml.Append("<points>" + points + "</points><finish>" + o.Finish + "</finish><position>" + o.Position(uid) + "</position><beginner>" + (o.Beginner ? 1 : 0) + "</beginner>");
						xml.Append("<users>" + o.Points.Count + "</users><win>" + o.Win + "</win></t>");
					}
					break;
				case "history":
					foreach (Tournament o in Tournaments.Where(o => o.Finished && o.Points.ContainsKey(uid)))
					{
						int pos = o.Position(uid);
						bool unpaid = o.Prize(pos) > 0 && !o.Paid.Contains(uid);
						xml.Append("<t><id>" + SecurityElement.Escape(o.Id) + "</id><automat>" + o.Automat + "</automat><finish>" + o.Finish + "</finish><hasWin>" + (unpaid ? 1 : 0) + "</hasWin>");
						xml.Append("<position>" + pos + "</position><win>" + o.Prize(pos) + "</win><users>" + o.Points.Count + "</users></t>");
					}
					break;
				case "position":
					if (t == null)
						return Reply.Encrypted("<r><error>1</error></r>");
					AppendPosition(xml, t, uid);
					break;
				case "getWin":
					// Pays the finished tournament's prize for the player's place, once.
					int place = t == null ? 0 : t.Position(uid);
					if (place == 0 || !t.Finished || place.ToString() != r.Data["pos"] || t.Prize(place).ToString() != r.Data["win"] || t.Prize(place) == 0 || !t.Paid.Add(uid))
						return Reply.Encrypted("<r><error>1</error></r>");
					break;
				default:
					return Reply.Encrypted("<r><error>1</error></r>");
			}
			return Reply.Encrypted("<r><error>0</error>" + xml + "</r>");
		}

		// The player's place and points, the three above and below, the top three, the prizes and, once finished, the end.
		private void AppendPosition(StringBuilder xml, Tournament t, string uid)
		{
			List<string> ranking = t.Ranking();
			int pos = ranking.IndexOf(uid) + 1;
			long points;
			t.Points.TryGetValue(uid, out points);
			long remaining = Math.Max(0, t.Finish - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			xml.Append("<users>" + ranking.Count + "</users><remaining>" + remaining + "</remaining><tournamentWin>" + t.Win + "</tournamentWin>");
			xml.Append("<pos>" + pos + "</pos><points>" + points + "</points><timeLimit>" + PollSeconds + "</timeLimit>");
			xml.Append(TournamentUsers("usersUp", t, pos == 0 ? new List<string>() : ranking.Take(pos - 1).Skip(pos - 4)));
			xml.Append(TournamentUsers("usersDown", t, pos == 0 ? new List<string>() : ranking.Skip(pos).Take(3)));
			xml.Append(TournamentUsers("top3Users", t, ranking.Take(3)));
			xml.Append("<allPrizes>" + string.Concat(t.Prizes.Select(p => "<prize><win>" + p + "</win></prize>")) + "</allPrizes>");
			if (t.Finished && pos > 0)
				xml.Append("<end><position>" + pos + "</position><prize>" + t.Prize(pos) + "</prize><points>" + points + "</points></end>");
		}

		private string TournamentUsers(string list, Tournament t, IEnumerable<string> uids)
		{
			StringBuilder xml = new StringBuilder("<" + list + ">");
			foreach (string uid in uids)
			{
				Player p;
				string name = Players.TryGetValue(uid, out p) ? p.Name : uid;
				xml.Append("<user><uid>" + SecurityElement.Escape(uid) + "</uid><fcbid></fcbid><name>" + SecurityElement.Escape(name) + "</name><points>" + t.Points[uid] + "</points></user>");
			}
			return xml.Append("</" + list + ">").ToString();
		}
	}
}
