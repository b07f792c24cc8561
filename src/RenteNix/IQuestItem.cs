namespace RenteNix
{
	// A row of the quests menu.
	public interface IQuestItem
	{
	}
}
