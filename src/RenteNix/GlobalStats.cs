/*
 * Keeps each stat as a decimal string under "stat_" plus its name, which lets long values be
 * stored even though PlayerPrefs has no long type. The purchase totals are floats under their own
 * keys.
 */
namespace RenteNix
{
	// The player's counted stats and the money spent, kept in the saved state.
	public class GlobalStats
	{
		public long GetStat(string name)
		{
			// long.Parse throws if the stored text is not a whole number.
			return long.Parse(Storage.GetString("stat_" + name, "0"));
		}

		public long GetStat(GlobalStatsConstants stat)
		{
			return GetStat(stat.ToString());
		}

		public long GetStat(GlobalStatsLongReloadConstants stat)
		{
			return GetStat(stat.ToString());
		}

		public float CREDITS_BUY_MONEY
		{
			get { return Storage.GetFloat("CREDITS_BUY_MONEY", 0f); }
			set { Storage.SetFloat("CREDITS_BUY_MONEY", value); }
		}

		public float CREDITS_BUY_MONEY_NORMAL
		{
			get { return Storage.GetFloat("CREDITS_BUY_MONEY_NORMAL", 0f); }
			set { Storage.SetFloat("CREDITS_BUY_MONEY_NORMAL", value); }
		}

		public void IncStat(GlobalStatsConstants stat, long amount)
		{
			// Read, add, write back. Members of the two enum types that share a name read the same
			// key.
			Storage.SetString("stat_" + stat, (GetStat(stat) + amount).ToString());
		}
	}
}
