using UnityEngine;

namespace RenteNix
{
	// A row of the quests menu.
	public interface IQuestItem
	{
		string Init(QuestsMenuWindow qw, int ind);
		void ClaimReward();
		void ShowWinEffect(Vector3 pos);
	}
}
