// Stand-in for the game's server: the league and statistics post and the action logs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
	public class Player
	{
		public string Uid, Name, Sid;
		public long Points, Credits;
		public int Level;
		public DateTime LastSeen;
	}

	public partial class Server
	{
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
		// League levels by the points they start at, lowest first.
		public readonly List<KeyValuePair<string, long>> LeagueLevels = new List<KeyValuePair<string, long>>
		{
			new KeyValuePair<string, long>("bronze", 0), new KeyValuePair<string, long>("silver", 1000), new KeyValuePair<string, long>("gold", 10000)
		};
		// The ad and video settings sent with every league reply, by the element names the game reads.
		public readonly Dictionary<string, string> AdSettings = new Dictionary<string, string>
		{
			{ "adsBetween", "180" }, { "adsUnity", "4" }, { "vReward", "100" }, { "vSecs", "180" }, { "adLevel", "8" },
			{ "startAppN", "3" }, { "adsBannerMinimalLevel", "2" }, { "adsBannerOn", "1" }, { "crossSellPromoN", "13" }
		};
		public readonly HashSet<string> Cheaters = new HashSet<string>();
		public string WantedAppVersion;
		// The action records received, by player, in order.
		public readonly Dictionary<string, List<string>> ActionLogs = new Dictionary<string, List<string>>();
		public bool ActionLogging = true;
		public int ActionBatch = 25;

		public string LeagueLevel(long points)
		{
			return LeagueLevels.Last(l => points >= l.Value).Key;
		}

		// The players of the player's league, most points first.
		public List<Player> Board(Player p)
		{
			string level = LeagueLevel(p.Points);
			return Players.Values.Where(o => LeagueLevel(o.Points) == level).OrderByDescending(o => o.Points).ThenBy(o => o.Uid).ToList();
		}

		public static bool IsOnline(Player p)
		{
			return DateTime.UtcNow - p.LastSeen < TimeSpan.FromMinutes(5);
		}

		// Records the player's statistics; answers the place in its league, the players online and the settings.
		[Route("server")]
		private Reply League(Request r)
		{
			string uid = r.Data["uid"];
			long points;
			if (string.IsNullOrEmpty(uid) || !long.TryParse(r.Data["points"], out points))
			{
				return Reply.Xml("<r><error>1</error></r>");
			}
			Player p;
			if (!Players.TryGetValue(uid, out p))
			{
				p = Players[uid] = new Player { Uid = uid, Sid = Guid.NewGuid().ToString("N") };
			}
			p.Name = r.Data["name"];
			p.Points = points;
			p.Level = int.Parse(r.Data["level"] ?? "0");
			p.Credits = long.Parse(r.Data["cr"] ?? p.Credits.ToString());
			p.LastSeen = DateTime.UtcNow;
			int pos = Board(p).IndexOf(p) + 1;
			StringBuilder xml = new StringBuilder("<r><ver>" + r.Data["ver"] + "</ver><error>0</error><sid>" + p.Sid + "</sid>");
			xml.Append("<league><pos>" + pos + "</pos><level>" + LeagueLevel(points) + "</level></league><online>" + Players.Values.Count(IsOnline) + "</online>");
			xml.Append("<timestamp>" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "</timestamp>");
			if (Cheaters.Contains(uid))
			{
				xml.Append("<messageType>cheater</messageType>");
			}
			if (WantedAppVersion != null)
			{
				xml.Append("<wAppVer>" + WantedAppVersion + "</wAppVer>");
			}
			foreach (KeyValuePair<string, string> s in AdSettings)
			{
				xml.Append("<" + s.Key + ">" + s.Value + "</" + s.Key + ">");
			}
			xml.Append(ActionLogging ? "<auTurnOn>1</auTurnOn>" : "<auTurnOff>1</auTurnOff>");
			return Reply.Xml(xml.Append("</r>").ToString());
		}

		// Keeps a batch of "action;time;values" records; answers whether logging stays on and the batch size.
		[Route("au")]
		private Reply ActionLog(Request r)
		{
			string uid = r.Data["uid"];
			if (string.IsNullOrEmpty(uid) || r.Data["dt"] == null)
			{
				return Reply.Encrypted("<r><state>error</state></r>");
			}
			List<string> log;
			if (!ActionLogs.TryGetValue(uid, out log))
			{
				log = ActionLogs[uid] = new List<string>();
			}
			log.AddRange(r.Data["dt"].Split('|', StringSplitOptions.RemoveEmptyEntries));
			return Reply.Encrypted("<r><state>ok</state><turnOff>" + (ActionLogging ? 0 : 1) + "</turnOff><anum>" + ActionBatch + "</anum></r>");
		}
	}
}
