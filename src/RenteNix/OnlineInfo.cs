namespace RenteNix
{
	// What the server told about the player: session and user ids and the league position.
	public class OnlineInfo
	{
		public string SID = "";
		public string UserId = "";
		public int LastLeaguePosition;
		public int LastLeaguePositionDiff;

		// The position as shown, or "-" before the server gave one.
		public string LeaguePositionString
		{
			get { return LastLeaguePosition > 0 ? Utils.GetNumber(LastLeaguePosition) + "." : "-"; }
		}
	}
}
