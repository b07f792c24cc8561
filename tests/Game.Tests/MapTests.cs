/*
 * Plays the home map through HomeController and GameManager against the server test base, whose
 * Bundles dictionary decides which downloads succeed. StartHome sets the player's level, loads the
 * home scene and returns its controller; Tile and Dialog fetch a machine tile and the shared
 * dialog. Tests click tiles and world buttons, answer the dialog, wait with RunUntilAnswered or
 * Host.RunUntil, and then check the world index, map positions, downloaded files, tile states and
 * the loaded machine. The picker and info windows are assembled from parts in the test, the way
 * the home scene holds them.
 */
using System.IO;
using System.Linq;
using RenteNix;
using UnityEngine;
using Xunit;
using Part = Example.Scenes;

namespace Game.Tests
{
	// The home map: the worlds from the config, the way between them, the machine tiles and the
	// machine info window; bundles come from the server stand-in.
	public class MapTests : ServerTest
	{
		private static HomeController StartHome(int level, System.Action scene = null)
		{
			// The manager is initialised before the level is set and the scene starts, so the
			// scene reads this level.
			GameManager.Instance.InitGameManager();
			GameManager.Instance.ActualLevel = level;
			// The optional scene callback is handed to StartAt; InfoWindow uses it to add its
			// window to the home scene.
			GameStartTests.StartAt("loaderhome", scene);
			Host.Run(60);
			return GameObject.FindWithTag("homeController").GetComponent<HomeController>();
		}

		private static MachineIcon Tile(HomeController home, int num)
		{
			// Single throws if no tile, or more than one, carries the number.
			return home.MachineIcons.Single(i => i.machineInfo.num == num);
		}

		private static DialogVindow Dialog()
		{
			return GameObject.FindWithTag("windows").GetComponent<Windows>().dialog;
		}

		[Fact]
		public void WorldsComeFromTheConfigWithTheirMachines()
		{
			StartHome(1);
			WorldsInfo worlds = GameManager.Instance.worlds;
			// Two worlds come from the config; an index past the end reads as null rather than
			// throwing.
			Assert.Equal(2, worlds.Count);
			Assert.Equal((1, 1, 4, 6, false), (worlds[0].firstMachine, worlds[0].firstMachineLevel, worlds[0].lastMachine, worlds[0].lastMachineLevel, worlds[0].hasComingSoon));
			Assert.Equal((3, 10, 5, 12, true, true), (worlds[1].firstMachine, worlds[1].firstMachineLevel, worlds[1].lastMachine, worlds[1].lastMachineLevel, worlds[1].hasComingSoon, worlds[1].bundle));
			Assert.Null(worlds[2]);
		}

		[Fact]
		public void NextWorldDownloadsItsBundleFirstAndTheParallaxFollows()
		{
			HomeController home = StartHome(1);
			WorldAnother next = home.worlds[0].worldNext;
			Assert.True(next.downloadButton.gameObject.activeSelf);

			// The server lacks the bundle: the download fails and says so.
			next.anotherWorldButton.SimulateClick();
			Host.Run(30);
			Assert.Equal("World 1 needs a download.", Dialog().message.text);
			Dialog().okButton.SimulateClick();
			// OK starts the download, and the failure then replaces the dialog's message.
			RunUntilAnswered(() => Dialog().message.text.StartsWith("Unable to download World 1"));
			Assert.Equal(0, GameManager.Instance.WorldIndex);

			// With the bundle on the server it downloads; then the map slides to the next world and the parallax goes along.
			Server.Bundles["world1"] = new byte[] { 1, 2, 3 };
			// This OK only closes the error. The next click asks again, and after its OK the
			// download succeeds and the download button hides.
			Dialog().okButton.SimulateClick();
			Host.Run(30);
			next.anotherWorldButton.SimulateClick();
			Host.Run(30);
			Dialog().okButton.SimulateClick();
			RunUntilAnswered(() => !next.downloadButton.gameObject.activeSelf);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(GameManager.Instance.bundle.GetWorldLocalFileName(GameManager.Instance.worlds[1])));
			Assert.Equal(0, GameManager.Instance.WorldIndex);
			// Only now does the click move: the map slides by -1268 and the parallax by -253.6, a
			// fifth of that.
			next.anotherWorldButton.SimulateClick();
			Host.Run(60);
			Assert.Equal(1, GameManager.Instance.WorldIndex);
			Assert.Equal(-1268f, home.machines.transform.localPosition.x, 1);
			Assert.Equal(-253.6f, home.worlds[0].mapParallax.transform.GetChild(0).localPosition.x, 1);
			// Next from the last world leaves the index at 1.
			home.worlds[1].worldNext.anotherWorldButton.SimulateClick();
			Host.Run(60);
			Assert.Equal(1, GameManager.Instance.WorldIndex);
		}

		[Fact]
		public void ThePickerMarksTheCurrentWorldAndMovesToAnotherDownloadingItFirst()
		{
			HomeController home = StartHome(1);
			GoToWorldWindow picker = Part.Part<GoToWorldWindow>(Part.Hidden("picker").transform, "picker");
			picker.homeController = home;
			picker.worldInfoCollectionData = new tk2dSpriteCollectionData { spriteDefinitions = new[] { "world_prev", "world_1", "Map_comingSoon" }.Select(n => new tk2dSpriteDefinition { name = n }).ToArray() };
			picker.worlds = new WorldItem[3];
			for (int i = 0; i < 3; i++)
			{
				WorldItem item = Part.Part<WorldItem>(picker, "world" + i);
				item.gameObject.AddComponent<BundleDownloader>();
				item.gotoSpecific = true;
				item.worldIcon = Part.Part<tk2dSprite>(item, "icon");
				item.openIcon = Part.Part<Transform>(item, "open").gameObject;
				item.currentWorld = Part.Part<Transform>(item, "current").gameObject;
				item.anotherWorldButton = Part.Part<tk2dUIItem>(item, "button");
				item.downloadButton = Part.Part<tk2dUIItem>(item, "download");
				item.progressBar = Part.Part<ProgressBar>(item, "progress");
				picker.worlds[i] = item;
			}
			// Hidden and unparented before being handed to the home controller, like a window the
			// scene holds.
			picker.gameObject.SetActive(false);
			picker.transform.parent = null;
			home.goToWorldWindow = picker;
			home.GoToSpecificWorld(0);
			picker.ShowWindow(true);
			Host.Run(60);

			// For world 0 the three items show the previous-world, world 1 and coming-soon icons;
			// only world 1 can be clicked, and item 0 is marked as current.
			Assert.Equal(new[] { "world_prev", "world_1", "Map_comingSoon" }, picker.worlds.Select(w => w.worldIcon.CurrentSprite.name));
			Assert.Equal(new[] { false, true, false }, picker.worlds.Select(w => w.anotherWorldButton.enabled && w.anotherWorldButton.gameObject.activeSelf));
			Assert.True(picker.worlds[0].currentWorld.activeSelf);

			// World 1's bundle is missing: the picker downloads it without asking, and the next click moves there.
			Server.Bundles["world1"] = new byte[] { 1 };
			// Unlike the map's next button, the picker downloads at once and stays open; the
			// second click closes it and moves to world 1.
			picker.worlds[1].anotherWorldButton.SimulateClick();
			RunUntilAnswered(() => !picker.worlds[1].downloadButton.gameObject.activeSelf);
			Assert.True(picker.gameObject.activeSelf);
			picker.worlds[1].anotherWorldButton.SimulateClick();
			Host.Run(60);
			Assert.False(picker.gameObject.activeSelf);
			Assert.Equal(1, GameManager.Instance.WorldIndex);
		}

		[Fact]
		public void TilesLockBelowTheirLevelAndPlayLoadsTheMachine()
		{
			HomeController home = StartHome(4);
			// At level 4 the tiles are ordered 1, 2, 4, 3, 5; machine 4 stays locked until level
			// 6, shows the lock sprite and has no play button.
			Assert.Equal(new[] { 1, 2, 4, 3, 5 }, home.MachineIcons.Select(i => i.machineInfo.num));
			Assert.True(Tile(home, 2).playButton.gameObject.activeSelf);
			MachineIcon locked = Tile(home, 4);
			Assert.True(locked.lockBG.activeSelf);
			Assert.False(locked.playButton.gameObject.activeSelf);
			Assert.Equal("Level 6", locked.unlockText.text);
			Assert.Equal("DownloadBtnLock", locked.downloadButtonNormal.CurrentSprite.name);
			// A click on a locked tile opens no dialog.
			locked.GetComponent<tk2dUIItem>().SimulateClick();
			Host.Run(10);
			Assert.False(Dialog().gameObject.activeSelf);

			Tile(home, 2).playButton.SimulateClick();
			// Play loads the game scene: within 600 frames a machine exists, and both the loader
			// and the home controller are gone.
			Assert.True(Host.RunUntil(() => GameObject.FindWithTag("machine") != null && GameObject.Find("Loader") == null, 600));
			Assert.Equal(2, GameManager.Instance.machine.AssetNumber);
			Assert.Null(GameObject.FindWithTag("homeController"));
		}

		private static tk2dSpriteCollectionData Art(params string[] names)
		{
			// A sprite collection holding only definitions with these names.
			return new tk2dSpriteCollectionData { spriteDefinitions = names.Select(n => new tk2dSpriteDefinition { name = n }).ToArray() };
		}

		// The machine info window as the home scene holds it.
		private static MachineInfoWindow InfoWindow()
		{
			// Built inside a hidden parent and deactivated, then moved under the scene's windows
			// object and registered on Windows as machineInfo.
			MachineInfoWindow w = Part.Part<MachineInfoWindow>(Part.Hidden("info").transform, "machineInfo");
			w.infoText = Part.Part<tk2dTextMesh>(w, "title");
			w.infoIcon = Part.Part<Transform>(w, "i").gameObject;
			w.banner = Part.Part<tk2dSprite>(w, "banner");
			w.titleIcon = Part.Part<tk2dSprite>(w, "titleIcon");
			w.titleIcon.SetSprite(Art("diamant_big", "PayLine"), "PayLine");
			w.symbolIcon = Part.Part<tk2dSprite>(w, "symbolIcon");
			w.symbolIcon.SetSprite(Art("Hunter", "Wolf", "Eagle", "Bear"), "Hunter");
			w.diamondPercents = Part.Part<Transform>(w, "league").gameObject;
			w.leagueIcon = Part.Part<tk2dSprite>(w.diamondPercents.transform, "icon");
			w.leagueText = Part.Part<tk2dTextMesh>(w.diamondPercents.transform, "text");
			w.leagueSprites.AddRange(new[] { "league0", "league1", "league2" });
			// Eight rows, more than the six that machine 2 shows, so the spare rows must be
			// hidden.
			for (int i = 0; i < 8; i++)
			{
				MachineInfoItem item = Part.Part<MachineInfoItem>(w, "row" + i);
				item.icon = Part.Part<tk2dSprite>(item, "icon");
				item.text = Part.Part<tk2dTextMesh>(item, "text");
				w.infoItems.Add(item);
			}
			w.gameObject.SetActive(false);
			w.transform.parent = GameObject.FindWithTag("windows").transform;
			GameObject.FindWithTag("windows").GetComponent<Windows>().machineInfo = w;
			return w;
		}

		[Fact]
		public void MachineInfoShowsTheMachinesFeaturesAndTheBannerOfItsWorld()
		{
			Art("banner1", "banner2", "banner4").name = "banners0";
			Art("banner3", "banner5").name = "banners1";
			MachineInfoWindow w = null;
			HomeController home = StartHome(3, () => w = InfoWindow());
			// 1000 league points give the +5% shown for diamonds.
			GameManager.Instance.league.LeaguePoints = 1000;
			Tile(home, 2).infoButton.SimulateClick();
			Host.Run(60);
			Assert.Equal("Machine 2", w.infoText.text);
			Assert.Equal("banner2", w.banner.CurrentSprite.name);
			MachineInfoItem[] rows = w.infoItems.Where(i => i.gameObject.activeSelf).ToArray();
			Assert.Equal(new[] { "Normal bonus chance", "1.5% diamonds", "5 paylines", "Super wild", "Mystery", "Mega win" }, rows.Select(r => r.text.text));
			Assert.Equal(new[] { "Hunter", "diamant_big", "PayLine", "Wolf", "Eagle", "Bear" }, rows.Select(r => r.icon.CurrentSprite.name));
			// Rows sit in pairs 100 apart: two at 150, two at 50 and two at -50.
			Assert.Equal(new[] { 150f, 150f, 50f, 50f, -50f, -50f }, rows.Select(r => r.transform.localPosition.y));
			Assert.Equal("+5%", w.leagueText.text);
			Assert.True(w.diamondPercents.activeSelf);
			// Hidden before the next tile's info, so the window is filled anew for machine 1.
			w.HideWindow();
			Host.Run(60);
			Tile(home, 1).infoButton.SimulateClick();
			Host.Run(60);
			Assert.Contains("Multiplier wild 2x / 3x", w.infoItems.Select(i => i.text.text));

			w.HideWindow();
			// In world 1, the banner for machine 5 comes from that world's set.
			home.GoToNextWorld();
			Host.Run(60);
			Tile(home, 5).infoButton.SimulateClick();
			Host.Run(60);
			Assert.Equal("banner5", w.banner.CurrentSprite.name);
		}

		[Fact]
		public void AMissingMachineBundleDownloadsFirstThenPlays()
		{
			// At level 6 machine 4 is unlocked, but its bundle is absent, so the tile shows the
			// download sprite instead of play.
			HomeController home = StartHome(6);
			MachineIcon tile = Tile(home, 4);
			Assert.False(tile.playButton.gameObject.activeSelf);
			Assert.Equal("DownloadBtn", tile.downloadButtonNormal.CurrentSprite.name);

			// The server lacks the bundle: an error, and the tile offers the download again.
			tile.GetComponent<tk2dUIItem>().SimulateClick();
			Host.Run(30);
			Assert.Equal("Machine 4 will be downloaded.", Dialog().message.text);
			Dialog().okButton.SimulateClick();
			RunUntilAnswered(() => Dialog().message.text.StartsWith("Unable to download Machine 4"));
			// After the failure the download button is shown and enabled again.
			Assert.True(tile.downloadButton.gameObject.activeSelf && tile.downloadButton.enabled);

			// With the bundle on the server it downloads, and then the machine plays.
			Server.Bundles["machine4"] = new byte[] { 4 };
			Dialog().okButton.SimulateClick();
			Host.Run(30);
			tile.GetComponent<tk2dUIItem>().SimulateClick();
			Host.Run(30);
			Dialog().okButton.SimulateClick();
			RunUntilAnswered(() => tile.playButton.gameObject.activeSelf);
			Assert.False(tile.downloadButton.gameObject.activeSelf);
			// The bundle bytes land at the machine's local file name.
			Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(GameManager.Instance.bundle.GetMachineLocalFileName(tile.machineInfo)));
			tile.playButton.SimulateClick();
			Assert.True(Host.RunUntil(() => GameObject.FindWithTag("machine") != null && GameObject.Find("Loader") == null, 600));
			Assert.Equal(4, GameManager.Instance.machine.AssetNumber);
		}
	}
}
