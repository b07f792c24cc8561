using System.Collections.Generic;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using SolvoTix;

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
		public Probabilities probabilities;
		public PayLines payLines;
		public Dictionary<string, BonusGameInfo> bonusGames = new Dictionary<string, BonusGameInfo>();
		public League league;
		public Bundle bundle = new Bundle();
		private XElement machinesConfig;
		private int maxBetPerLevel;

		// The world that the home map shows.
		public int WorldIndex { get; set; }
		public ObscuredLong ActualBet { get; set; }
		public ObscuredLong MinimalBet { get; set; }
		public ObscuredLong lastSpinBet { get; set; }
		public ObscuredInt lastBonusGameScatterNum { get; set; }
		// The chance that a bonus game steers to its big prizes.
		public float bonusGameWinChance = 0.5f;

		public bool TournamentMode
		{
			get { return GameManagerStatics.tournamentId != null; }
		}

		public ObscuredInt ActualLevel { get; set; }
		public ObscuredLong ActualCredits { get; set; }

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
			machinesConfig = config.Element("machines");
			foreach (XElement xel in config.Element("bonusGames").Elements("bonusGame"))
			{
				bonusGames[xel.StringAttribute("name", "")] = new BonusGameInfo(xel);
			}
			league = new League(config.Element("leagues"));
			MinimalBet = ActualBet = lastSpinBet = config.IntAttribute("minBet", 1);
			maxBetPerLevel = config.IntAttribute("maxBetPerLevel", 1);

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

		// The highest bet of a level; null means the player's level.
		public long GetOldMaxBetForLevel(int? level)
		{
			return maxBetPerLevel * (long)(level ?? (int)ActualLevel);
		}

		// Takes the machine's play config as the current machine's.
		public void LoadMachineConfig(int num)
		{
			machineInfo = GetMachineInfo(num);
			foreach (XElement xel in machinesConfig.Elements("machine"))
			{
				if (xel.IntAttribute("num", 0) == num)
				{
					machine = new MachineConfig(xel);
					probabilities = new Probabilities(xel);
					payLines = new PayLines(xel);
				}
			}
		}

		public bool WinActionWanted(WinAction action)
		{
			return UnityEngine.Random.value < bonusGameWinChance;
		}

		public void ClearTournament()
		{
			GameManagerStatics.tournamentId = null;
			GameManagerStatics.tournamentMachineId = 0;
		}

		public void UnloadAssets()
		{
			UnityEngine.Resources.UnloadUnusedAssets();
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
