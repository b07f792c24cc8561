/*
 * Picks a scripted outcome for the next spin, or none, from level, credits and global stats.
 * Checks run in a fixed order, and the first match wins: a limited rescue win for low-level
 * players short of credits, a pattern win on the second spin of five-reel machines, and guaranteed
 * max-bonus bonus games at set early points.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

namespace RenteNix
{
    public class GameLogicSafe : ObjectGM
    {

        /// <summary>
        /// Grants at most three rescue wins, and only to players at level 40 or lower whose credits
        /// minus the current bet are under three max bets. The counter increment is saved at once.
        /// </summary>
        private bool WannaForceWin(int numSpins)
        {
            if ((int)gm.ActualLevel > 40)
                return false;

            if (gm.ForcedWins >= 3)
                return false;

            // Example: 1,000 credits, bet 100 and max bet 400 give 900 < 1,200, so the win is
            // forced.
            long creditsBeforeBet = (long)gm.ActualCredits - (int)gm.ActualBet;
            if (creditsBeforeBet >= ((int)gm.ActualMaxBet * 3))
                return false;

            gm.ForcedWins++;
            Storage.Save();
            return true;
        }

        public GameSafeCombination WannaSafeCombination(out int value)
        {
            value = 0;
            // Reset on every call, so the max-bonus flag only holds for the spin that returns
            // bonusGame.
            gm.gameLogic.coefficients.WinInBonusGameMaxBonus = false;
            int bonusGameShown = (int)gm.globalStats.GetStat(GlobalStatsConstants.BONUS_GAME_SHOWN);
            int numSpins = (int)gm.globalStats.GetStat(GlobalStatsConstants.SPINS);
            if (WannaForceWin(numSpins))
                return GameSafeCombination.rescueWin;

            if (numSpins == 2 && gm.machine.NumberOfSlots == 5)
            {
                int[] values = new int[] { 5 };
                // The array has one entry, so value is always 5 here, and it stays 0 for every
                // other outcome.
                value = values[UnityEngine.Random.Range(0, values.Length)];
                return GameSafeCombination.winPattern;
            }

            if (numSpins == 4 && bonusGameShown == 0 && (int)gm.ActualLevel == 1)
            {
                gm.gameLogic.coefficients.WinInBonusGameMaxBonus = true;
                return GameSafeCombination.bonusGame;
            }

            // Matches while exactly one bonus game has been shown, so it can repeat until the
            // bonus-game count changes.
            if ((int)gm.ActualLevel == 5 && bonusGameShown == 1)
            {
                gm.gameLogic.coefficients.WinInBonusGameMaxBonus = true;
                return GameSafeCombination.bonusGame;
            }

            return GameSafeCombination.none;
        }
    }
}
