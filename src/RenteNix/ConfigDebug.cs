/*
 * Holds game configuration. ConfigDebug is a scriptable singleton tagged with the asset path
 * ConfigDebug that carries debug switches and mode enums. ConfigGame is a static set of reward and
 * bonus-game coefficients that the games read directly.
 */
using System.Collections.Generic;
using SolvoTix;
using UnityEngine;

namespace RenteNix
{
[CAssetPath("ConfigDebug")]
public class ConfigDebug : CScriptableSingleton<ConfigDebug>
{
    public enum SimulationMode
    {
        none,
        earnings,
        user
    }
    public enum AssetBundleDownloadFrom
    {
        local,
        server
    }
    public enum AssetBundleTest
    {
        loadDirectlyFromAssets,
        loadFromBundle
    }
    [Space(10)]
    public bool          debugMode;

    public bool          allAutomatUnlocked;
    /// <summary>
    /// Read-only access to parsedMachines; it returns the same list instance.
    /// </summary>
    public List<List<string>> OrderedParsedMachines
    {
        get{ return parsedMachines; }
    }
    private List<List<string>> parsedMachines;

}

public static class ConfigGame
{
    public static int  loginReward = 20;

    public static int rewardedVideoRewardCoef = 1;
    public static float multiTournamentVideoRewardCoef = 0.1f;

    public static int rewardedVideoMinimum = 100;

    public static float[] rewardVideoCoefs = new float[] { 1f, 1.2f, 1.4f, 1.6f, 1.8f, 2.5f };

    // coeffs for pinball bonus game
	public static int[] pinballCoefs = new int[] { 5, 10, 20};
    /// <summary>
    /// Indexed by trigger in BonusGameMexicoPinball: 0 is lowest, 1 middle-left, 2 middle and 3
    /// biggest.
    /// </summary>
    public static int[] mexicoPinballCoeffs = new int[] { 7, 5, 3, 10 };
    public static int[] mechPinballCoefs = new int[] { 5, 15, 30 };
    public static int[] leprechaunCoefs = new int[] { 7, 8, 9, 10, 12, 14, 16, 18, 20, 25, 30, 35, 40, 50, 60, 70, 80, 90, 100, 200 };

    public static int dailyBonusCoef = 25;
    public static int levelSelectBonusCoef = 6;
    public static int newLevelBonusCoef = 4;

    public static int smallCreditsPlayerCoef = 4;
}
}
