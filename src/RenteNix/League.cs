using System.Collections.Generic;
using System.Xml.Linq;

namespace RenteNix
{
	// The player's league: the config's leagues by the points they start at, and the player's points.
	public class League : IXmlInfo
	{
		public class LeagueInfo
		{
			public string name;
			public int diamondPercents;
		}

		private const string PointsKey = "leaguePoints";
		private const string LastWindowKey = "lastNewLeagueWindow";

		public string ActualLeagueName = "";
		public List<KeyValuePair<int, LeagueInfo>> leagues = new List<KeyValuePair<int, LeagueInfo>>();

		public League(XElement xel)
		{
			Load(xel);
		}

		public void Load(XElement xel)
		{
			foreach (XElement l in xel.Elements("league"))
			{
				LeagueInfo info = new LeagueInfo { name = l.StringAttribute("name", ""), diamondPercents = l.IntAttribute("diamondPercents", 0) };
				leagues.Add(new KeyValuePair<int, LeagueInfo>(l.IntAttribute("points", 0), info));
			}
		}

		public long LeaguePoints
		{
			get { return long.Parse(Storage.GetString(PointsKey, "0")); }
			set { Storage.SetString(PointsKey, value.ToString()); }
		}

		// The index of the highest league whose points the player has.
		public int LeagueActual
		{
			get
			{
				int idx = 0;
				while (idx + 1 < leagues.Count && LeaguePoints >= leagues[idx + 1].Key)
					idx++;
				return idx;
			}
		}

		// The league last announced by the new-league window.
		public int LastNewLeagueWindow
		{
			get { return Storage.GetInt(LastWindowKey, 0); }
			set { Storage.SetInt(LastWindowKey, value); }
		}

		public KeyValuePair<int, LeagueInfo> GetActualLeague(out int idx)
		{
			idx = LeagueActual;
			return leagues[idx];
		}

		// The points a league starts at; past the last league, the last one's.
		public int GetLeagueLevel(int idx)
		{
			return leagues[System.Math.Min(idx, leagues.Count - 1)].Key;
		}
	}
}
