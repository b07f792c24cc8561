/*
 * Computes special-scatter and collection-item probabilities fresh on each property read. A base
 * probability is scaled by how close the bet is to the level's max bet, using a sine curve with a
 * floor. For progress-based features it is then raised or lowered in tiers by progress, and the
 * result is clamped to [floor, 1].
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace RenteNix
{
    public class GameLogicSpecial : ObjectGM
    {
        public ObscuredFloat SpecialScatter
        {
            get { return GetSpecialScatterProbability(); }
        }
        public ObscuredFloat CollectionItem
        {
            get { return GetCollectionItemProbability(); }
        }

        private SpecialGameType SpecialGameTypeForMachine
        {
            get { return gm.machineInfo.specialGameType; }
        }

        #region HELP METHODS
        private float GetSpecialScatterProbability()
        {
            float prob = 0;
            int spins = (int)gm.globalStats.GetStat(GlobalStatsConstants.SPINS);
            // Machine types not listed in the switch keep the initial 0.
            switch (SpecialGameTypeForMachine)
            {
                case SpecialGameType.megaWin:
                    
                    float defprob = gm.probabilities.specialScatter;
                    prob = CalculationScaleProb(defprob, 0.35f);
                    
                    // First-time boost: until a mega win happens, outside tournaments and under
                    // 3,000 spins, the scaled value is replaced by three times the base, capped at
                    // 1.
                    if ((bool)gm.HadMegaWin == false && gm.TournamentMode == false && spins < 3000)
                    {
                        prob = Mathf.Clamp01(defprob * 3f);
                    }
                    break;
                case SpecialGameType.multiply:
                case SpecialGameType.freespins:
                case SpecialGameType.blazingBitches:
                    prob = gm.probabilities.specialScatter;
                    break;
                case SpecialGameType.megaWinProgress:
                    float defprobMegaWin = gm.probabilities.specialScatter;
                    prob = CalculationScaleProb(defprobMegaWin, 0.1f);
                    // Unlike megaWin, this case adds the progress tiers driven by
                    // gm.specialGameValue.
                    prob = CalculationScaleProbProgress(prob, (int)gm.specialGameValue, 0.01f);
                    if ((bool)gm.HadMegaWinProgress == false && gm.TournamentMode == false && spins < 3000)
                    {
                        prob = Mathf.Clamp01(defprobMegaWin * 3f);
                    }
                    break;
            }
            return prob;
        }

        private float CalculationScaleProb(float defProb, float lowerLimitForChanceScatter = 0.35f)
        {
            int levelMaxBet = gm.GetOldMaxBetForLevel((int)gm.ActualLevel);
            // The bet ratio times 126 degrees is capped at 90, so bets of about 71% of max or more
            // get the full base. For example, half the max bet gives sin(63°) ≈ 0.89, and a
            // quarter gives sin(31.5°) ≈ 0.52 before the floor.
            float proportionOfValuePlayerBET_MAXBET = ((int)gm.ActualBet / (float)levelMaxBet) * 90 * 1.4f;
            if (proportionOfValuePlayerBET_MAXBET > 90)
                proportionOfValuePlayerBET_MAXBET = 90;
            float playerBetLvlDependency = Mathf.Sin((Mathf.PI * proportionOfValuePlayerBET_MAXBET) / 180);
            if (playerBetLvlDependency < lowerLimitForChanceScatter)
                playerBetLvlDependency = lowerLimitForChanceScatter;

            return defProb * playerBetLvlDependency;
        }

        private float GetCollectionItemProbability()
        {
            float baseProb = (float)gm.quests.collectionQuests[gm.machineInfo.assetNum].probability;
            int spinsNeeded = gm.quests.collectionQuests[gm.machineInfo.assetNum].needed;
            int spinsCollected = gm.quests.collectionQuests[gm.machineInfo.assetNum].collected;

           
            float prob = CalculationScaleProb(baseProb, 0.1f);
            // The expression reduces to collected × 10, so 5 collected gives 50 (unchanged), and
            // 10 or more collected gives 100 or more, which no tier touches.
            prob = CalculationScaleProbProgress(prob, (spinsNeeded - (spinsNeeded - spinsCollected)) * 10, 0.01f);
            return prob;
        }

        private float CalculationScaleProbProgress(float defProb, float progressMultValue, float lowerLimitForChanceScatter = 0.01f)
        {
            float prob = defProb;
            // Progress tiers: 80–99 quarters the value, 60–79 halves it, 40–59 keeps it, 20–39
            // doubles it and under 20 quadruples it, so lower progress means higher odds. 100 or
            // more keeps the value, and the clamps below apply to every case.
            if (progressMultValue < 100 && progressMultValue >= 80)
            {
                prob = prob / 4;
                if (prob > 1)
                    prob = 1;
            }
            if (progressMultValue < 80 && progressMultValue >= 60)
            {
                prob = prob / 2;
                if (prob > 1)
                    prob = 1;
            }
            if (progressMultValue < 60 && progressMultValue >= 40)
            {
                if (prob > 1)
                    prob = 1;
            }
            if (progressMultValue < 40 && progressMultValue >= 20)
            {
                prob = prob * 2;
                if (prob > 1)
                    prob = 1;
            }
            if (progressMultValue < 20)
            {
                prob = prob * 4;
            }
            if (prob > 1)
                prob = 1;
            if (prob < lowerLimitForChanceScatter)
                prob = lowerLimitForChanceScatter;

            return prob;
        }
        #endregion
    }
}
