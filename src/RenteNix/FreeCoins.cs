/*
 * Reads the free-coin section of the config into a table of per-type wait times and rewards, plus
 * the video reward settings, and works out a video's coin reward from the player's level. XML
 * types that do not parse as a FreeCoinsEnum are skipped, and a later item of the same type
 * replaces an earlier one.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SolvoTix;

namespace RenteNix
{
	// The free-coin rewards of the config: <freeCoins videoReward videoSeconds><item type seconds reward maxReward/></freeCoins>.
	public class FreeCoins : IXmlInfo
	{
		public enum FreeCoinsEnum
		{
			fcbShare,
			fcbLike,
			video,
			moreGames
		}

		public class FreeCoinsInfo
		{
			public int secondsToNext;
			public long reward;
			public long maxReward;
		}

		private readonly Dictionary<FreeCoinsEnum, FreeCoinsInfo> infos = new Dictionary<FreeCoinsEnum, FreeCoinsInfo>();

		// The server may change both.
		public long RewardVideoDefault = ConfigGame.rewardedVideoMinimum;
		public int RewardVideoSeconds;

		// A video's coins at the player's level, never under the minimum.
		public long RewardVideoCoins
		{
			get
			{
				float cf = CSingleton<GameManager>.Instance.store.GetActualLevelCoefficient();
				// Example: a default of 1000, a coefficient of 1.5 and a level coefficient of 2
				// give 3000; any product under rewardedVideoMinimum gives the minimum.
				return System.Math.Max(ConfigGame.rewardedVideoMinimum, (long)(RewardVideoDefault * ConfigGame.rewardedVideoRewardCoef * cf));
			}
		}

		public void Load(XElement xel)
		{
			if (xel == null)
				return;
			// The current values serve as defaults, so a missing attribute keeps what the
			// initializer or an earlier load set.
			RewardVideoDefault = xel.IntAttribute("videoReward", (int)RewardVideoDefault);
			RewardVideoSeconds = xel.IntAttribute("videoSeconds", RewardVideoSeconds);
			foreach (XElement item in xel.Elements("item"))
			{
				FreeCoinsEnum type;
				// Case-sensitive, so "Video" does not match; numeric text also parses, so "2"
				// gives video.
				if (System.Enum.TryParse(item.StringAttribute("type", ""), out type))
					infos[type] = new FreeCoinsInfo { secondsToNext = item.IntAttribute("seconds", 0), reward = item.IntAttribute("reward", 0), maxReward = item.IntAttribute("maxReward", 0) };
			}
		}

		public string GetName(FreeCoinsEnum type)
		{
			return type.ToString();
		}

		public FreeCoinsInfo GetInfo(FreeCoinsEnum type)
		{
			FreeCoinsInfo fci;
			// An unknown type gets a new all-zero info instead of null, and that info is not added
			// to the table.
			return infos.TryGetValue(type, out fci) ? fci : new FreeCoinsInfo();
		}
	}
}
