/*
 * Holds game-wide state in static fields that any code can read and write, so values set in one
 * scene stay readable in later ones while the process runs. Nothing here resets or locks them.
 * Tournament and bonus values use the anti-cheat library's obscured types, which keep them encoded
 * in memory.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

namespace RenteNix
{

    /// <summary>
    /// Pairs a machine number with a count of active points. Reset sets both back to zero.
    /// </summary>
    public struct LevelProgressInfo
    {
        public int machineNumber;
        public int numberOfActivePoints;

        public void Reset()
        {
            machineNumber =	numberOfActivePoints = 0;
        }
    }

	public static class GameManagerStatics
	{
		public static ObscuredString gcmSenderId = "YOUR_GCM_SENDER_ID";
		public static string appName = "LuckyPearl";
		public static ObscuredInt hitVersion = 2;

		public static bool firstTimeLoad = true;
		public static int machineToLoad = 1;
		public static List<int> machinesToAnimate = new List<int>();

		/// <summary>
		/// This is nullable, so null means no position has been stored yet.
		/// </summary>
		public static float? homeMachinesPosition;
		public static bool firtsTimeInGame = true;

		public static bool loadMachineFromGame = false;
		/// <summary>
		/// Assigning one of these struct fields copies both values, so later edits to the source do
		/// not change it.
		/// </summary>
		public static LevelProgressInfo lastLevelProgressInfo;
		public static LevelProgressInfo firstLevelProgressInfo;
		public static string tournamentId = null;
		public static ObscuredLong tournamentCredits = 0L;
		public static ObscuredInt tournamentMachineId = 0;
		public static ObscuredInt tournamentBuyIn = 0;
		public static ObscuredInt tournamentBuyInOriginal = 0;
		public static ObscuredInt tournamentMaxBet = 0;
		public static ObscuredBool tournamentForBeginner = false;

		public static SceneMode 			sceneMode = SceneMode.home;
		public static WindowType 			openWindowAtSceneStart = WindowType.none;
		public static ObscuredInt 			openWindowWithFlag = 0;
		public static ObscuredString gcmId = null;
		public static ObscuredString tournamentReBuyItem = "coins_tournament_rebuy";
		public static ObscuredString tournamentReBuyItemBig = "coins_tournament_rebuy_big";
		public static ObscuredString tournamentReBuyItemVeryBig = "coins_tournament_rebuy_verybig";

		/// <summary>
		/// Until assigned, this holds DateTime.MinValue.
		/// </summary>
		public static DateTime serverTime;

		public static ObscuredBool dailyBonusLoadBonusGame = false;
		public static ObscuredInt dailyBonusBet = 0;
	}
}
