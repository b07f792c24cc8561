namespace RenteNix
{
	// The player's counted stats, kept in the saved prefs.
	public class GlobalStats
	{
		public long GetStat(string name)
		{
			return long.Parse(Storage.GetString("stat_" + name, "0"));
		}

		public long GetStat(GlobalStatsConstants stat)
		{
			return GetStat(stat.ToString());
		}

		public void IncStat(GlobalStatsConstants stat, long amount)
		{
			Storage.SetString("stat_" + stat, (GetStat(stat) + amount).ToString());
		}
	}
}
