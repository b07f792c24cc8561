namespace RenteNix
{
	// Interim, for issue 12 only (issue 11 brings in the tree's Quests): no quest is done yet.
	public class Quests : ObjectGM
	{
		public int GetNumDoneQuests()
		{
			return 0;
		}
	}
}
