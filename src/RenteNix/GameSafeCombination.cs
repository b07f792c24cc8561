namespace RenteNix
{
	// A spin's forced outcome.
	public enum GameSafeCombination
	{
		none,
		rescueWin,
		winPattern,
		bonusGame
	}
}
