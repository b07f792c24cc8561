/*
 * Builds each bonus window by hand from named parts, fills the fields its scene would set, opens
 * it with ShowWindow, then steps the host with Host.Run or Host.RunUntil before checking texts,
 * positions and credits. GameManager.Instance is the shared state: Gm puts the bet on it, and each
 * test reads ActualCredits before and after to see the win credited. Every builder fills its
 * window, turns it off and detaches it before ShowWindow, so the window opens from its hidden
 * state. Some fields are reached only by name, written through Set and read by reflection in
 * Target, so renaming them breaks these tests.
 */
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
		/// <summary>
		/// Writes the same bet to ActualBet and lastSpinBet. Every test here passes 10, so a win of
		/// c coins shows as c x 10. The cast to int wraps bets past int.MaxValue.
		/// </summary>
		private static GameManager Gm(long bet)
		{
			GameManager gm = GameManager.Instance;
			gm.ActualBet = (int)bet;
			gm.lastSpinBet = (int)bet;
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

		/// <summary>
		/// Fills the fields every WindowGame reads: the name, the close button, the total text, the
		/// win effect with its own text, and the slots object. Each builder calls it before
		/// ShowWindow.
		/// </summary>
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
			// The part gets an AudioSource on the same object as its AudioAction before the window
			// opens.
			AudioAction a = Part.Part<AudioAction>(owner, "audio");
			a.gameObject.AddComponent<AudioSource>();
			return a;
		}

		// The jukebox over a machine: twelve wheel items, from 100 coins down to "+1 spin" and empty.
		private static BonusGameJukeBox JukeBox()
		{
			// The window starts under the hidden bonus holder. It is only detached and shown once
			// its wheel is filled.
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
				// Item i sits at i x 30 degrees about z, so the twelve items cover the full
				// circle.
				item.transform.localRotation = Quaternion.Euler(0f, 0f, i * 30f);
				item.text = Part.Part<tk2dTextMesh>(item, "text");
				item.CFX_EffectPrefab = new GameObject("effect");
				// Amounts are read backwards. Item 0 at 0 degrees gets 0, item 1 at 30 degrees
				// gets -1, and item 11 at 330 degrees gets 100.
				item.winAmount = amounts[11 - i];
				jb.wantedItemsCoins.Add(item);
			}
			// The prefab is item 0, one of the built items, not a separate object.
			jb.wheelItemPrefab = jb.wantedItemsCoins[0];
			jb.gameObject.SetActive(false);
			jb.transform.parent = null;
			jb.ShowWindow(true);
			Host.Run(30);
			return jb;
		}

		private static JukeBoxWheelItem Target(BonusGameJukeBox jb)
		{
			// Reads the private wannaFindObject, which the tests treat as the stop of the next
			// spin. If the field is renamed, GetField returns null and GetValue then throws a
			// NullReferenceException.
			return (JukeBoxWheelItem)typeof(BonusGameJukeBox).GetField("wannaFindObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(jb);
		}

		[Fact]
		public void JukeboxPaysEachStopTimesTheBetAndCreditsTheTotalOnce()
		{
			GameManager gm = Gm(10);
			// Three scatters give three spins. A win chance of 1 is expected to keep every stop at
			// 40 coins or more.
			gm.lastBonusGameScatterNum = 3;
			gm.bonusGameWinChance = 1f;
			long credits = gm.ActualCredits;
			BonusGameJukeBox jb = JukeBox();
			Assert.Equal("3 spins", jb.spinsLeftText.text);

			long expected = 0;
			for (int spin = 0; spin < 3; spin++)
			{
				JukeBoxWheelItem target = Target(jb);
				Assert.True(target.winAmount >= 40);
				// Each stop pays its amount times the bet of 10. For example, stops at 100, 50 and
				// 40 sum to 1900.
				expected += target.winAmount * 10;
				jb.startButton.SimulateClick();
				Host.Run(240);
				// The win text shows the running total after each stop, not the last stop alone.
				Assert.Equal(Libs.Utils.GetNumber(expected, 9), jb.actualWinText.text);
				// Precision 1 rounds both values to one decimal, so the target's world z angle
				// must round to 6.0 once the wheel stops.
				Assert.Equal(target.transform.rotation.eulerAngles.z, 6f, 1);
			}
			Assert.Equal("0 spins", jb.spinsLeftText.text);
			Assert.True(Host.RunUntil(() => !jb.gameObject.activeSelf, 1000));
			// Checked after the window has closed: credits rise by the total once, not once per
			// stop.
			Assert.Equal(credits + expected, (long)gm.ActualCredits);
			Assert.Equal("+" + Libs.Utils.GetNumber(expected, 9), jb.winBonusEffect.winText.text);
		}

		[Fact]
		public void JukeboxPlusOneSpinGivesTheSpinBackAndOneMore()
		{
			GameManager gm = Gm(10);
			// Two scatters give two spins. The forced -1 stop uses one spin, gives it back and
			// adds one more: 2 - 1 + 1 + 1 = 3.
			gm.lastBonusGameScatterNum = 2;
			BonusGameJukeBox jb = JukeBox();
			// Single throws if the wheel holds no -1 item or more than one.
			Set(jb, "wannaFindObject", jb.wantedItemsCoins.Single(i => i.winAmount == -1));
			jb.startButton.SimulateClick();
			Host.Run(240);
			Assert.Equal("3 spins", jb.spinsLeftText.text);
			// A -1 stop pays nothing and leaves the start button enabled.
			Assert.Equal("0", jb.actualWinText.text);
			Assert.True(jb.startButton.enabled);
		}

		[Fact]
		public void AlaskaHuntMovesItsSymbolsAtTheirPaceAndPaysTheHits()
		{
			GameManager gm = Gm(10);
			long credits = gm.ActualCredits;
			BonusGameAlaska hunt = Part.Part<BonusGameAlaska>(Part.Hidden("bonus").transform, "alaska");
			Base(hunt, "alaska");
			hunt.gun = Part.Part<Transform>(hunt, "gun").gameObject;
			hunt.shot = Part.Part<tk2dSprite>(hunt.gun.transform, "shot");
			hunt.infoArrows = Part.Part<Transform>(hunt, "arrows").gameObject;
			hunt.info1 = Part.Part<Transform>(hunt, "info1").gameObject;
			hunt.info2 = Part.Part<Transform>(hunt, "info2").gameObject;
			hunt.info3 = Part.Part<Transform>(hunt, "info3").gameObject;
			// The collection holds the three symbol names, so SetSprite can find each symbol by
			// name.
			tk2dSpriteCollectionData art = new tk2dSpriteCollectionData { spriteDefinitions = new[] { "Bear", "K", "9" }.Select(n => new tk2dSpriteDefinition { name = n }).ToArray() };
			foreach (string symbol in new[] { "Bear", "K", "9" })
			{
				tk2dSprite item = Part.Part<tk2dSprite>(hunt, symbol);
				item.SetSprite(art, symbol);
				hunt.items.Add(item);
			}
			hunt.probability = 1.25f;
			hunt.shots = 2;
			hunt.gameObject.SetActive(false);
			hunt.transform.parent = null;
			hunt.ShowWindow(true);
			Host.Run(105);

			// 1.45 s after the window is in: Bear steps each 0.35 s, K each 0.4 s, 9 each 0.5 s.
			Assert.Equal(new[] { 80f, 60f, 40f }, hunt.items.Select(i => i.transform.localPosition.x));
			// These are the positions the info arrows and the three info parts must have reached
			// by this step.
			Assert.Equal((0f, -366f, 366f, -630f), (hunt.infoArrows.transform.localPosition.y, hunt.info1.transform.localPosition.x, hunt.info2.transform.localPosition.x, hunt.info3.transform.localPosition.y));
			Assert.Equal(-100f, hunt.slots.transform.localPosition.y);
			// The shot sprite stays hidden until Shoot is called.
			Assert.False(hunt.shot.gameObject.activeSelf);

			// K hits at 1.25 x 0.8 and 9 at 1.25: each pays its coins times the bet.
			hunt.Shoot(2);
			hunt.Shoot(2);
			// The two shots at index 2, the 9, leave the total at 100. The shot at index 1, the K,
			// adds 100 more and hides K.
			Assert.Equal("100", hunt.totalWinText.text);
			hunt.Shoot(1);
			Assert.Equal("200", hunt.totalWinText.text);
			Assert.False(hunt.items[1].gameObject.activeSelf);
			// Credits rise by the 200 total. The window must then close by itself within 400
			// steps.
			Assert.Equal(credits + 200, (long)gm.ActualCredits);
			Assert.True(Host.RunUntil(() => !hunt.gameObject.activeSelf, 400));
		}

		/// <summary>
		/// Adds a Collider2D so the ball can be sent trigger messages with it. Returns the
		/// GameObject because the pinball's value-trigger fields hold GameObjects.
		/// </summary>
		private static GameObject Trigger<T>(Component owner, string name) where T : Component
		{
			T t = Part.Part<T>(owner, name);
			t.gameObject.AddComponent<Collider2D>();
			return t.gameObject;
		}

		[Fact]
		public void MexicoPinballChargesShootsAndPaysEachTargetOnce()
		{
			GameManager gm = Gm(10);
			long credits = gm.ActualCredits;
			BonusGameMexicoPinball p = Part.Part<BonusGameMexicoPinball>(Part.Hidden("bonus").transform, "mexico");
			Base(p, "mexico");
			// These parts are written by field name through Set.
			foreach (string f in new[] { "sidePanel", "bottomPanel", "pins", "valueMultipliers", "coinEffect", "infoBoxHighLight", "mainRope", "pipe" })
				Set(p, f, Part.Part<Transform>(p, f).gameObject);
			foreach (string f in new[] { "displaySprite", "shootButtonNormalSprite", "shootButtonActiveSprite", "logo", "sideRope", "gearTop" })
				Set(p, f, Part.Part<tk2dSprite>(p, f));
			foreach (string f in new[] { "shootButtonNormalText", "shootButtonActiveText", "numOfTriesNormal", "numOfTriesActive", "displayValueText" })
				Set(p, f, Part.Part<tk2dTextMesh>(p, f));
			p.shootButton = Part.Part<tk2dUIItem>(p, "shoot");
			p.tubeExitCollider = Part.Part<Collider2D>(p, "tubeExit");
			p.bottomTubeExitCollider = Part.Part<Collider2D>(p, "bottomTubeExit");
			p.startPositionTrigger = Part.Part<Collider2D>(p, "start");
			// The biggest trigger is itself a text mesh, while the other three triggers get a
			// child label below.
			p.biggestValueTrigger = Trigger<tk2dTextMesh>(p, "biggest");
			p.middleValueTrigger = Trigger<Transform>(p, "middle");
			p.middleLeftValueTrigger = Trigger<Transform>(p, "middleLeft");
			p.lowestValueTrigger = Trigger<Transform>(p, "lowest");
			foreach (GameObject t in new[] { p.middleValueTrigger, p.middleLeftValueTrigger, p.lowestValueTrigger })
				Part.Part<tk2dTextMesh>(t.transform, "label");
			p.pipe.transform.localPosition = new Vector3(0f, 125f, 0f);
			p.ballSpawnPosition = Part.Part<Transform>(p, "spawn");
			p.ballPrefab = Part.Part<Ball>(Part.Hidden("prefabs").transform, "ball");
			p.ballPrefab.gameObject.AddComponent<Collider2D>();
			p.ballPrefab.gameObject.AddComponent<Rigidbody2D>();
			p.numOfTries = 2;
			p.gameObject.SetActive(false);
			p.transform.parent = null;
			p.ShowWindow(true);
			Host.Run(30);
			// GetComponentInChildren also searches the object itself. It therefore finds the
			// biggest trigger's own text mesh and the labels of the other three.
			Assert.Equal(new[] { "x10", "x3", "x5", "x7" }, new[] { p.biggestValueTrigger, p.middleValueTrigger, p.middleLeftValueTrigger, p.lowestValueTrigger }.Select(t => t.GetComponentInChildren<tk2dTextMesh>().text));

			// Held for 3 s the shot charges to its cap; released, the ball goes.
			p.shootButton.SimulateDown();
			Host.Run(180);
			Assert.InRange(p.mainRope.transform.localPosition.y, 200f, 203f);
			p.shootButton.SimulateUp();
			Host.Run(120);
			// Single fails if this pinball has no ball or more than one.
			Ball ball = Object.FindObjectsOfType<Ball>().Single(b => b.bgp == p);
			// Assert.Equal goes through Equals, which Vector2 does not override. The fields must
			// therefore match exactly, not within the tolerance of ==.
			Assert.Equal(new Vector2(0f, -15000f), ball.BallRigidbody.velocity);
			// One of the two tries is used.
			Assert.Equal("1", p.numOfTriesNormal.text);

			// In, out and in again: the target pays once.
			Collider2D lowest = p.lowestValueTrigger.GetComponent<Collider2D>();
			// Lowest shows x7, so it pays 7 x 10 = 70. Entering it again after leaving adds
			// nothing.
			ball.SendMessage("OnTriggerEnter2D", lowest);
			ball.SendMessage("OnTriggerExit2D", lowest);
			ball.SendMessage("OnTriggerEnter2D", lowest);
			Assert.Equal("70", p.displayValueText.text);
			ball.SendMessage("OnTriggerEnter2D", p.startPositionTrigger);
			ball.SendMessage("OnTriggerEnter2D", p.startPositionTrigger);
			// Once the ball has reached the start trigger and two steps have passed, the lookup
			// below must find exactly one ball of this pinball again.
			Host.Run(2);

			ball = Object.FindObjectsOfType<Ball>().Single(b => b.bgp == p);
			p.shootButton.SimulateDown();
			Host.Run(30);
			p.shootButton.SimulateUp();
			Host.Run(120);
			ball.SendMessage("OnTriggerEnter2D", p.biggestValueTrigger.GetComponent<Collider2D>());
			// Biggest is x10, so 10 x 10 = 100 is added to 70, giving 170.
			Assert.Equal("170", p.displayValueText.text);
			ball.SendMessage("OnTriggerEnter2D", p.startPositionTrigger);
			ball.SendMessage("OnTriggerEnter2D", p.startPositionTrigger);
			// Credits are checked once both tries are spent and the second ball has reached the
			// start: 170 in all.
			Assert.Equal(credits + 170, (long)gm.ActualCredits);
			p.shootButton.SimulateDown();
			p.shootButton.SimulateUp();
			// With no tries left, another press leaves the count at 0.
			Assert.Equal("0", p.numOfTriesNormal.text);
			Assert.True(Host.RunUntil(() => !p.gameObject.activeSelf, 400));
		}

		private static DailyBonus DailyBonusWindow(HomeController home)
		{
			// Builds the daily window under a hidden holder. Its three bonus-game slots share one
			// start AlphaHelper, and the window is left off and detached.
			DailyBonus d = Part.Part<DailyBonus>(Part.Hidden("daily").transform, "dailyBonus");
			d.homeController = home;
			d.closeButton = Part.Part<tk2dUIItem>(d, "close");
			d.wheelArrow = Part.Part<Transform>(d, "arrow").gameObject;
			d.wheel = Part.Part<Transform>(d, "wheel").gameObject;
			d.wheelStartButton = Part.Part<tk2dUIItem>(d, "start");
			d.whellStartNormal = Part.Part<tk2dSprite>(d.wheelStartButton, "normal");
			d.wheelBack = Part.Part<Highlight>(d, "wheelBack");
			d.spinHelp = Part.Part<tk2dSprite>(d, "help");
			d.spinHelpHighlight = d.spinHelp.gameObject.AddComponent<Highlight>();
			d.CFX_EffectPrefab = new GameObject("effect");
			d.title = Part.Part<tk2dSprite>(d, "title");
			d.bet = Part.Part<tk2dTextMesh>(d.wheel.transform, "bet");
			d.bet.transform.localPosition = new Vector3(0f, 163f, -0.1f);
			d.wheelAudioAction = Audio(d);
			d.bonusStart = Part.Part<tk2dUIItem>(d, "bonusStart");
			d.bonusStartButton = d.bonusStart.gameObject.AddComponent<AlphaHelper>();
			for (int i = 0; i < 3; i++)
			{
				DailyBonusGame g = Part.Part<DailyBonusGame>(d, "game" + i);
				g.bonusIcon = Part.Part<tk2dSprite>(g, "icon");
				g.ram = Part.Part<Transform>(g, "ram").gameObject;
				g.startButton = d.bonusStartButton;
				d.bonusGames.Add(g);
			}
			d.winBetText = Part.Part<tk2dTextMesh>(d, "winBet");
			d.flyingInfo = Part.Part<tk2dTextMesh>(d, "flying");
			d.gameObject.SetActive(false);
			d.transform.parent = null;
			// Adds two clips by name to the shared SoundManager: one second and five seconds long,
			// at 44100 samples a second.
			SolvoTix.CSingleton<SoundManager>.Instance.clips.AddRange(new[] { AudioClip.Create("bonusWheelLoop", 44100, 1, 44100, false), AudioClip.Create("bonusWheelEnd", 5 * 44100, 1, 44100, false) });
			return d;
		}

		[Fact]
		public void DailyBonusWheelStopsOnTheDrawnMultiplierAndLoadsABonusGame()
		{
			// A day and more since the last daily bonus; the machine's bonus game waits in the game scene.
			Libs.Storage.SetString("dailyBonusTime", System.DateTime.UtcNow.AddDays(-2).ToBinary().ToString());
			GameManager.Instance.InitGameManager();
			GameManager.Instance.ActualLevel = 12;
			DailyBonus d = null;
			WindowGame bonusGame = null;
			// Scenes are registered before the loader runs. The home scene builds the daily
			// window, and the game scene builds a machine holding a jukebox bonus game.
			Part.Register();
			Host.RegisterScene("home", () =>
			{
				Part.Home();
				HomeController home = GameObject.FindWithTag("homeController").GetComponent<HomeController>();
				home.dailyBonus = d = DailyBonusWindow(home);
			});
			Host.RegisterScene("game", () =>
			{
				Machine m = new GameObject("Machine") { tag = "machine" }.AddComponent<Machine>();
				m.bonusGame = bonusGame = Part.Part<WindowGame>(Part.Hidden("bonus").transform, "bonusGame");
				bonusGame.gameName = "jukebox";
				bonusGame.gameObject.SetActive(false);
				bonusGame.transform.parent = m.transform;
			});
			Host.LoadScene("loaderhome");
			// The loader object must be gone within 600 steps. The 60 steps after that let the
			// daily window open.
			Assert.True(Host.RunUntil(() => GameObject.Find("Loader") == null, 600));
			Host.Run(60);
			Assert.True(d.gameObject.activeSelf);
			// The next one waits a day from now.
			Assert.True(System.DateTime.FromBinary(long.Parse(Libs.Storage.GetString("dailyBonusTime", "0"))) > System.DateTime.UtcNow.AddMinutes(-1));

			// Max bet 1000 x 25 / 60 gives the base bet 420; the wheel holds 1, 2, 2, 3, 3, 3, 4 and 6.
			tk2dTextMesh[] slots = d.wheel.GetComponentsInChildren<tk2dTextMesh>();
			// Sorted as strings, which works for these one-digit labels; a 10x label would sort
			// before 2x.
			Assert.Equal(new[] { "1x", "2x", "2x", "3x", "3x", "3x", "4x", "6x" }, slots.Select(t => t.text).OrderBy(t => t));
			Assert.Equal("? x 420 = ?", d.winBetText.text);
			d.wheelStartButton.SimulateClick();
			Assert.True(Host.RunUntil(() => d.bonusStartButton.gameObject.activeSelf, 3000));
			// Integer division recovers the drawn multiplier from the bet kept in
			// GameManagerStatics.
			int n = GameManagerStatics.dailyBonusBet / 420;
			Assert.Equal(n + " x 420 = " + Libs.Utils.GetNumber(n * 420, 9), d.winBetText.text);
			// After the wheel stops, the slot with the greatest world y must show that multiplier.
			Assert.Equal(n + "x", slots.OrderByDescending(t => t.transform.position.y).First().text);

			// Two bonus machines are unlocked and in; the third slot has none.
			Assert.False(d.bonusGames[2].bonusIcon.gameObject.activeSelf);
			// Single requires exactly one slot with its ram shown, which is the game the wheel
			// picked.
			DailyBonusGame picked = d.bonusGames.Single(g => g.ram.activeSelf);
			d.bonusStart.SimulateClick();
			Assert.True(Host.RunUntil(() => bonusGame != null && bonusGame.gameObject.activeSelf, 600));
			// Starting sets the machine to load to the picked game's id and the bet to the won
			// amount, n x 420.
			Assert.Equal(picked.BonusGameId, GameManagerStatics.machineToLoad);
			Assert.Equal(n * 420, (long)GameManager.Instance.ActualBet);
		}

		// Three resting sprites of one kind, rising; a host-set simulator wakes with them.
		private static Transform[] Rising<T>(object types, float speed, bool spin = false) where T : MonoBehaviour
		{
			// Built under the hidden holder and filled by field name. It is detached from the
			// holder only after its fields are set.
			T sim = Part.Part<T>(Part.Hidden("holder").transform, typeof(T).Name);
			Set(sim, "particlesList", types);
			Set(sim, "vertical", true);
			// ParticleSimulator1 takes particleSpeed and the rotation settings. The other
			// simulator takes averageSpeed.
			if (sim is ParticleSimulator1)
			{
				Set(sim, "particleSpeed", speed);
				Set(sim, "rotate", spin);
				// A spin of 60 degrees a second about z alone.
				Set(sim, "randomRotateZeroToSetValues", false);
				Set(sim, "xAxisRotateSpeed", 0f);
				Set(sim, "yAxisRotateSpeed", 0f);
			}
			else
				Set(sim, "averageSpeed", speed);
			sim.transform.parent = null;
			// Returns every tk2dSprite below the simulator. The caller expects these to be exactly
			// the three particles.
			return sim.GetComponentsInChildren<tk2dSprite>().Select(x => x.transform).ToArray();
		}

		private static void StartsOneAtATimeAndWraps(Transform[] sprites, float bottom)
		{
			// All sprites start at bottom. Exactly one moves after a single step, two have moved
			// after 100 more, and the first must come back to bottom when it wraps.
			Assert.Equal(3, sprites.Length);
			Assert.All(sprites, t => Assert.Equal(bottom, t.position.y));
			Host.Run(1);
			Transform first = sprites.Single(t => t.position.y > bottom);
			Host.Run(100);
			Assert.Equal(2, sprites.Count(t => t.position.y > bottom));
			float last = first.position.y;
			// The lambda keeps last between calls and reports the first step where the sprite's y
			// went down, which is the wrap. That step must come within 6000 steps.
			Assert.True(Host.RunUntil(() => { bool back = first.position.y < last; last = first.position.y; return back; }, 6000));
			// Precision 1 means the wrapped y must round to bottom at one decimal.
			Assert.Equal(bottom, first.position.y, 1);
		}

		[Fact]
		public void AmbientSpritesStartAtTheirIntervalAndWrapAtTheBounds()
		{
			tk2dSprite prefab = Part.Part<tk2dSprite>(Part.Hidden("prefabs").transform, "bubble");
			// Each kind has its own bottom: -15 for ParticleSimulator and -400 for
			// ParticleSimulator1.
			StartsOneAtATimeAndWraps(Rising<ParticleSimulator>(new[] { new ParticleSimulator.ParticleType { count = 3, prefab = prefab.gameObject } }, 200f), -15f);
			Host.Reset();
			// The prefab is built again after each reset, before the next simulator uses it.
			prefab = Part.Part<tk2dSprite>(Part.Hidden("prefabs").transform, "bubble");
			StartsOneAtATimeAndWraps(Rising<ParticleSimulator1>(new[] { new ParticleSimulator1.ParticleType { count = 3, prefab = prefab.gameObject } }, 200f), -400f);
			// Spinning sprites still rise straight and wrap.
			Host.Reset();
			prefab = Part.Part<tk2dSprite>(Part.Hidden("prefabs").transform, "bubble");
			StartsOneAtATimeAndWraps(Rising<ParticleSimulator1>(new[] { new ParticleSimulator1.ParticleType { count = 3, prefab = prefab.gameObject } }, 200f, true), -400f);
		}
	}
}
