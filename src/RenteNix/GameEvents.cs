namespace RenteNix
{
	// LeanTween event ids of the free-coins button (1 is the video reward window's hide).
	public enum EventType
	{
		refreshRewardButtonTime = 10,
		refreshRewardButtonValue
	}

	// LeanTween event ids of the free-coins rows.
	public enum Events
	{
		ON_REWARD_VIDEO_DONE = 20
	}

	public static class LeanTweenExtension
	{
		// LeanTween event ids of the game's progress.
		public enum LeanEvents
		{
			NEW_LEVEL = 30
		}
	}
}
