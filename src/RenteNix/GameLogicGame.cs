/*
 * Computes the odds coefficients for normal play on every refresh. RefreshValues first resets
 * everything to neutral and clears the bonus-game override, then branches on the stored logic
 * profile. brainA, brainB and brainC get a level-scaled bonus boost and a balance-driven hold.
 * brainP gets a tighter hold. brainS gets low-credit boosts plus cuts near fixed level windows. A
 * last override neutralises the odds for some high-level players before the base class applies
 * special-game overrides and rebuilds the weak-symbol tables.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

namespace RenteNix
{
    public class GameLogicGame : GameLogicEx
    {
        /// <summary>
        /// Only acts when the current level lies inside [startLevel, endLevel]. It estimates how
        /// many spins at the current bet reach the middle of the window's last level and lowers the
        /// odds in tiers as the player's credits come closer to covering those spins.
        /// </summary>
        private void GoToSinkRefreshValue(int startLevel, int endLevel)
        {
            // Experience per spin is taken as twice the bet.
            var experiencePerSpin = (int)gm.ActualBet;
            experiencePerSpin += (int)gm.ActualBet;
            var actualLevelRefVal = (int)gm.ActualLevel;
            if (actualLevelRefVal >= startLevel && actualLevelRefVal <= endLevel)
            {
                float sumExperienceNeededForNextLevel = 0;
                // Adds the experience sizes from the current level to endLevel - 1, counting the
                // last one at half. For example, at level 73 in window 73–75 the sum is size(73) +
                // 0.5 × size(74).
                for (int i = actualLevelRefVal; i < endLevel; i++)
                {
                    if (i == endLevel - 1)
                    {
                        sumExperienceNeededForNextLevel += gm.GetLevelExperienceSize(i) * 0.5f;
                        continue;
                    }
                    sumExperienceNeededForNextLevel += gm.GetLevelExperienceSize(i);
                }
                var playerNeededExperience = sumExperienceNeededForNextLevel - gm.ActualExperience;
                // Example: with a bet of 100 (200 experience per spin) and 10,000 experience
                // needed, the result is 50 spins.
                int realyNeededSpinsNumber = (int)(playerNeededExperience / experiencePerSpin);
                int playerSpinsInThisBet = (int)((long)gm.ActualCredits / (int)gm.ActualBet);
                // Equals the affordable spins plus the needed spins, so it exceeds
                // realyNeededSpinsNumber whenever credits cover at least one bet.
                int spinsInThisBet = (int)(((long)gm.ActualCredits + realyNeededSpinsNumber * 1f * (int)gm.ActualBet) / (int)gm.ActualBet);

                // Applied whenever the level is in the window, even if no tier below is chosen, so
                // it replaces any OverallWin set earlier by BasicStartlogic.
                coefficients.OverallWin = 1f;
                coefficients.SpecialSymbol = 0;

                //jak duzo wiecej spinow mu potrzeba
                int moreSpinsNeeded = realyNeededSpinsNumber - playerSpinsInThisBet;

                // A negative value would mean credits already cover more than the needed spins, so
                // it is floored at 0, which selects the strongest tier.
                if (moreSpinsNeeded < 0)
                    moreSpinsNeeded = 0;

                //cannot reduce spins to less than needed
                if (spinsInThisBet > realyNeededSpinsNumber && realyNeededSpinsNumber > 0)
                {
                    // Tiers by spins still missing: 0–10, 11–20, 21–40, 41–70 and above 70. Each
                    // step raises OverallWin and GlobalWin and lowers WeakCoefficient. For
                    // example, 50 needed spins with 3,000 credits at bet 100 leaves 20 missing,
                    // which selects OverallWin 0.25.
                    if (moreSpinsNeeded <= 10)
                    {
                        //bardzo blisko to musi zastopowac
                        coefficients.OverallWin = 0f;
                        coefficients.WeakCoefficient = 100000000.0f;
                        coefficients.WeakSymbolsNumber = 3;
                        coefficients.GlobalWin = 0f;
                        coefficients.SpecialSymbol = 0f;
                    }
                    else if (moreSpinsNeeded > 10 && moreSpinsNeeded <= 20)
                    {
                        //bardzo jeszcze blisko
                        coefficients.OverallWin = 0.25f;
                        coefficients.WeakCoefficient = 100000000.0f;
                        coefficients.WeakSymbolsNumber = 3;
                        coefficients.GlobalWin = 0f;
                        coefficients.SpecialSymbol = 0f;
                    }
                    else if (moreSpinsNeeded > 20 && moreSpinsNeeded <= 40)
                    {
                        //troche dalej
                        coefficients.OverallWin = 0.30f;
                        coefficients.WeakCoefficient = 100000f;
                        coefficients.WeakSymbolsNumber = 3;
                        coefficients.GlobalWin = 0.5f;
                        coefficients.SpecialSymbol = 0f;
                    }
                    else if (moreSpinsNeeded > 40 && moreSpinsNeeded <= 70)
                    {
                        //troche dalej
                        coefficients.OverallWin = 0.5f;
                        coefficients.WeakCoefficient = 1000f;
                        coefficients.WeakSymbolsNumber = 3;
                        coefficients.GlobalWin = 0.6f;
                        coefficients.SpecialSymbol = 0.25f;
                    }
                    else
                    {
                        //jeszcze dalej
                        coefficients.OverallWin = 0.80f;
                        coefficients.WeakCoefficient = 100.0f;
                        coefficients.WeakSymbolsNumber = 3;
                        coefficients.GlobalWin = 0.8f;
                        coefficients.SpecialSymbol = 0.5f;
                    }
                }
            }
        }

        /// <summary>
        /// Raises OverallWin, plus bonusWin, when credits are low for the level band. Levels
        /// outside 1–38, or credits at or above a band's top threshold, leave OverallWin unchanged.
        /// For example, level 8 with 600 credits gives 1.8.
        /// </summary>
        private void BasicStartlogic(float bonusWin = 0)
        {
            var actualLevelRefVal = (int)gm.ActualLevel;
            var actualCredits = (long)gm.ActualCredits;
            if (actualLevelRefVal > 0 && actualLevelRefVal <= 5)
            {
                if (actualCredits < 150)
                    coefficients.OverallWin = 2.2f + bonusWin;
                else if (actualCredits < 250)
                    coefficients.OverallWin = 1.8f + bonusWin;
                else if (actualCredits < 500)
                    coefficients.OverallWin = 1.4f + bonusWin;
            }

            if (actualLevelRefVal > 5 && actualLevelRefVal <= 10)
            {
                if (actualCredits < 500)
                    coefficients.OverallWin = 2.2f + bonusWin;
                else if (actualCredits < 750)
                    coefficients.OverallWin = 1.8f + bonusWin;
                else if (actualCredits < 1000)
                    coefficients.OverallWin = 1.4f + bonusWin;
            }

            if (actualLevelRefVal > 10 && actualLevelRefVal <= 20)
            {
                if (actualCredits < 500)
                    coefficients.OverallWin = 2.2f + bonusWin;
                else if (actualCredits < 1000)
                    coefficients.OverallWin = 1.8f + bonusWin;
                else if (actualCredits < 1700)
                    coefficients.OverallWin = 1.4f + bonusWin;
            }

            if (actualLevelRefVal > 20 && actualLevelRefVal <= 30)
            {
                if (actualCredits < 1500)
                    coefficients.OverallWin = 1.8f + bonusWin;
                else if (actualCredits < 2500)
                    coefficients.OverallWin = 1.4f + bonusWin;
                else if (actualCredits < 4000)
                    coefficients.OverallWin = 1.2f + bonusWin;
            }

            if (actualLevelRefVal > 30 && actualLevelRefVal <= 38)
            {
                if (actualCredits < 2500)
                    coefficients.OverallWin = 1.3f + bonusWin;
                else if (actualCredits < 5000)
                    coefficients.OverallWin = 1.2f + bonusWin;
                else if (actualCredits < 10000)
                    coefficients.OverallWin = 1.1f + bonusWin;
            }

        }

        /// <summary>
        /// Maps one strength value onto all five coefficients, with 1 as neutral.
        /// </summary>
        private void SetCompleteWin(float win)
        {
            // OverallWin never goes below 0.8, so values under 0.8 act only through the weak,
            // global and special coefficients.
            coefficients.OverallWin = Mathf.Clamp(win, 0.8f, 10f);
            // 10 raised to ((1 - clamp(win, 0.1, 1)) × 10). A win of 1 gives 1, a win of 0.5 gives
            // 100,000, and any win at or below 0.1 gives 1e9.
            coefficients.WeakCoefficient = Mathf.Pow(10f, (1 - Mathf.Clamp(win, 0.1F, 1f)) * 10);
            coefficients.WeakSymbolsNumber = 3;
            coefficients.GlobalWin = Mathf.Clamp(win, 0.5f, 1f);
            // Squared and clamped, for example 0.7 gives 0.49, and any win of 1 or more gives 1.
            coefficients.SpecialSymbol = Mathf.Clamp(win * win, 0f, 1f);
        }

        /// <summary>
        /// Sets the odds from how far the player's credits, net of purchased coins and adjusted by
        /// LogicBonusCoins, stand relative to `hardest` times the level's old max bet. Below that
        /// target the odds rise, and above it they fall. It then moves the purchase and bonus
        /// counters toward zero.
        /// </summary>
        private void TheHold(int hardest = 25, float minNewOverallWin = 0.5f, float maxNewOveralWin = 2f, float bonusNewOverallWin = 0)
        {
            var cost = gm.GetOldMaxBetForLevel() * hardest;
            // Purchased coins are subtracted so that bought credits count as no progress. The
            // result is floored at 0.
            float playerCreditsWon = (float)gm.ActualCredits - gm.CoinsPurchased + gm.LogicBonusCoins;

            if (playerCreditsWon < 0)
                playerCreditsWon = 0;
            float playerLossWinRatio = playerCreditsWon / cost;

            float newOverallWin = 1.0f;
            // With playerCreditsWon at 0, the float division gives infinity, so the clamp below
            // picks the maximum.
            var progressFactor = 1 / playerLossWinRatio;
            if (progressFactor > 1)
            {
                // Both branches use the same formula. For example, with cost 10,000 and net
                // credits 5,000 the factor is 2, giving 1.5. Net credits of 20,000 give a factor
                // of 0.5 and a value of 0.75, which is then clamped up to the minimum.
                newOverallWin = 1 + (progressFactor - 1) / 2;
            }
            else if (progressFactor < 1)
            {
                newOverallWin = 1 + (progressFactor - 1) / 2;
            }
            newOverallWin = Mathf.Clamp(newOverallWin, minNewOverallWin, maxNewOveralWin);
            if (progressFactor > 1)
            {
                // Added after the clamp and only below the target, so the result can exceed
                // maxNewOveralWin.
                newOverallWin = newOverallWin + bonusNewOverallWin;
            }
            SetCompleteWin(newOverallWin);
            //decrement purchase ratio if not zero
            if (gm.CoinsPurchased > 0)
            {
                // Each refresh removes 20% of the bet from the purchase counter, so the effect of
                // a purchase fades over later spins.
                gm.CoinsPurchased -= (int)(gm.ActualBet * 0.2f);
                if (gm.CoinsPurchased < 0)
                    gm.CoinsPurchased = 0;
            }
            //if bonus is negative then boost it
            if (gm.LogicBonusCoins < 0)
            {
                // Negative bonus is raised by 35% of the bet and capped at 0, so the positive
                // branch below does not run on the same call.
                gm.LogicBonusCoins += (int)(gm.ActualBet * 0.35f);
                if (gm.LogicBonusCoins > 0)
                    gm.LogicBonusCoins = 0;
            }
            //decrement bonus if positive
            if (gm.LogicBonusCoins > 0)
            {
                gm.LogicBonusCoins -= (int)(gm.ActualBet * 0.35f);
                if (gm.LogicBonusCoins < 0)
                    gm.LogicBonusCoins = 0;
            }
        }

        /// <summary>
        /// Inside the level window, sets the bonus-game override to bonusCoef. With
        /// progressiveBonusCalc the value falls linearly to 0 at endBonusLevel. For example, window
        /// 6–50 at level 28 gives 4 × 0.5 = 2. Each assignment triggers a bonus-spin refresh.
        /// </summary>
        private void TheBonusStar(int startBonusLevel, int endBonusLevel, float bonusCoef, bool progressiveBonusCalc = false)
        {
            var actualLevelRefVal = (int)gm.ActualLevel;
            if (actualLevelRefVal >= startBonusLevel && actualLevelRefVal <= endBonusLevel)
            {
                var bonus = 1f;
                if (progressiveBonusCalc)
                {
                    float step = (float)(actualLevelRefVal - startBonusLevel) / (float)(endBonusLevel - startBonusLevel);
                    bonus = 1f - step;
                }
                coefficients.BonusGameCoefficientOverride = bonusCoef * bonus;
            }
        }  

        public override void RefreshValues()
        {
            // Must come first so the weak-table rebuild flag reflects only this refresh's changes.
            BeginRefreshValues();

            coefficients.OverallWin = 1f;
            coefficients.WeakCoefficient = 1f;
            coefficients.WeakSymbolsNumber = 0;

            coefficients.GlobalWin = 1.0f;
            coefficients.SpecialSymbol = 1.0f;

            // Cleared on every refresh so that an override only lasts while TheBonusStar keeps
            // setting it.
            gm.gameLogic.coefficients.BonusGameCoefficientOverride = -1f;
            var curentLogicRefVal = gm.gameLogic.CurentLogic;
            var actualLevelRefVal = (int)gm.ActualLevel;
            var actualCredits = (long)gm.ActualCredits;
            if (curentLogicRefVal == Logics.brainA || curentLogicRefVal == Logics.brainB || curentLogicRefVal == Logics.brainC)
            {
                TheBonusStar(6, 50, 4f, true);

                // Lower levels get a higher target multiple and a wider OverallWin range. Level 0
                // or negative falls to the last branch.
                if (actualLevelRefVal > 0 && actualLevelRefVal <= 20)
                    TheHold(80, 0.8f, 4f);
                else if (actualLevelRefVal > 20 && actualLevelRefVal <= 50)
                    TheHold(70, 0.7f, 3f);
                else if (actualLevelRefVal > 50 && actualLevelRefVal <= 100)
                    TheHold(60, 0.7f, 1.4f);
                else
                    TheHold(50, 0.7f, 1.3f);
            }

            else if (curentLogicRefVal == Logics.brainP)
            {
                TheHold(25, 0.45f, 1.4f);
            }

            else if (curentLogicRefVal == Logics.brainS)
            {
                BasicStartlogic(0);
                // Pairs by index with endLevelArr into eleven non-overlapping windows, so at most
                // one of them can change the coefficients.
                int[] startLevelArr = { 73, 83, 108, 113, 128, 148, 163, 178, 183, 198, 203 };
                int[] endLevelArr = { 75, 85, 110, 115, 130, 150, 165, 180, 185, 200, 205 };
                for (int i = 0; i < startLevelArr.Length; i++)
                {
                    GoToSinkRefreshValue(startLevelArr[i], endLevelArr[i]);
                }
            }
            if (gm.StartDate != null)
            {
                // DateTime.ParseExact throws FormatException if StartDate is not exactly in
                // yyyyMMdd form.
                DateTime startDate = DateTime.ParseExact(gm.StartDate, "yyyyMMdd", null);
                DateTime otherDate = new DateTime(2016, 12, 21);

                if (startDate < otherDate)
                {
                    if ((int)gm.ActualLevel > 180)
                    {
                        // SetCompleteWin(1) returns everything to neutral except
                        // WeakSymbolsNumber, which becomes 3 instead of 0.
                        SetCompleteWin(1);
                    }
                }
            }
            else
            {
                if ((long)gm.ActualCredits > 100000000 && (int)gm.ActualLevel > 200)
                {
                    SetCompleteWin(1);
                }
            }
            // Last, so special-game overrides win and the weak tables are rebuilt once.
            base.RefreshValues();
        }

        public GameLogicGame() : base() { }
    }
}
