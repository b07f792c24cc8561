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

			// A first start gets the config's starting level and credits.
			ActualLevel = Storage.GetInt(LevelKey, config.IntAttribute("startLevel", 1));
			ActualCredits = long.Parse(Storage.GetString(CreditsKey, config.IntAttribute("startCredits", 0).ToString()));

			FontObserver = new TranslationObserver();
			// The language chosen in the settings, else the system's.
			CSingleton<CTranslation>.Instance.SetLanguage(Storage.HasKey("Language") ? Storage.GetString("Language") : null);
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
