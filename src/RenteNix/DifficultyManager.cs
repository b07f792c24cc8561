/*
 * Picks a difficulty for the next in-game quest by weighted random choice, with weights that shift
 * from easy toward medium and then hard as quests are claimed. Three counters are loaded from
 * Storage and written back through their property setters, and they drive the weights. GetWeight
 * maps a counter through an exponential curve capped at maxFuncOutput, and CalculateWeights builds
 * the five-entry list from it. ClaimDifficulty advances the counters and the completed-quest tally
 * held on GameManager.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils = Libs.Utils;

namespace RenteNix
{
	public class DifficultyManager
	{
		public enum difficulty
		{
			easy,
			medium,
			hard,
			quickQuest,
			longQuest,
			none,
		}

		const int maxFuncOutput = 20;
		int numForMax = 6;
		float baseOfFunc;
		int easyCoeff;
		int mediumCoeff;
		int hardCoeff;

		public int ClaimedQuests
		{
			get { return easyCoeff; }
		}

		int EasyCoeff
		{
			get { return easyCoeff; }
			set
			{
				easyCoeff = value;
				Storage.SetInt("ingamequest_difficulty_easy", value);
			}
		}

		int MediumCoeff
		{
			get { return mediumCoeff; }
			set
			{
				mediumCoeff = value;
				Storage.SetInt("ingamequest_difficulty_medium", value);
			}
		}

		int HardCoeff
		{
			get { return hardCoeff; }
			set
			{
				hardCoeff = value;
				Storage.SetInt("ingamequest_difficulty_hard", value);
			}
		}

		public DifficultyManager(int difficultyCoeff)
		{
			// numForMax is the counter value at which GetWeight reaches the cap.
			numForMax = difficultyCoeff;

			// Assigning through the properties writes the loaded values straight back to Storage.
			EasyCoeff = Storage.GetInt("ingamequest_difficulty_easy", 0);
			MediumCoeff = Storage.GetInt("ingamequest_difficulty_medium", 0);
			HardCoeff = Storage.GetInt("ingamequest_difficulty_hard", 0);

			// The base is chosen so that base^numForMax - 1 equals maxFuncOutput; with numForMax 6
			// the base is 21^(1/6) ≈ 1.661.
			baseOfFunc = Mathf.Pow(maxFuncOutput + 1, 1f / numForMax);
		}

		public int GetDifficulty()
		{
			List<KeyValuePair<difficulty, float>> weightedDifficulties = CalculateWeights();
			difficulty answer = Utils.WeightedRandom(weightedDifficulties);
			// The enum's position is returned, so easy is 0 and longQuest is 4.
			return (int) answer;
		}

		public void ClaimDifficulty(GameManager gm)
		{
			// Hard starts counting only once the easy counter has reached numForMax; easy and
			// medium advance on every claim.
			if(EasyCoeff < numForMax)
			{
				EasyCoeff += 1;
				MediumCoeff += 1;
			}
			else
			{
				EasyCoeff += 1;
				MediumCoeff += 1;
				HardCoeff += 1;
			}

			// If more than three hours have passed since the last reset, a new window starts and
			// the tally is zeroed before this claim counts.
			if((Utils.Now().Subtract(gm.quests.inGameQuestManager.LastQuestDayReset)).TotalHours > 3)
			{
				gm.quests.inGameQuestManager.LastQuestDayReset = Utils.Now();
				gm.quests.inGameQuestManager.CompletedQuestsInPastDays = 0;
			}

			gm.quests.inGameQuestManager.CompletedQuestsInPastDays += 1;
		}

		public void ClearDifficulties()
		{
			Storage.DeleteKey("ingamequest_difficulty_easy");
			Storage.DeleteKey("ingamequest_difficulty_medium");
			Storage.DeleteKey("ingamequest_difficulty_hard");
			// The fields are zeroed directly so the setters do not write the deleted keys back.
			easyCoeff = mediumCoeff = hardCoeff = 0;
		}

		float GetWeight(int coeff)
		{
			// With numForMax 6, coeff 0 gives 0, coeff 3 gives about 3.58 and coeff 6 gives 20;
			// anything higher is clamped to 20.
			float result = Mathf.Pow(baseOfFunc, coeff) - 1;
			if(result > maxFuncOutput)
				return maxFuncOutput;
			else
				return result;
		}

		List<KeyValuePair<difficulty, float>> CalculateWeights()
		{
			var result = new List<KeyValuePair<difficulty, float>>();

			// While the easy and medium counters are equal, the weights here sum to 100: with both
			// at 0 they are easy 60, medium 0, hard 0, quick 20 and long 20.
			if(easyCoeff <= numForMax)
			{
				result.Add(new KeyValuePair<difficulty, float>(difficulty.easy, 100 - GetWeight(EasyCoeff) - (2 * 
					maxFuncOutput)));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.medium, GetWeight(MediumCoeff)));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.hard, 0));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.quickQuest, maxFuncOutput));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.longQuest, maxFuncOutput));
			}
			else
			{
				// Past numForMax the easy curve restarts from the excess; with an easy counter of
				// 7, easy ≈ 100 - 60 - 0.661 ≈ 39.3 while medium sits at the cap of 20.
				result.Add(new KeyValuePair<difficulty, float>(difficulty.easy, 100 - (3 * maxFuncOutput) -
				                                               GetWeight(EasyCoeff - numForMax)));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.medium, GetWeight(MediumCoeff)));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.hard, GetWeight(HardCoeff)));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.quickQuest, maxFuncOutput));
				result.Add(new KeyValuePair<difficulty, float>(difficulty.longQuest, maxFuncOutput));
			}

			return result;
		}
	}
}
