/*
 * Drives one start of the game without a screen: it notes whether a saved level existed, registers
 * the scenes, loads the loader scene and steps the host until the Loader object is gone. It then
 * prints the home controller's level and credits, runs the host longer, and lists each machine
 * icon of the current world with its state before quitting. Exit code 0 means the home screen came
 * up; 1 means it did not.
 */
using RenteNix;
using UnityEngine;

namespace Example
{
	// Does Unity's part at start: loads the first scene, runs the loop until the home screen is
	// in, and prints what it shows.
	public static class Program
	{
		public static int Main()
		{
			// Read before any scene runs, so it sees only what was stored before this start.
			bool saved = PlayerPrefs.HasKey("level");
			Scenes.Register();
			Host.LoadScene("loaderhome");
			if (!Host.RunUntil(() => GameObject.Find("Loader") == null))
			{
				System.Console.WriteLine("The home screen did not load.");
				return 1;
			}
			HomeController home = GameObject.FindWithTag("homeController").GetComponent<HomeController>();
			System.Console.WriteLine(saved ? "Start with the saved player" : "First start");
			System.Console.WriteLine("Level: " + home.levelText.text);
			System.Console.WriteLine("Credits: " + home.creditsText.text);
			Host.Run(60);
			System.Console.WriteLine("World " + GameManager.Instance.WorldIndex + ":");
			foreach (MachineIcon icon in home.MachineIcons)
			{
				if (icon.machineInfo.world == GameManager.Instance.WorldIndex)
				{
					// The checks go in order: an active play button wins over the lock background,
					// which wins over the download button; none of them gives coming soon.
					System.Console.WriteLine("  " + icon.machineInfo.name + ": " + (icon.playButton.gameObject.activeSelf ? "playable"
						: icon.lockBG.activeSelf ? "locked, " + icon.unlockText.text
						: icon.downloadButton.gameObject.activeSelf ? "to download" : "coming soon"));
				}
			}
			Host.Quit();
			return 0;
		}
	}
}
