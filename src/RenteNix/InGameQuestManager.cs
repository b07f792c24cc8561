/*
 * Keeps the list of active in-game quests, at most one per machine, and creates new ones on
 * request. The constructor restores quests whose type is stored under "ingamequest_{assetNum}",
 * dropping expired unfinished ones, then loads counters from Storage; the property setters write
 * straight back to Storage. GenerateInGameQuest picks a random unlocked machine without a quest
 * and a random quest type, gated by player level, a maximum count and a minimum interval. The
 * nested builder maps the type strings SYMBOLS, SPINS and BONUS_GAMES to quest classes.
 */
using System;
using System.Collections.Generic;
namespace RenteNix
{

    public class InGameQuestManager
    {

        public int UnlockLevel
        {
            get{ return unlockLevel; }
        }
        private GameManager gm;
        private DifficultyManager difficultyManager;
        private bool questsGenerated;
        private int completedQuestsInPastDays;
        private int maxNumOfQuests;
        /// <summary>
        /// Active quests; GetQuest returns the first one with a matching asset number, and
        /// generation only picks machines that have none.
        /// </summary>
        private List<InGameQuest> inGameQuests = new List<InGameQuest>();
        private List<InGameQuestInfo> inGameQuestTypes = new List<InGameQuestInfo>();
        private InGameQuestBuilder questBuilder = new InGameQuestBuilder();
        /// <summary>
        /// Minutes that must pass after LastQuestTime before another quest is generated; the
        /// constructor overwrites this default and unlockLevel's.
        /// </summary>
        private int generationTime = 360;
        private int unlockLevel = 30;

        #region properties

        public DifficultyManager DifficultyManager
        {
            get { return difficultyManager; }
        }

        public List<InGameQuestInfo> InGameQuestTypes
        {
            get { return inGameQuestTypes; }
        }

        public List<InGameQuest> InGameQuests
        {
            get { return inGameQuests; }
        }

        public bool QuestsGenerated
        {
            get{ return questsGenerated; }
            set
            {
                questsGenerated = value;
                Storage.SetBool("ingamequests_questsGenerated", value);
            }
        }

        public int CompletedQuestsInPastDays
        {
            get{ return completedQuestsInPastDays; }
            set
            {
                completedQuestsInPastDays = value;
                Storage.SetInt("ingamequests_completedQuestsInPastDays", value);
            }
        }

        private DateTime lastQuestDayReset = Utils.Now();

        public DateTime LastQuestDayReset
        {
            get{ return lastQuestDayReset; }
            set
            { 
                lastQuestDayReset = value;
                Storage.SetString("ingamequests_lastQuestDayReset", value.ToString());
            }
        }
        
        /// <summary>
        /// Stored time of the last generation, or null when nothing is stored; assigning null
        /// leaves the stored value unchanged.
        /// </summary>
        private DateTime? LastQuestTime
        {
            get 
            { 
                var lqt = Storage.GetString("lastInGameQuestTime", null);
                if (string.IsNullOrEmpty(lqt)) return null;
                return DateTime.Parse(lqt);    
            }
            set 
            { 
                if (value != null) Storage.SetString("lastInGameQuestTime", value.Value.ToString());
            }
        }

        public int GenerationTime
        {
            get{ return generationTime; }
        }
        #endregion

        public InGameQuestManager(List<InGameQuestInfo> inGameQuestTypes, GameManager gm, int difficultyCoeff, int generationTime, int maxNumOfQuests, int unlockLevel)
        {
            this.inGameQuestTypes = inGameQuestTypes;
            this.generationTime = generationTime;
            this.maxNumOfQuests = maxNumOfQuests;
            difficultyManager = new DifficultyManager(difficultyCoeff);
            this.unlockLevel = unlockLevel;
            this.gm = gm;
            LoadQuests();
            LoadStats();
        }

        /// <summary>
        /// An expired quest that is not done has ClearStats called and is not restored; a done
        /// quest is kept even past its time.
        /// </summary>
        private void LoadQuests()
        {
            foreach (MachineInfo mi in gm.machinesInfo.Values)
            {
                if (Storage.HasKey("ingamequest_" + mi.assetNum))
                {
                    InGameQuest q = questBuilder.CreateQuest(mi.assetNum, this, gm);
                    // CreateQuest returns null for an unknown stored type; no quest is restored then.
                    if (q == null)
                    {
                        continue;
                    }
                    if (q.GetTime().TotalSeconds <= 0 && !q.IsDone())
                    {
                        q.ClearStats();
                    }
                    else
                    {
                        inGameQuests.Add(q);
                    }
                }
            }
        }

        /// <summary>
        /// Missing keys fall back to false, 0 and the current time.
        /// </summary>
        private void LoadStats()
        {
            questsGenerated = Storage.GetBool("ingamequests_questsGenerated", false);
            completedQuestsInPastDays = Storage.GetInt("ingamequests_completedQuestsInPastDays", 0);
            var ldr = Storage.GetString("ingamequests_lastQuestDayReset", null);
            if (ldr != null)
            {
                lastQuestDayReset = DateTime.Parse(ldr);    
            }
            else
            {
                lastQuestDayReset = Utils.Now();
            }
        }

        private bool QuestForMachineExists(int assetNum)
        {
            foreach (InGameQuest q in inGameQuests)
            {
                if (q.AssetNumber == assetNum)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// List.Remove is a no-op for a quest not in the list, but ClearStats still runs on it.
        /// </summary>
        public void RemoveQuest(InGameQuest quest)
        {
            inGameQuests.Remove(quest);
            quest.ClearStats();
        }

        /// <summary>
        /// Returns null below unlockLevel, when no machine qualifies, or when the generation gate
        /// is closed. A machine qualifies when the player has unlocked it, its assetNum is above 0
        /// and it has no current quest.
        /// </summary>
        public InGameQuest GenerateInGameQuest()
        {
            if (gm.ActualLevel < unlockLevel)
            {
                return null;
            }
            var difficulty = difficultyManager.GetDifficulty();

            List<MachineInfo> mis = new List<MachineInfo>();
            foreach (var mi in gm.machinesInfo.Values)
            {
                if (gm.ActualLevel >= mi.unlockLevel && mi.assetNum > 0 && !QuestForMachineExists(mi.assetNum))
                {
                    mis.Add(mi);
                }
            }
            // With a stored time, the gate needs room below maxNumOfQuests and more than
            // generationTime minutes since LastQuestTime; without one, room alone is enough.
            // Either way, !questsGenerated opens the gate even past the maximum.
            bool genNew = LastQuestTime != null ? (inGameQuests.Count < maxNumOfQuests &&
                                                ((Utils.Now().Subtract(LastQuestTime.Value)).TotalMinutes > generationTime)) || !questsGenerated : inGameQuests.Count < maxNumOfQuests || !questsGenerated;
            if (mis.Count > 0 && genNew)
            {
                // Random.Range with ints excludes the upper bound, so both indices stay in range.
                int index = UnityEngine.Random.Range(0, mis.Count);
                int questindex = UnityEngine.Random.Range(0, inGameQuestTypes.Count);
                // For machines without a bonus game, the type is rerolled until it is not
                // BONUS_GAMES.
                if (!mis[index].hasBonusGame)
                {
                    while (inGameQuestTypes[questindex].type == "BONUS_GAMES")
                    {
                        questindex = UnityEngine.Random.Range(0, inGameQuestTypes.Count);
                    }
                }
                var inGameQuestInfo = inGameQuestTypes[questindex];

                var inGameQuest = questBuilder.CreateQuest(inGameQuestInfo, mis[index].assetNum, difficulty, gm);
                inGameQuests.Add(inGameQuest);
                // Advances the stored time by one interval, capped at now. With generationTime 360
                // and a stored minute 0: at minute 500 the stored time becomes 360, so the next
                // quest is allowed after minute 720; at minute 100 it becomes 100.
                if (LastQuestTime != null)
                {
                    LastQuestTime = LastQuestTime.Value.AddMinutes(generationTime);
                    if (LastQuestTime.Value > Utils.Now())
                    {
                        LastQuestTime = Utils.Now();
                    }
                }
                else
                {
                    LastQuestTime = Utils.Now();
                }
                return inGameQuest;
            }
            return null;
        }

        public InGameQuest GetQuest(int assetNumber)
        {
            foreach (InGameQuest q in inGameQuests)
            {
                if (q.AssetNumber == assetNumber)
                {
                    return q;
                }
            }
            return null;
        }

        /// <summary>
        /// Forwards progress of the given type to that machine's quest; machines without a quest
        /// are ignored.
        /// </summary>
        public void CheckQuestProgress(int assetNumber, string type)
        {
            var quest = GetQuest(assetNumber);
            if (quest == null)
            {
                return;
            }
            quest.CheckQuestProgress(type);
        }
        /// <summary>
        /// Maps stored or configured type strings to quest classes; unknown types give null.
        /// </summary>
        private class InGameQuestBuilder
        {

            public InGameQuestBuilder()
            {

            }

            /// <summary>
            /// Restores a saved quest from the type stored per machine; a missing key reads as
            /// "NONE".
            /// </summary>
            public InGameQuest CreateQuest(int assetNum, InGameQuestManager qgm, GameManager gm)
            {
                var type = Storage.GetString("ingamequest_" + assetNum, "NONE");

                switch (type)
                {
                    case "SYMBOLS":
                        return new InGameQuestSymbols(assetNum, qgm, gm);
                    case "SPINS":
                        return new InGameQuestSpins(assetNum, qgm, gm);
                    case "BONUS_GAMES":
                        return new InGameQuestBonusGames(assetNum, qgm, gm);
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Creates a new quest of the configured type at the chosen difficulty.
            /// </summary>
            public InGameQuest CreateQuest(InGameQuestInfo info, int assetNumber, int difficulty, GameManager gm)
            {
                var type = info.type;
                switch (type)
                {
                    case "SYMBOLS":
                        return new InGameQuestSymbols(info, assetNumber, difficulty, gm);
                    case "SPINS":
                        return new InGameQuestSpins(info, assetNumber, difficulty, gm);
                    case "BONUS_GAMES":
                        return new InGameQuestBonusGames(info, assetNumber, difficulty, gm);
                    default:
                        return null;
                }
            }
        }

    }


}
