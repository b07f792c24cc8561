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
		public Machine machine;
		public Quests quests;
		public TutorialInfo tutorial;
		public GlobalStats globalStats = new GlobalStats();
		public Probabilities probabilities;
		public MachineBundles bundle = new MachineBundles();
		public League league = new League();
		public OnlineInfo onlineInfo = new OnlineInfo();
		// The bets on offer, each with the level from which it is.
		public Dictionary<int, int> bets = new Dictionary<int, int>();
		public int lastSpinBet;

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
			probabilities = new Probabilities(config.Element("probabilities"));
			foreach (XElement xel in config.Element("bets").Elements("bet"))
			{
				bets[xel.IntAttribute("value", 0)] = xel.IntAttribute("level", 1);
			}

			// A first start gets the config's starting level and credits.
			ActualLevel = Storage.GetInt(LevelKey, config.IntAttribute("startLevel", 1));
			ActualCredits = long.Parse(Storage.GetString(CreditsKey, config.IntAttribute("startCredits", 0).ToString()));

			FontObserver = new TranslationObserver();

			tutorial = new TutorialInfo();
			tutorial.Load(Utils.LoadConfigXML("tutorial").Root);
			quests = new Quests();
			quests.Load();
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

		public void SaveStats()
		{
			SavePlayer();
		}

		public MachineConfig LoadConfig(int asset)
		{
			return new MachineConfig(Utils.LoadConfigXML("machine" + asset).Root);
		}

		public tk2dSpriteCollectionData MachineCollectionData
		{
			get { return machine != null ? machine.collectionData : null; }
		}

		public bool TournamentMode
		{
			get { return GameManagerStatics.tournamentId != null; }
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

		public MachineInfo GetMachineInfo(int num)
		{
			MachineInfo mi;
			return machinesInfo.TryGetValue(num, out mi) ? mi : null;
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
