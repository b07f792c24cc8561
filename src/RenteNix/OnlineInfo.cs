namespace RenteNix
{
	// The player's standing as the server last told it; no position yet reads "offline".
	public class OnlineInfo
	{
		public int LastLeaguePosition;
		public int LastLeaguePositionDiff;

		public string LeaguePositionString
		{
			get { return LastLeaguePosition > 0 ? LastLeaguePosition + "." : "offline"; }
		}
	}
}
