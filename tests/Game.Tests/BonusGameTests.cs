using System.Collections.Generic;
using System.Linq;
using RenteNix;
using UnityEngine;
using Xunit;
using Part = Example.Scenes;

namespace Game.Tests
{
	// The bonus games over a machine, the daily bonus wheel and the ambient particles.
	public class BonusGameTests : GameTest
	{
		private static GameManager Gm(long bet)
		{
			GameManager gm = GameManager.Instance;
			gm.ActualBet = gm.lastSpinBet = bet;
			return gm;
		}

		// A click on the item sends the message to the target, as the inspector wires it.
		private static tk2dUIItem Wired(Component owner, string name, string message)
		{
			tk2dUIItem item = Part.Part<tk2dUIItem>(owner, name);
			item.sendMessageTarget = owner.gameObject;
			item.SendMessageOnClickMethodName = message;
			return item;
		}

		private static void Base(WindowGame w, string gameName)
		{
			w.gameName = gameName;
			w.clsButton = Part.Part<tk2dUIItem>(w, "close");
			w.totalWinText = Part.Part<tk2dTextMesh>(w, "total");
			w.winBonusEffect = Part.Part<WinBonusEffect>(w, "youWin");
			w.winBonusEffect.winText = Part.Part<tk2dTextMesh>(w.winBonusEffect, "text");
			w.slots = Part.Part<Transform>(w, "slots").gameObject;
		}

		private static AudioAction Audio(Component owner)
		{
			AudioAction a = Part.Part<AudioAction>(owner, "audio");
			a.gameObject.AddComponent<AudioSource>();
			return a;
		}

		[Fact]
		public void JukeboxPaysEachStopTimesTheBetAndCreditsTheTotalOnce()
		{
			GameManager gm = Gm(10);
			gm.lastBonusGameScatterNum = 3;
			gm.bonusGameWinChance = 1f;
			long credits = gm.ActualCredits;
			BonusGameJukeBox jb = Part.Part<BonusGameJukeBox>(Part.Hidden("bonus").transform, "jukebox");
			Base(jb, "jukebox");
			jb.wheelAudioAction = Audio(jb);
			jb.wheel = Part.Part<Transform>(jb, "wheel").gameObject;
			jb.wheelBack = Part.Part<Transform>(jb, "wheelBack").gameObject;
			jb.startButton = Wired(jb, "start", "StartRotate");
			jb.actualWinText = Part.Part<tk2dTextMesh>(jb, "win");
			jb.spinsLeftText = Part.Part<tk2dTextMesh>(jb, "spins");
			int[] amounts = { 100, 90, 80, 70, 60, 50, 40, 30, 20, 10, -1, 0 };
			for (int i = 0; i < amounts.Length; i++)
			{
				JukeBoxWheelItem item = Part.Part<JukeBoxWheelItem>(jb.wheel.transform, "item" + i);
				item.transform.localRotation = Quaternion.Euler(0f, 0f, i * 30f);
				item.text = Part.Part<tk2dTextMesh>(item, "text");
				item.CFX_EffectPrefab = new GameObject("effect");
				item.winAmount = amounts[11 - i];
				jb.wantedItemsCoins.Add(item);
			}
			jb.wheelItemPrefab = jb.wantedItemsCoins[0];
			jb.gameObject.SetActive(false);
			jb.transform.parent = null;
			jb.ShowWindow(true);
			Host.Run(30);
			Assert.Equal("3 spins", jb.spinsLeftText.text);

			long expected = 0;
			for (int spin = 0; spin < 3; spin++)
			{
				JukeBoxWheelItem target = (JukeBoxWheelItem)typeof(BonusGameJukeBox).GetField("wannaFindObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(jb);
				Assert.True(target.winAmount >= 40);
				expected += target.winAmount * 10;
				jb.startButton.SimulateClick();
				Host.Run(240);
				Assert.Equal(Libs.Utils.GetNumber(expected, 9), jb.actualWinText.text);
				Assert.Equal(target.transform.rotation.eulerAngles.z, 6f, 1);
			}
			Assert.Equal("0 spins", jb.spinsLeftText.text);
			Assert.True(Host.RunUntil(() => !jb.gameObject.activeSelf, 1000));
			Assert.Equal(credits + expected, (long)gm.ActualCredits);
			Assert.Equal("+" + Libs.Utils.GetNumber(expected, 9), jb.winBonusEffect.winText.text);
		}
	}
}
