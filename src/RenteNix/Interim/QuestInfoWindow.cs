namespace RenteNix
{
	// Interim, for issue 12 only (issue 11 brings in the tree's QuestInfoWindow): quests take no progress.
	public class QuestInfoWindow : MonoBehaviourGM
	{
		public void CheckProgressValueToAdd(GlobalStatsConstants statName)
		{
		}
	}
}
