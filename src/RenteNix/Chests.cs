using System.Collections.Generic;
using UnityEngine;

namespace RenteNix
{
	// The row of video-reward chests: each pays the video reward at its step's coefficient.
	public class Chests : MonoBehaviourGM
	{
		[SerializeField] VideoRewardWindow videoRewardWindow;
		[SerializeField] List<TreasureChest> treasureChests;

		// Chests before opened were paid; the chest at opened is the one just won.
		public void FillChests(int opened)
		{
			for (int i = 0; i < treasureChests.Count; i++)
			{
				TreasureChest chest = treasureChests[i];
				chest.SetReward(Mathf.RoundToInt(gm.freeCoins.RewardVideoCoins * ConfigGame.rewardVideoCoefs[i]));
				chest.SetFirstChest(i == opened);
				if (i < opened)
					chest.SetAlreadyOpened();
				else if (i == opened)
					chest.SetChestToClaim();
				chest.ActivateChest();
			}
		}

		// The coins fly out of the chest won last, and the turn moves on.
		public void SpawnCoinsInNextChest()
		{
			treasureChests[videoRewardWindow.ReturnChestsOpened()].SpawnCoins();
			videoRewardWindow.IncreaseChestsOpened();
		}

		// The chest whose turn it is lights up; after the last one the row is done.
		public void EnableNextChest()
		{
			int next = videoRewardWindow.ReturnChestsOpened();
			if (next > 0 && next < treasureChests.Count)
				treasureChests[next].Show();
		}
	}
}
