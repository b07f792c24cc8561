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
		public Machine machine;

		public ObscuredInt ActualLevel { get; set; }
		public ObscuredLong ActualCredits { get; set; }
		public bool isSpinning;
		public long lastBigWin;
		public long lastSpecialGameWin;
		public MachineBundles bundle = new MachineBundles();
		public GlobalStats globalStats = new GlobalStats();
		public Quests quests = new Quests();
		public GameLogicEx gameLogic = new GameLogicEx();
		public OnlineInfo onlineInfo = new OnlineInfo();
		public League league;
		private List<KeyValuePair<int, float>> maxBets = new List<KeyValuePair<int, float>>();

		#region player
		public string PlayerName { get { return Storage.GetString("playerName"); } set { Storage.SetString("playerName", value); } }
		public string FcbId { get { return Storage.GetString("fcbId"); } set { Storage.SetString("fcbId", value); } }
		public string AvatarURL { get { return Storage.GetString("avatarURL"); } set { Storage.SetString("avatarURL", value); } }
		public bool PlayerIsGuest { get { return Storage.GetInt("playerIsGuest", 1) == 1; } set { Storage.SetInt("playerIsGuest", value ? 1 : 0); } }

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
		public bool TournamentMode
		{
			get { return GameManagerStatics.tournamentId != null; }
		}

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
			foreach (XElement xel in config.Element("maxBets").Elements("maxBet"))
			{
				maxBets.Add(new KeyValuePair<int, float>(xel.IntAttribute("level", 1), xel.IntAttribute("bet", 1)));
			}

			// A first start gets the config's starting level and credits.
			ActualLevel = Storage.GetInt(LevelKey, config.IntAttribute("startLevel", 1));
			ActualCredits = long.Parse(Storage.GetString(CreditsKey, config.IntAttribute("startCredits", 0).ToString()));

			FontObserver = new TranslationObserver();
		}

		public MachineInfo GetMachineInfo(int num)
		{
			MachineInfo mi;
			return machinesInfo.TryGetValue(num, out mi) ? mi : null;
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

		// The machine played most, or null before any was played.
		public MachineInfo GetFavoriteMachine()
		{
			MachineInfo fav = null;
			foreach (MachineInfo mi in machinesInfo.Values)
			{
				if (Storage.GetInt("spins_" + mi.assetNum, 0) > (fav == null ? 0 : Storage.GetInt("spins_" + fav.assetNum, 0)))
					fav = mi;
			}
			return fav;
		}

		// The highest bet of the level (the player's by default): that of the last config step at or below it.
		public float GetOldMaxBetForLevel(int? level = null)
		{
			int lvl = level ?? ActualLevel;
			float bet = 1f;
			foreach (KeyValuePair<int, float> step in maxBets)
			{
				if (step.Key <= lvl)
					bet = step.Value;
			}
			return bet;
		}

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
