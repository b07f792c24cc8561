/*
 * Sets only OverallWin for tournaments, 1.5 or 1.7 for beginner tournaments, and leaves the other
 * coefficients as they already were before the base special-game step.
 */
using UnityEngine;

namespace RenteNix
{
    public class GameLogicTournament : GameLogicEx
    {
        public GameLogicTournament() : base() { }

        public override void RefreshValues()
        {
            BeginRefreshValues();

            coefficients.OverallWin = 1.5f;
            if ((bool)GameManagerStatics.tournamentForBeginner)
            {
                coefficients.OverallWin = 1.7f;
            }
            base.RefreshValues();
        }
    }

}
