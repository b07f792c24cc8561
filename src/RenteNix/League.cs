using System.Collections.Generic;
using System.Xml.Linq;

namespace RenteNix
{
	// The leagues by the points they need; a league adds its diamond percents.
	public class League
	{
		public class LeagueInfo
		{
			public int points;
			public float diamondPercents;
		}

		private readonly List<LeagueInfo> leagues = new List<LeagueInfo>();

		public int LeaguePoints { get; set; }

		public League(XElement node)
		{
			foreach (XElement l in node.Elements("league"))
				leagues.Add(new LeagueInfo { points = l.IntAttribute("points", 0), diamondPercents = l.FloatAttribute("diamondPercents", 0f) });
		}

		// The highest league that the player's points reach, keyed by the points it needs.
		public KeyValuePair<int, LeagueInfo> GetActualLeague(out int index)
		{
			index = 0;
			for (int i = 1; i < leagues.Count; i++)
				if (LeaguePoints >= leagues[i].points)
					index = i;
			return new KeyValuePair<int, LeagueInfo>(leagues[index].points, leagues[index]);
		}
	}
}
