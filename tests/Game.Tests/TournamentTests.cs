/*
 * The tournaments menu and the in-machine leaderboard are checked against tournaments added to the
 * test server with Add. Each test builds its window through Menu or Board, lets it request its
 * data, and waits with RunUntilAnswered or Host.Run before reading the rows. Credits start at
 * 5,000 here, as the claim and prize totals below show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenteNix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The tournament windows against the server stand-in's tournaments.
	public class TournamentTests : ServerTest, IDisposable
	{
		// The tournament played is a static of the game's: no test leaves one behind.
		void IDisposable.Dispose()
		{
			GameManagerStatics.tournamentId = null;
			Dispose();
		}

		private static string Me
		{
			// The id under which the server keys this player's points and payouts.
			get { return GameManager.Instance.onlineInfo.UserId; }
		}

		// A tournament on the server that ends the given seconds from now.
		private GameServer.Tournament Add(string id, int automat, int buyIn, int endsIn, params long[] prizes)
		{
			// Finish is in Unix seconds, so a negative endsIn makes a tournament that has already
			// ended; prizes go in finishing order, as the claims below show (second of 800, 500
			// pays +500).
			GameServer.Tournament t = new GameServer.Tournament { Id = id, Automat = automat, BuyIn = buyIn, Finish = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + endsIn };
			t.Prizes.AddRange(prizes);
			Server.Tournaments.Add(t);
			return t;
		}

		private static TournamentsMenuWindow Menu()
		{
			Example.Scenes.Register();
			new GameObject("homeController") { tag = "homeController" }.AddComponent<HomeController>();
			TournamentsMenuWindow m = ProfileTests.Build<TournamentsMenuWindow>(w =>
			{
				w.tournamentItem.gameObject.AddComponent<BundleDownloader>();
				w.tournamentHistoryItem.errorMessage.gameObject.SetActive(false);
				w.tournamentHistoryItem.gameObject.AddComponent<tk2dSprite>();
				w.tournamentHistoryItem.CFX_EffectPrefab = ProfileTests.Effect();
				// The templates are parented under their lists, so the rows are later found
				// through the template's parent.
				w.tournamentItem.transform.parent = w.tournamentItems.transform;
				w.tournamentHistoryItem.transform.parent = w.tournamentHistoryItems.transform;
				w.gameObject.SetActive(false);
			});
			// Built inactive and then shown, so the window opens and asks for its data; the wait
			// ends once the info text leaves "Loading...".
			m.ShowWindow(true);
			RunUntilAnswered(() => m.infoText.text != "Loading...");
			return m;
		}

		[Fact]
		public void MenuListsTheTournamentsInRangeAndPlaysOnlyThoseWithinReach()
		{
			TournamentsMenuWindow m = Menu();
			Assert.Equal("No tournaments at the moment.", m.infoText.text);
			// Of the six added, the low tab keeps four: high is left out and over ended a minute
			// ago.
			GameServer.Tournament a = Add("a", 1, 1000, 3905);
			a.MaxBet = 50;
			a.Beginner = true;
			a.Win = 25000;
			a.Points["x"] = 10;
			a.Points["y"] = 20;
			Add("b", 3, 100, 600);
			Add("c", 1, 9000, 600);
			Add("d", 1, 100, 30);
			Add("high", 1, 10000, 600);
			Add("over", 1, 100, -60);
			m.tournametsLowTab.SimulateClick();
			RunUntilAnswered(() => !m.infoText.gameObject.activeSelf);
			Host.Run(3);
			TournamentItem[] rows = m.tournamentItem.transform.parent.GetComponentsInChildren<TournamentItem>(true);
			Assert.Equal(4, rows.Length);
			// Rows stack 250 apart from y 140.
			Assert.Equal(new[] { 140f, -110f }, new[] { rows[0].transform.localPosition.y, rows[1].transform.localPosition.y });
			Assert.Equal("Machine 1", rows[0].descText.text);
			// Players 2 counts the two entries in Points.
			Assert.Equal("Players 2", rows[0].playersText.text);
			Assert.Equal("Buy-in 1,000", rows[0].buyInText.text);
			Assert.Equal("Max bet 50", rows[0].maxBetText.text);
			Assert.Equal("25,000", rows[0].prizeText.text);
			// 3905 s is 65 min 5 s; a few frames later the text still starts with 65:0.
			Assert.StartsWith("65:0", rows[0].timeText.text);
			Assert.True(rows[0].forBeginners.activeSelf && rows[0].playButton.gameObject.activeSelf);
			// b, on machine 3, is locked behind level 10, and neither b nor c (buy-in 9,000) nor d
			// (30 s left) offers play.
			Assert.Equal("Level 10", rows[1].unlockLevelText.text);
			Assert.True(rows[1].lockObject.activeSelf);
			Assert.False(rows[1].playButton.gameObject.activeSelf || rows[2].playButton.gameObject.activeSelf || rows[3].playButton.gameObject.activeSelf);

			rows[0].playButton.SimulateClick();
			// Playing closes the menu and hands a's buy-in, max bet and beginner flag to the game
			// statics before machine 1 loads.
			Host.Run(60);
			Assert.False(m.gameObject.activeSelf);
			Assert.Equal("a", (string)GameManagerStatics.tournamentId);
			Assert.Equal(1000L, (long)GameManagerStatics.tournamentCredits);
			Assert.Equal(50, (int)GameManagerStatics.tournamentMaxBet);
			Assert.True(GameManagerStatics.tournamentForBeginner);
			Assert.True(Host.RunUntil(() => GameObject.FindWithTag("machine") != null, 600));
			Assert.Equal(1, GameManagerStatics.machineToLoad);
		}

		[Fact]
		public void SwitchingTabsKeepsTheRowTemplate()
		{
			TournamentsMenuWindow m = Menu();
			Add("a", 1, 100, 600);
			Add("b", 1, 200, 600);
			Add("high", 1, 10000, 600);
			// Each tab click rebuilds the list; only active rows are counted, which leaves the
			// template out.
			Func<tk2dUIItem, int> show = tab =>
			{
				tab.SimulateClick();
				RunUntilAnswered(() => !m.infoText.gameObject.activeSelf);
				Host.Run(3);
				return m.tournamentItem.transform.parent.GetComponentsInChildren<TournamentItem>().Length;
			};
			// Low shows a and b, the main tab only high, and low again two, so switching neither
			// loses nor duplicates the template.
			Assert.Equal(new[] { 2, 1, 2 }, new[] { show(m.tournametsLowTab), show(m.tournametsTab), show(m.tournametsLowTab) });
		}

		[Fact]
		public void ListsDragJustFarEnoughToShowTheirLastRow()
		{
			// Ten ended tournaments with points for this player fill the history; they exist
			// before the menu opens, the five live ones are added after.
			for (int i = 0; i < 10; i++)
				Add("h" + i, 1, 100, -600).Points[Me] = 10;
			TournamentsMenuWindow m = Menu();
			for (int i = 0; i < 5; i++)
				Add("t" + i, 1, 100, 600);
			m.tournametsLowTab.SimulateClick();
			RunUntilAnswered(() => !m.infoText.gameObject.activeSelf);
			Host.Run(3);
			// Dragged to the end, the last of five rows sits where the second of the two that fit did.
			m.tournamentItems.SetSliderToPosition(1);
			Assert.Equal(-110f, m.tournamentItems.GetComponentsInChildren<TournamentItem>(true)[4].transform.position.y);

			m.historyTab.SimulateClick();
			RunUntilAnswered(() => !m.infoText.gameObject.activeSelf);
			Host.Run(3);
			// The last of ten history rows, where the eighth of the eight that fit did.
			m.tournamentHistoryItems.SetSliderToPosition(1);
			Assert.Equal(-160f, m.tournamentHistoryItems.GetComponentsInChildren<TournamentHistoryItem>(true)[9].transform.position.y);
		}

		[Fact]
		public void HistoryClaimPaysAWinOnceAndAFailedClaimCanBeRetried()
		{
			// a ended 2 h ago and 90 beats 50, so this player is second and wins the second prize,
			// 500; b is a lone entry's win of 300; in c this player is second with only one prize,
			// so it shows as played.
			GameServer.Tournament a = Add("a", 1, 100, -7200, 800, 500);
			a.Points[Me] = 50;
			a.Points["x"] = 90;
			GameServer.Tournament b = Add("b", 2, 100, -90000, 300);
			b.Points[Me] = 10;
			GameServer.Tournament c = Add("c", 2, 100, -90000, 300);
			c.Points[Me] = 10;
			c.Points["x"] = 20;
			TournamentsMenuWindow m = Menu();
			m.historyTab.SimulateClick();
			RunUntilAnswered(() => !m.infoText.gameObject.activeSelf);
			Host.Run(3);
			TournamentHistoryItem[] rows = m.tournamentHistoryItem.transform.parent.GetComponentsInChildren<TournamentHistoryItem>();
			Assert.Equal(3, rows.Length);
			// The count shows the two rows with something to claim.
			Assert.Equal("2", m.historyNumero.text);
			// History rows stack 50 apart from y 190.
			Assert.Equal(new[] { 190f, 140f }, new[] { rows[0].transform.localPosition.y, rows[1].transform.localPosition.y });
			Assert.Equal(new[] { "2", "+500" }, new[] { rows[0].positionText.text, rows[0].prizesText.text });
			Assert.True(rows[0].claimButton.gameObject.activeSelf && rows[1].claimButton.gameObject.activeSelf);
			Assert.True(rows[2].playedText.gameObject.activeSelf);

			rows[0].claimButton.SimulateClick();
			// The button is disabled at once, before the answer, so a second click meets a
			// disabled button.
			Assert.False(rows[0].claimButton.enabled);
			RunUntilAnswered(() => !rows[0].claimButton.gameObject.activeSelf);
			// 5,000 plus the 500 prize; the count drops to 1.
			Assert.Equal(5500, (long)GameManager.Instance.ActualCredits);
			Assert.Equal("1", m.historyNumero.text);

			// Claimed meanwhile elsewhere: the server refuses to pay it again.
			b.Paid.Add(Me);
			rows[1].claimButton.SimulateClick();
			// A refusal enables the button again for a retry and shows the error, with credits and
			// count unchanged; within 150 frames the error hides again.
			RunUntilAnswered(() => rows[1].claimButton.enabled);
			Assert.True(rows[1].errorMessage.gameObject.activeSelf);
			Assert.Equal(5500, (long)GameManager.Instance.ActualCredits);
			Assert.Equal("1", m.historyNumero.text);
			Host.Run(150);
			Assert.False(rows[1].errorMessage.gameObject.activeSelf);
		}

		private static List<TournamentUserItem> Rows(int n)
		{
			// n separately built rows for the window's list fields.
			return Enumerable.Range(0, n).Select(i => ProfileTests.Build<TournamentUserItem>()).ToList();
		}

		private static TournamentWindow Board(Action<TournamentWindow> more = null)
		{
			Example.Scenes.Register();
			// The board follows tournament a through this static; Dispose clears it again.
			GameManagerStatics.tournamentId = "a";
			GameManager.Instance.LoadMachineConfig(1);
			return ProfileTests.Build<TournamentWindow>(t =>
			{
				t.players = Rows(4);
				t.top3items = Rows(3);
				t.prizeItem.nameText = null;
				t.playersInfo.gameObject.AddComponent<BoxCollider>();
				t.windows.tournamentWinWindow = ProfileTests.Build<TournamentWinWindow>(d => d.top3items = Rows(3));
				// The win dialog starts hidden; the board opens it when the tournament ends.
				t.windows.tournamentWinWindow.gameObject.SetActive(false);
				if (more != null)
					more(t);
			});
		}

		// The machine's left dummy at x 100 and the depth mask's left edge at the given x.
		private static TournamentWindow BoardBeside(float maskX)
		{
			return Board(t =>
			{
				t.dummyLeft = new GameObject("dummyLeft").transform;
				t.dummyLeft.position = new Vector3(100, 0, 0);
				t.depthMaskLeft.localPosition = new Vector3(maskX, 0, 0);
				t.prizeItem.transform.parent = t.prizeItems.transform;
			});
		}

		[Fact]
		public void PlayersShowFullyBesideTheDummyAndEveryPrizeCanBeReached()
		{
			// 13 prizes from 13,000 down to 1,000; as the only player this one is first.
			GameServer.Tournament a = Add("a", 1, 100, 300, Enumerable.Range(1, 13).Select(i => 1000L * (14 - i)).ToArray());
			a.Points[Me] = 10;
			TournamentWindow w = BoardBeside(300);
			Host.Run(2);
			// Mask edge at 300, right of the dummy at 100: the list shows fully, so its collider
			// is off and needs no click.
			Assert.Equal(1f, w.WantedAlpha);
			Assert.False(w.playersInfo.GetComponent<Collider>().enabled);
			// Dragged to the end, the last of 13 prizes sits where the 11th of the 11 that fit did.
			RunUntilAnswered(() => w.positionText.text == "My position 1");
			w.prizeItems.SetSliderToPosition(1);
			Assert.Equal(-250f, w.prizeItems.GetComponentsInChildren<TournamentUserItem>(true)[12].transform.localPosition.y + w.prizeItems.transform.localPosition.y);

			// A mask edge left of the dummy: the list is half seen and a click opens it.
			w = BoardBeside(50);
			Host.Run(2);
			Assert.Equal(0.5f, w.WantedAlpha);
			w.playersInfo.SimulateClick();
			// The click brings the list to full alpha at once.
			Assert.Equal(1f, w.WantedAlpha);
		}

		[Fact]
		public void LeaderboardFollowsThePollsAndTheEndPaysTheConfirmedPrizeOnce()
		{
			TournamentWindow w = Board();
			// The first poll finds no such tournament; the later ones still come.
			Host.Run(130);
			// Waits until no request is pending, so the tournament added next is found by a later
			// poll, not the first.
			RunUntilAnswered(() => RenteNix.Hitter.Instance.requests.Count == 0);
			GameServer.Tournament a = Add("a", 1, 100, 300, 5000, 3000, 1000);
			a.Win = 9000;
			a.Points["Ann"] = 2000;
			a.Points["Cid"] = 1800;
			// Ranked by points: Ann 2,000, Cid 1,800, this player 1,500 shown as Guest, Bob 900;
			// third place gets the third prize, 1,000.
			a.Points[Me] = 1500;
			a.Points["Bob"] = 900;
			RunUntilAnswered(() => w.positionText.text == "My position 3");
			Assert.Equal("Players 4", w.playersText.text);
			Assert.Equal("My prize +1,000", w.prizeText.text);
			Assert.Equal(new[] { "Ann", "Cid", "Guest", "Bob" }, w.players.Select(p => p.nameText.text));
			Assert.Equal(new[] { "1.", "2.", "3.", "4." }, w.players.Select(p => p.positionText.text));
			Assert.Equal("Ann", w.top3items[0].nameText.text);
			Host.Run(70);
			Assert.StartsWith("04:5", w.timeText.text);

			// 1,900 now beats Cid, and the finish moves to 100 s ago: the next poll ends the
			// tournament at second place with the 3,000 prize.
			a.Points[Me] = 1900;
			a.Finish -= 400;
			TournamentWinWindow d = w.windows.tournamentWinWindow;
			RunUntilAnswered(() => d.gameObject.activeSelf);
			Assert.True(w.TournamentDone);
			// The server has recorded the payout by the time the dialog shows.
			Assert.Contains(Me, a.Paid);
			Assert.False(d.errorMessage.activeSelf);
			Assert.Equal("Position 2 of 4", d.posText.text);
			Assert.Equal("You win +3,000", d.winText.text);
			d.okButton.SimulateClick();
			// The second OK pays nothing more: 5,000 plus 3,000 is 8,000.
			d.okButton.SimulateClick();
			Assert.Equal(8000, (long)GameManager.Instance.ActualCredits);
			Assert.True(Host.RunUntil(() => GameObject.FindWithTag("homeController") != null, 600));
		}
	}
}
