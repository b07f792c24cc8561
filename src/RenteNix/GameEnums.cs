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

	// The scene that a tutorial step belongs to.
	public enum TutorialMode
	{
		home,
		game
	}

	// What the game's logic may steer a result towards.
	public enum WinAction
	{
		bonusGame
	}

	// The player's counted stats.
	public enum GlobalStatsConstants
	{
		SPINS,
		BIG_WIN,
		MULTI_WIN,
		MYSTERY_WIN,
		SUPER_WILD,
		BONUS_GAME_SHOWN,
		SPECIAL_GAME_MEGAWIN,
		RISK_GAME_WINS,
		RISK_GAME_WINS_3,
		RISK_GAME_WINS_MAX,
		TOURNAMENT_WINS
	}

	// The player's stats summed in credits and experience.
	public enum GlobalStatsLongReloadConstants
	{
		BET_ALL_TIME,
		CREDITS_ALL_TIME,
		CREDITS_MAX_WIN,
		EXPERIENCE_ALL_TIME
	}
}
