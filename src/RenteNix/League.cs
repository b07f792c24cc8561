namespace RenteNix
{
	// The player's league points, kept in the saved state.
	public class League
	{
		public long LeaguePoints
		{
			get { return long.Parse(Storage.GetString("leaguePoints", "0")); }
			set { Storage.SetString("leaguePoints", value.ToString()); }
		}

		public string ActualLeagueName = "";
	}
}
