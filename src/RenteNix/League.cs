namespace RenteNix
{
	// The player's league as the server last told it.
	public class League
	{
		public string ActualLeagueName = "";
		public int LeaguePoints;
	}
}
