namespace RenteNix
{
	// The scene whose tutorial steps apply.
	public enum TutorialMode
	{
		game,
		home
	}
}
