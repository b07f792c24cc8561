namespace RenteNix
{
	public enum SceneMode
	{
		home,
		game
	}

	public enum WindowType
	{
		none,
		dialog,
		machineInfo,
		videoRewardBooster,
		questsMenu,
		questBubble,
		tournamentWinWindow,
		enterName
	}

	public enum SpecialGameType
	{
		none,
		megaWin,
		megaWinProgress,
		multiply,
		freespins,
		blazingBitches,
		wilds
	}
}
