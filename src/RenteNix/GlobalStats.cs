namespace RenteNix
{
	// The player's counted stats, kept in the saved prefs.
	public class GlobalStats
	{
		public long GetStat(GlobalStatsConstants c)
		{
			return Get("stat_" + c);
		}

		public long GetStat(GlobalStatsLongReloadConstants c)
		{
			return Get("stat_" + c);
		}

		public void IncStat(GlobalStatsConstants c, long add)
		{
			Storage.SetString("stat_" + c, (GetStat(c) + add).ToString());
		}

		private static long Get(string key)
		{
			return long.Parse(Storage.GetString(key, "0"));
		}
	}
}
