using System;
using System.Collections.Generic;
using System.Text;

namespace RenteNix
{
	// The player's standing on the game's server, as its last replies gave it; kept in the saved state.
	public class OnlineInfo
	{
		// Made once, on the first read.
		public string UserId
		{
			get
			{
				if (!Storage.HasKey("uid"))
				{
					Storage.SetString("uid", Guid.NewGuid().ToString("N"));
				}
				return Storage.GetString("uid");
			}
		}

		public DateTime LastHitTime
		{
			get { return DateTime.FromBinary(long.Parse(Storage.GetString("lastHitTime", "0"))); }
			set { Storage.SetString("lastHitTime", value.ToBinary().ToString()); }
		}

		public long LastHitPointsLeague
		{
			get { return long.Parse(Storage.GetString("lastHitPointsLeague", "0")); }
			set { Storage.SetString("lastHitPointsLeague", value.ToString()); }
		}

		public int LastLeaguePosition
		{
			get { return Storage.GetInt("lastLeaguePosition", 0); }
			set { Storage.SetInt("lastLeaguePosition", value); }
		}

		public int LastLeaguePositionDiff
		{
			get { return Storage.GetInt("lastLeaguePositionDiff", 0); }
			set { Storage.SetInt("lastLeaguePositionDiff", value); }
		}

		public string LastLeagueLevel
		{
			get { return Storage.GetString("lastLeagueLevel", "bronze"); }
			set { Storage.SetString("lastLeagueLevel", value); }
		}

		// Players online; -1 when unknown.
		public int LastOnlineInfo = -1;
		public string SID;

		// The server's cheater flag of its last reply.
		public bool IsCheater { get; private set; }

		public void SetCheater(bool cheater)
		{
			IsCheater = cheater;
		}

		// Name, value pairs as an encrypted query "n=v&n=v".
		public string GetStringForHit(List<string> data)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i + 1 < data.Count; i += 2)
			{
				sb.Append(i == 0 ? "" : "&").Append(data[i]).Append('=').Append(data[i + 1]);
			}
			return new Crypt().GetCrypted(sb.ToString());
		}

		public string LeaguePositionString
		{
			get { return LastLeaguePosition > 0 ? LastLeaguePosition + "." : "offline"; }
		}
	}
}
