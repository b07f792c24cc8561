namespace RenteNix
{
	// An outcome the odds may want for the next play.
	public enum WinAction
	{
		bonusGame
	}
}
