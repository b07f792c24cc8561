using System.Collections.Generic;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using SolvoTix;
using UnityEngine;

namespace RenteNix
{
	// The persistent heart of the game: its config, the player's saved state and the objects that
	// every script reaches as gm.
	[CSingleton(true)]
	public class GameManager : CSingleton<GameManager>
	{
		private const string LevelKey = "level";
		private const string CreditsKey = "credits";

		private bool inited;

		public TranslationObserver FontObserver { get; private set; }
		public Urls urls;
		public WorldsInfo worlds;
		public Dictionary<int, MachineInfo> machinesInfo = new Dictionary<int, MachineInfo>();
		public MachineInfo machineInfo;
		public MachineConfig machine;
		public Quests quests;
		public TutorialInfo tutorial;
		public Bundle bundle = new Bundle();
		// The bets on offer, each with the level from which it is.
		public Dictionary<int, int> bets = new Dictionary<int, int>();
		public int lastSpinBet;
		public PayLines payLines;
		public Dictionary<string, BonusGameInfo> bonusGames = new Dictionary<string, BonusGameInfo>();

		// The world that the home map shows.
		public int WorldIndex { get; set; }
		public ObscuredLong MinimalBet { get; set; }
		public ObscuredInt lastBonusGameScatterNum { get; set; }
		// The chance that a bonus game steers to its big prizes.
		public float bonusGameWinChance = 0.5f;

		public ObscuredInt ActualLevel { get; set; }
		public ObscuredLong ActualCredits { get; set; }
		public bool isSpinning;
		public long lastBigWin;
		public long lastSpecialGameWin;

		#region player
		// The name shown to the player and to rivals; a guest without a name is "Guest".
		public string DisplayPlayerName
		{
			get { return string.IsNullOrEmpty(PlayerName) ? "Guest" : PlayerName; }
		}
		#endregion

		#region rate and share
		public bool GameRated { get { return Storage.GetInt("gameRated", 0) == 1; } set { Storage.SetInt("gameRated", value ? 1 : 0); } }
		public System.DateTime LastRateHavingFunTime { get { return Utils.GetDateTimePref("lastRateHavingFunTime"); } set { Utils.SetDateTimePref("lastRateHavingFunTime", value); } }
		public System.DateTime ShareFCBLastTime { get { return Utils.GetDateTimePref("shareFCBLastTime"); } set { Utils.SetDateTimePref("shareFCBLastTime", value); } }
		public int ShareFCBCounter { get { return Storage.GetInt("shareFCBCounter", 0); } set { Storage.SetInt("shareFCBCounter", value); } }

		// A share is offered at most once a day.
		public bool CanShowFCBShare()
		{
			return (System.DateTime.Now - ShareFCBLastTime).TotalHours >= 24;
		}

		public void OpenRateUs()
		{
			Application.OpenURL(urls.Get("google_play"));
		}
		#endregion

		#region tournament
		public void ClearTournament()
		{
			GameManagerStatics.tournamentId = null;
			GameManagerStatics.tournamentCredits = 0L;
			GameManagerStatics.tournamentMachineId = 0;
			GameManagerStatics.tournamentBuyIn = 0;
			GameManagerStatics.tournamentBuyInOriginal = 0;
			GameManagerStatics.tournamentMaxBet = 0;
			GameManagerStatics.tournamentForBeginner = false;
		}

		// Adds to the player's own credits, not to a tournament's.
		public void IncRealCredits(long credits, bool save)
		{
			ActualCredits += credits;
			if (save)
				SavePlayer();
		}
		#endregion

		// The player towards the game's server.
		public OnlineInfo onlineInfo = new OnlineInfo();
		public League league;
		public GlobalStats globalStats = new GlobalStats();
		public FreeCoins freeCoins = new FreeCoins();
		// Minutes between the timed posts of the player's stats.
		public int HitServerTime = 5;
		public string wantedVersion;
		public string PlayerName { get { return Storage.GetString("playerName"); } set { Storage.SetString("playerName", value); } }
		public bool HasPlayerName { get { return !string.IsNullOrEmpty(PlayerName); } }
		public bool PlayerIsGuest { get { return Storage.GetInt("guest", 1) == 1; } set { Storage.SetInt("guest", value ? 1 : 0); } }
		public ObscuredString FcbId { get { return Storage.GetString("fcbId"); } set { Storage.SetString("fcbId", value); } }
		public string AvatarURL { get { return Storage.GetString("avatarUrl"); } set { Storage.SetString("avatarUrl", value); } }
		public bool TournamentMode { get { return !string.IsNullOrEmpty(GameManagerStatics.tournamentId); } }
		// The coins for installing the promoted app.
		public int PromoAppReward { get; private set; }
		// Odds, store and rewards.
		private XElement config;
		public GameLogicEx gameLogic;
		public Store store;
		public Probabilities probabilities;
		public ObscuredInt ActualBet { get; set; }
		public ObscuredLong ActualExperience { get; set; }
		public ObscuredLong lastSpinWin;
		public ObscuredInt specialGameValue;
		public ObscuredBool HadMegaWin, HadMegaWinProgress;
		public bool SpecialGameMultiplyRunning, SpecialGameFreespinsRunning, SpecialGameBlazingBitchesRunning;
		public long DoubleXPTimeTicks { get { return LongPref("doubleXP"); } set { Storage.SetString("doubleXP", value.ToString()); } }
		// Bought coins, which the odds do not count as won; fades as the player bets.
		public long CoinsPurchased { get { return LongPref("coinsPurchased"); } set { Storage.SetString("coinsPurchased", value.ToString()); } }
		public long LogicBonusCoins { get { return LongPref("logicBonusCoins"); } set { Storage.SetString("logicBonusCoins", value.ToString()); } }
		public int ForcedWins { get { return Storage.GetInt("forcedWins", 0); } set { Storage.SetInt("forcedWins", value); } }
		// The first day played, yyyyMMdd; null if not known.
		public string StartDate { get { return Storage.HasKey("startDate") ? Storage.GetString("startDate") : null; } set { Storage.SetString("startDate", value); } }

		protected override void Init()
		{
			InitGameManager();
		}

		// Loads the config and the saved player once; later calls do nothing.
		public void InitGameManager()
		{
			if (inited)
			{
				return;
			}
			inited = true;

			XElement config = Utils.LoadConfigXML("game").Root;
			urls = new Urls(config.Element("urls"));
			foreach (XElement xel in config.Element("machines").Elements("machine"))
			{
				MachineInfo mi = new MachineInfo(xel);
				machinesInfo[mi.num] = mi;
			}
			worlds = new WorldsInfo(config.Element("worlds"));
			league = new League(config.Element("leagues"));
			foreach (XElement xel in config.Element("bets").Elements("bet"))
			{
				bets[xel.IntAttribute("value", 0)] = xel.IntAttribute("level", 1);
			}
			foreach (XElement xel in config.Element("bonusGames").Elements("bonusGame"))
			{
				bonusGames[xel.StringAttribute("name", "")] = new BonusGameInfo(xel);
			}
			MinimalBet = config.IntAttribute("minBet", 1);

			// A first start gets the config's starting level and credits.
			ActualLevel = Storage.GetInt(LevelKey, config.IntAttribute("startLevel", 1));
			ActualCredits = long.Parse(Storage.GetString(CreditsKey, config.IntAttribute("startCredits", 0).ToString()));

			FontObserver = new TranslationObserver();
			PromoAppReward = config.IntAttribute("promoAppReward", 0);
			// The language chosen in the settings, else the system's.
			CSingleton<CTranslation>.Instance.SetLanguage(Storage.HasKey("Language") ? Storage.GetString("Language") : null);

			this.config = config;
			store = new Store();
			store.Load(config);
			probabilities = new Probabilities();
			probabilities.Load(config);
			freeCoins = new FreeCoins();
			freeCoins.Load(config.Element("freeCoins"));
			tutorial = new TutorialInfo();
			tutorial.Load(Utils.LoadConfigXML("tutorial").Root);
			quests = new Quests();
			quests.Load();
			ActualBet = ActualMaxBet;
			CreateGameLogic();
			CSingleton<AdManager>.Instance.InitAdManager();
			CSingleton<CPromoManager>.Instance.SetResponseParser(new LinqPromoResponseParser());
			CSingleton<CPromoManager>.Instance.RefreshInfo();
		}

		private static long LongPref(string key)
		{
			return long.Parse(Storage.GetString(key, "0"));
		}

		// Builds the tournament's or the game's odds from the config, with the current machine's own.
		public void CreateGameLogic()
		{
			if (gameLogic != null)
				gameLogic.Free();
			gameLogic = TournamentMode ? (GameLogicEx)new GameLogicTournament() : new GameLogicGame();
			gameLogic.LoadGame(config);
			if (machineInfo != null)
				gameLogic.LoadMachine(MachineElement(machineInfo.num));
		}

		private XElement MachineElement(int num)
		{
			foreach (XElement xel in config.Element("machines").Elements("machine"))
				if (xel.IntAttribute("num", 0) == num)
					return xel;
			return null;
		}

		// The experience a level takes to finish.
		public long GetLevelExperienceSize(int level)
		{
			return GetOldMaxBetForLevel(level) * 10;
		}

		public int QuestUnlockLevel
		{
			get { return quests.inGameQuestManager.UnlockLevel; }
		}

		public int ActualMaxBet
		{
			get { return GetOldMaxBetForLevel(); }
		}

		// The highest bet on offer at the level, by default the player's.
		public int GetOldMaxBetForLevel(int? level = null)
		{
			int lvl = level ?? ActualLevel;
			int max = 0;
			foreach (KeyValuePair<int, int> b in bets)
			{
				if (b.Value <= lvl && b.Key > max)
					max = b.Key;
			}
			return max;
		}

		public void IncActualCredits(long amount)
		{
			ActualCredits += amount;
		}

		public void AddPurchasedCoins(long coins)
		{
			CoinsPurchased += coins;
		}

		// No machine here keeps weak-symbol tables: nothing reads them.
		public void RefreshWeakSymbolsProbabilities()
		{
		}

		public void SaveStats()
		{
			SavePlayer();
		}

		public MachineConfig LoadConfig(int asset)
		{
			foreach (XElement xel in config.Element("machines").Elements("machine"))
				if (xel.IntAttribute("assetNum", xel.IntAttribute("num", 0)) == asset)
					return new MachineConfig(xel);
			return null;
		}

		public tk2dSpriteCollectionData MachineCollectionData
		{
			get
			{
				Machine m = Utils.FindComponentByObjectTag<Machine>("machine");
				return m ? m.collectionData : null;
			}
		}

		public MachineInfo GetMachineInfo(int num)
		{
			MachineInfo mi;
			return machinesInfo.TryGetValue(num, out mi) ? mi : null;
		}

		// The machine with the highest unlock level that the level reaches.
		public int GetMachineByLevel(int level)
		{
			int num = 0;
			int best = int.MinValue;
			foreach (KeyValuePair<int, MachineInfo> m in machinesInfo)
			{
				if (m.Value.unlockLevel <= level && m.Value.unlockLevel > best)
				{
					best = m.Value.unlockLevel;
					num = m.Key;
				}
			}
			return num;
		}

		// Takes the machine's play config as the current machine's.
		public void LoadMachineConfig(int num)
		{
			machineInfo = GetMachineInfo(num);
			XElement xel = MachineElement(num);
			if (xel != null)
			{
				machine = new MachineConfig(xel);
				probabilities.LoadMachine(xel);
				payLines = new PayLines(xel);
			}
		}

		public bool WinActionWanted(WinAction action)
		{
			return UnityEngine.Random.value < bonusGameWinChance;
		}

		public MachineInfo GetMachineInfoByAssetNum(int assetNum)
		{
			foreach (MachineInfo mi in machinesInfo.Values)
			{
				if (mi.assetNum == assetNum)
					return mi;
			}
			return null;
		}

		// The machine spun most, as counted under machineSpins<num>; null before any.
		public MachineInfo GetFavoriteMachine()
		{
			MachineInfo fav = null;
			foreach (MachineInfo mi in machinesInfo.Values)
			{
				if (Storage.GetInt("machineSpins" + mi.num) > (fav == null ? 0 : Storage.GetInt("machineSpins" + fav.num)))
				{
					fav = mi;
				}
			}
			return fav;
		}

		// Frees what a download or a scene left loaded.
		public void UnloadAssets()
		{
			Resources.UnloadUnusedAssets();
		}

		public void SavePlayer()
		{
			Storage.SetInt(LevelKey, ActualLevel);
			Storage.SetString(CreditsKey, ActualCredits.ToString());
			Storage.Save();
		}

		private void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				SavePlayer();
			}
		}

		private void OnApplicationQuit()
		{
			SavePlayer();
		}
	}
}
