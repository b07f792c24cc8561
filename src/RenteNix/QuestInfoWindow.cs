/*
 * Shows a queued popup for royal quests whose tracked stat has just reached a value worth
 * reporting. Start looks up each quest in gm.quests.royalQuests by the statName matching a
 * GlobalStatsConstants key, then wires the buttons. Callers report a stat through
 * CheckProgressValueToAdd, which enqueues that quest when CheckProgressValue accepts its current
 * value. TryShow starts ShowInfo, which takes quests off the queue one by one, fills the panel
 * through UpdatePanel and SetToLevel, and runs the show and hide coroutines in turn. The
 * beingShown flag keeps overlapping runs from interleaving, and stopped, set by Hide, ends the
 * loop once the quest on screen has been hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SolvoTix;
using UnityEngine;

namespace RenteNix
{
	public partial class QuestInfoWindow : MonoBehaviourGM
	{
		/// <summary>
		/// Serializable, so these values, each defaulting to 2, can be edited in the Unity
		/// inspector.
		/// </summary>
		[Serializable]
		public class PredefinedDepths
		{
			public int spinsQuest = 2;
			public int tournamentWinsQuest = 2;
			public int bigWinQuest = 2;
			public int mysteryWinQuest = 2;
			public int riskGameWinsMaxQuest = 2;
			public int riskGameWinsQuest = 2;
			public int superWildQuest = 2;
			public int specialGameMegaWinQuest = 2;
			public int bonusGameShownQuest = 2;
		}

		public PredefinedDepths depths = new PredefinedDepths();
		
		[Space(10)]
		public tk2dClippedSprite progressBar;
		public tk2dTextMesh progressBarText;
		public tk2dUIItem claimButton; 
		public tk2dTextMesh claimText;
		public tk2dTextMesh description;

		public tk2dCameraAnchor anchor;

		public tk2dUIItem closeButton;
		
		/// <summary>
		/// First in, first out, with no duplicate check, so a quest reported twice before it is
		/// shown appears twice.
		/// </summary>
		private Queue<RoyalQuest> questQueue = new Queue<RoyalQuest>();
		/// <summary>
		/// Filled once in Start, and List.Find yields null for any key whose statName has no
		/// matching quest.
		/// </summary>
		private Dictionary<GlobalStatsConstants, RoyalQuest> royalQuests = new	Dictionary<GlobalStatsConstants, RoyalQuest>();

		/// <summary>
		/// Quest whose info is on the panel; UpdatePanel and SetToLevel do nothing while it is
		/// null.
		/// </summary>
		private RoyalQuest current;
		/// <summary>
		/// Set by Hide and read by ShowInfo only between quests, so the quest already on screen
		/// still finishes.
		/// </summary>
		private bool stopped;
		private bool close;
		private bool hidden = true;
		/// <summary>
		/// True while one ShowInfo run owns the queue; any later run waits frame by frame until it
		/// clears.
		/// </summary>
		private bool beingShown;

		private void Awake()
		{
			Libs.Assert.IsAssigned(progressBar);
			Libs.Assert.IsAssigned(progressBarText);
			Libs.Assert.IsAssigned(claimButton);
			Libs.Assert.IsAssigned(description);
			Libs.Assert.IsAssigned(anchor);
			Libs.Assert.IsAssigned(claimText);
			Libs.Assert.IsAssigned(closeButton);
			
			anchor.SetOffsetY(50);
		}

		private void Start()
		{
			// Each lookup string matches its enum member's name, so a key gets the quest tracking
			// the same stat.
			royalQuests[GlobalStatsConstants.SPINS] = 
				gm.quests.royalQuests.Find(q => q.statName == "SPINS");

			royalQuests[GlobalStatsConstants.TOURNAMENT_WINS] = 
				gm.quests.royalQuests.Find(q => q.statName == "TOURNAMENT_WINS");
		
			royalQuests[GlobalStatsConstants.BIG_WIN] = 
				gm.quests.royalQuests.Find(q => q.statName == "BIG_WIN");
			
			royalQuests[GlobalStatsConstants.MULTI_WIN] = 
				gm.quests.royalQuests.Find(q => q.statName == "MULTI_WIN");
			
			royalQuests[GlobalStatsConstants.MYSTERY_WIN] = 
				gm.quests.royalQuests.Find(q => q.statName == "MYSTERY_WIN");
			
			royalQuests[GlobalStatsConstants.RISK_GAME_WINS_MAX] = 
				gm.quests.royalQuests.Find(q => q.statName == "RISK_GAME_WINS_MAX");

			royalQuests[GlobalStatsConstants.RISK_GAME_WINS] = 
				gm.quests.royalQuests.Find(q => q.statName == "RISK_GAME_WINS");
			
			royalQuests[GlobalStatsConstants.RISK_GAME_WINS_3] = 
				gm.quests.royalQuests.Find(q => q.statName == "RISK_GAME_WINS_3");
			
			royalQuests[GlobalStatsConstants.SUPER_WILD] = 
				gm.quests.royalQuests.Find(q => q.statName == "SUPER_WILD");
			
			royalQuests[GlobalStatsConstants.SPECIAL_GAME_MEGAWIN] = 
				gm.quests.royalQuests.Find(q => q.statName == "SPECIAL_GAME_MEGAWIN");
			
			royalQuests[GlobalStatsConstants.BONUS_GAME_SHOWN] = 
				gm.quests.royalQuests.Find(q => q.statName == "BONUS_GAME_SHOWN");
		
			// Handlers are attached only after the map is filled.
			Enable();
		}
		
		private void AddQuestToQueue(RoyalQuest rq)
		{
			questQueue.Enqueue(rq);
		}
		
		private void Enable()
		{
			claimButton.enabled = true;
			// Enable and Disable must stay paired, because a second Enable would subscribe each
			// handler twice.
			claimButton.OnClick += GoToQuestMenu;
			
			closeButton.enabled = true;
			closeButton.OnClick += Close;
		}

		private void Disable()
		{
			claimButton.enabled = false;
			claimButton.OnClick -= GoToQuestMenu;
			
			closeButton.enabled = false;
			closeButton.OnClick -= Close;
		}

		private void OnEnable()
		{
			gm.FontObserver.RegisterText(description);
			gm.FontObserver.RegisterText(progressBarText);
			gm.FontObserver.RegisterText(claimText);
		}

		private void OnDisable()
		{
			// The GameManager singleton may already be gone during teardown, so unregistering is
			// skipped then.
			if (!CSingleton<GameManager>.IsNull)
			{
				gm.FontObserver.UnregisterText(description);
				gm.FontObserver.UnregisterText(progressBarText);
				gm.FontObserver.UnregisterText(claimText);
			}
		}

		private void GoToQuestMenu()
		{
			Storage.SetBool("tut_home_quest", true);
			// Only records the window to open at the next scene start; the scene itself is not
			// changed here.
			GameManagerStatics.openWindowAtSceneStart = WindowType.questsMenu;
		}

		private IEnumerator ShowInfo()
		{
			stopped = false;
			// A second TryShow during a run lands here, and once the first run has drained the
			// queue it exits without showing anything.
			while (beingShown)
			{
				yield return new WaitForEndOfFrame();
			}
			
			beingShown = true;
			
			// Quests added while this loop runs are still picked up, because the count is
			// rechecked after each quest.
			while (questQueue.Count > 0 && !stopped)
			{
				current = questQueue.Dequeue();

				UpdatePanel();
                // Each quest is fully shown and then hidden before the next one is taken off the
                // queue.
                yield return StartCoroutine(ShowCurrentQuestInfo(3.4f));
                yield return StartCoroutine(HideCurrentQuestInfo());
            }
			
			// Both flags are reset so the next TryShow starts from a clean state.
			stopped = false;
			beingShown = false;
		}
		
		public void TryShow()
		{
			stopped = false;
			// Every call starts a new coroutine, and beingShown decides which one actually shows.
			StartCoroutine(ShowInfo());
		}

		public void Hide()
		{
			stopped = true;
		}
		
		public void Close()
		{
			close = true;
		}

		public void CheckProgressValueToAdd(GlobalStatsConstants statName)
		{
            // Members that are not listed fall through the switch and are ignored.
            switch (statName)
            {
                case GlobalStatsConstants.SPINS:
		            if (CheckProgressValue(GlobalStatsConstants.SPINS))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.SPINS]);
		            }

                    break;
                
                case GlobalStatsConstants.TOURNAMENT_WINS:
		            if (CheckProgressValue(GlobalStatsConstants.TOURNAMENT_WINS))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.TOURNAMENT_WINS]);
		            }
	                    
		            break;
                
                case GlobalStatsConstants.BIG_WIN:
		            if (CheckProgressValue(GlobalStatsConstants.BIG_WIN))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.BIG_WIN]);
		            }
	                    
		            break;
                
                case GlobalStatsConstants.MYSTERY_WIN:
		            if (CheckProgressValue(GlobalStatsConstants.MYSTERY_WIN))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.MYSTERY_WIN]);
		            }
	                    
		            break;
                
                case GlobalStatsConstants.RISK_GAME_WINS_MAX:
		            if (CheckProgressValue(GlobalStatsConstants.RISK_GAME_WINS_MAX))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.RISK_GAME_WINS_MAX]);
		            }
	                    
		            break;
                
                case GlobalStatsConstants.RISK_GAME_WINS:
		            if (CheckProgressValue(GlobalStatsConstants.RISK_GAME_WINS))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.RISK_GAME_WINS]);
		            }
	                    
		            break;
                
                case GlobalStatsConstants.RISK_GAME_WINS_3:
		            if (CheckProgressValue(GlobalStatsConstants.RISK_GAME_WINS_3))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.RISK_GAME_WINS_3]);
		            }
		            
		            break;
                
                case GlobalStatsConstants.SUPER_WILD:
		            if (CheckProgressValue(GlobalStatsConstants.SUPER_WILD))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.SUPER_WILD]);
		            }

		            break;
                
                case GlobalStatsConstants.SPECIAL_GAME_MEGAWIN:
		            if (CheckProgressValue(GlobalStatsConstants.SPECIAL_GAME_MEGAWIN))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.SPECIAL_GAME_MEGAWIN]);
		            }
	                    
		            break;
                
                case GlobalStatsConstants.BONUS_GAME_SHOWN:
		            if (CheckProgressValue(GlobalStatsConstants.BONUS_GAME_SHOWN))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.BONUS_GAME_SHOWN]);
		            }
	                    
		            break;
                
                case GlobalStatsConstants.MULTI_WIN:
		            if (CheckProgressValue(GlobalStatsConstants.MULTI_WIN))
		            {
	                    AddQuestToQueue(royalQuests[GlobalStatsConstants.MULTI_WIN]);
		            }
	                    
		            break;
            }
		}

		/// <summary>
		/// Decides whether the quest's current stat is worth showing and, if so, stores it in
		/// lastValidShowValue for UpdatePanel. The target level is claimedLevel - 1 once the quest
		/// is done, and otherwise the lower of the achieved and claimed levels. Example with a
		/// target end value of 100 and an info value of 25: 99 and 100 pass as one below or equal,
		/// 50 passes as a multiple of 25, 60 fails, and 120 fails for passing the end value.
		/// </summary>
		private bool CheckProgressValue(GlobalStatsConstants questType)
		{
			// Nothing is shown below the quest unlock level.
			if (gm.ActualLevel < gm.QuestUnlockLevel)
			{
				return false;
			}
			
			var statNumber = (int) gm.globalStats.GetStat(royalQuests[questType].statName);
			// A zero stat is rejected here, because otherwise 0 % iterator would be 0 and the
			// quest would show.
			if (statNumber == 0)
			{
				return false;
			}

			var endLevel = royalQuests[questType].GetAchievedLevel(statNumber);
			var claimedLevel = royalQuests[questType].ClaimedLevel;
			int value;
			int iterator = 0;
			if (royalQuests[questType].IsDone(endLevel))
			{
				value = royalQuests[questType].GetEndValue(claimedLevel - 1);
				iterator = royalQuests[questType].GetInfoValue(claimedLevel - 1);
			}
			else
			{
				if (endLevel <= claimedLevel)
				{
					value = royalQuests[questType].GetEndValue(endLevel);
					iterator = royalQuests[questType].GetInfoValue(endLevel);
				}
				else
				{
					value = royalQuests[questType].GetEndValue(claimedLevel);
					iterator = royalQuests[questType].GetInfoValue(claimedLevel);
				}
			}

			// A stat beyond the target end value is never shown.
			if (value < statNumber)
			{
				return false;
			}
			
			if (statNumber == value - 1 || statNumber == value)
			{
				royalQuests[questType].lastValidShowValue = statNumber;  

				return true;
			}
			
            // Without this check a zero iterator would make the modulo below divide by zero.
            if (iterator > 0)
            {
                if (statNumber % iterator == 0)
                {
                    royalQuests[questType].lastValidShowValue = statNumber;  

                    return true;
                }
            }

			return false;
		}

		/// <summary>
		/// Picks the target level the same way CheckProgressValue does. In the done case it shows
		/// the live stat, and in the other cases it shows the value saved when the quest was
		/// queued.
		/// </summary>
		private void UpdatePanel()
		{
			if (current == null) return;

			var statNumber = (int) gm.globalStats.GetStat(current.statName);
			var endLevel = current.GetAchievedLevel(statNumber);
			var claimedLevel = current.ClaimedLevel;
			
			if (current.IsDone(endLevel))
			{
				SetToLevel(statNumber, claimedLevel - 1);
			}
			else
			{
				if (endLevel <= claimedLevel)
				{
					SetToLevel(current.lastValidShowValue, endLevel);
				}
				else
				{
					SetToLevel(current.lastValidShowValue, claimedLevel);
				}
			}
		}

		private void SetToLevel(int statValue, int lvl)
		{
			if (current == null) return;

			// Target end value for the chosen level; it feeds both the description and the
			// progress bar.
			var end = current.GetEndValue(lvl);
			
			// The translation key is built from the quest's stat name, and the end value is
			// formatted into that text.
			description.text = 
				string.Format(CSingleton<CTranslation>.Instance.GetText("Quests." + current.statName), Utils.GetNumber(end, 9));
			description.transform.localScale = new Vector3(current.textScale, current.textScale, 1);
						
			// Only an exact match counts as completed, so a value short of the end, such as 99 of
			// 100, still shows a partial bar.
			if (statValue == end)
			{
				progressBarText.text = CSingleton<CTranslation>.Instance.GetText("Base.Completed");
				
				claimText.text = CSingleton<CTranslation>.Instance.GetText("Base.Claim");

				progressBar.ClipRect = new Rect(0, 0, 1, 1);
			}
			else
			{
				progressBarText.text = 
					Utils.GetNumber(statValue, 9) + " / " + Utils.GetNumber(end, 9);
			
				// Example: 50 of 100 gives a clip width of 0.5, so half the bar is visible;
				// Clamp01 keeps the width between 0 and 1.
				var result = Mathf.Clamp01((float) statValue / end);
				progressBar.ClipRect = new Rect(0, 0, result, 1);

				claimText.text = CSingleton<CTranslation>.Instance.GetText("Base.GetInfo");
			}
		}
    }
}
