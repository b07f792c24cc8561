using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RenteNix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The tournament windows on data as the server's replies parse into (the server's answers come later).
	public class TournamentTests : GameTest, IDisposable
	{
		// The tournament played is a static of the game's: no test leaves one behind.
		void IDisposable.Dispose()
		{
			GameManagerStatics.tournamentId = null;
			Dispose();
		}

		private static void Call(object target, string method, object arg)
		{
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new[] { arg });
		}

		// Runs the loop until the condition holds, giving a request to this machine the real time it takes.
		internal static void AwaitReply(Func<bool> condition)
		{
			Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return condition(); }, 5000));
		}

		private static long Now(int add)
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + add;
		}

		private static TournamentsMenuWindow Menu()
		{
			Example.Scenes.Register();
			new GameObject("Home") { tag = "homeController" }.AddComponent<HomeController>();
			TournamentsMenuWindow m = ProfileTests.Build<TournamentsMenuWindow>(w =>
			{
				w.tournamentItem.gameObject.AddComponent<BundleDownloader>();
				w.tournamentHistoryItem.errorMessage.gameObject.SetActive(false);
				w.tournamentHistoryItem.gameObject.AddComponent<tk2dSprite>();
				w.gameObject.SetActive(false);
			});
			m.ShowWindow(true);
			Host.Run(60);
			return m;
		}

		[Fact]
		public void MenuListsTheTournamentsAndPlaysOnlyThoseWithinReach()
		{
			TournamentsMenuWindow m = Menu();
			AwaitReply(() => m.infoText.text != "Loading...");
			Assert.Equal("No tournaments at the moment.", m.infoText.text);
			List<TournamentInfo> list = new List<TournamentInfo>();
			foreach (string t in new[] {
				"<t><id>a</id><automat>1</automat><buyIn>1000</buyIn><maxBet>50</maxBet><finish>" + Now(3905) + "</finish><users>12</users><win>25000</win><beginner>1</beginner></t>",
				"<t><id>b</id><automat>3</automat><buyIn>100</buyIn><finish>" + Now(600) + "</finish></t>",
				"<t><id>c</id><automat>1</automat><buyIn>9000</buyIn><finish>" + Now(600) + "</finish></t>",
				"<t><id>d</id><automat>1</automat><buyIn>100</buyIn><finish>" + Now(30) + "</finish></t>" })
				list.Add(new TournamentInfo(XElement.Parse(t)));
			Call(m, "ShowTournaments", list);
			Host.Run(3);
			TournamentItem[] rows = m.tournamentItem.transform.parent.GetComponentsInChildren<TournamentItem>(true);
			Assert.Equal(4, rows.Length);
			Assert.Equal(new[] { 140f, -110f }, new[] { rows[0].transform.localPosition.y, rows[1].transform.localPosition.y });
			Assert.Equal("Machine 1", rows[0].descText.text);
			Assert.Equal("Players 12", rows[0].playersText.text);
			Assert.Equal("Buy-in 1,000", rows[0].buyInText.text);
			Assert.Equal("Max bet 50", rows[0].maxBetText.text);
			Assert.Equal("25,000", rows[0].prizeText.text);
			Assert.StartsWith("65:0", rows[0].timeText.text);
			Assert.True(rows[0].forBeginners.activeSelf && rows[0].playButton.gameObject.activeSelf);
			Assert.Equal("Level 10", rows[1].unlockLevelText.text);
			Assert.True(rows[1].lockObject.activeSelf);
			Assert.False(rows[1].playButton.gameObject.activeSelf || rows[2].playButton.gameObject.activeSelf || rows[3].playButton.gameObject.activeSelf);
			Assert.False(m.infoText.gameObject.activeSelf);

			rows[0].playButton.SimulateClick();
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
		public void HistoryCountsTheUnclaimedWinsAndAFailedClaimCanBeRetried()
		{
			TournamentsMenuWindow m = Menu();
			m.historyTab.SimulateClick();
			AwaitReply(() => m.infoText.text != "Loading...");
			Assert.Equal("Something went wrong.", m.infoText.text);
			List<UserTournamentInfo> list = new List<UserTournamentInfo>();
			foreach (string t in new[] {
				"<t><id>a</id><automat>1</automat><finish>" + Now(-7200) + "</finish><position>2</position><win>500</win><hasWin>1</hasWin></t>",
				"<t><id>b</id><automat>2</automat><finish>" + Now(-90000) + "</finish><position>40</position></t>" })
				list.Add(new UserTournamentInfo(XElement.Parse(t)));
			Call(m, "ShowTournamentsHistory", list);
			Host.Run(3);
			TournamentHistoryItem[] rows = m.tournamentHistoryItem.transform.parent.GetComponentsInChildren<TournamentHistoryItem>();
			Assert.Equal(2, rows.Length);
			Assert.Equal("1", m.historyNumero.text);
			Assert.Equal(new[] { 190f, 140f }, new[] { rows[0].transform.localPosition.y, rows[1].transform.localPosition.y });
			Assert.Equal(new[] { "2", "+500" }, new[] { rows[0].positionText.text, rows[0].prizesText.text });
			Assert.True(rows[0].claimButton.gameObject.activeSelf);
			Assert.False(rows[1].claimButton.gameObject.activeSelf);
			Assert.True(rows[1].playedText.gameObject.activeSelf);

			rows[0].claimButton.SimulateClick();
			Assert.False(rows[0].claimButton.enabled);
			AwaitReply(() => rows[0].claimButton.enabled);
			Assert.True(rows[0].errorMessage.gameObject.activeSelf);
			Assert.Equal(5000, (long)GameManager.Instance.ActualCredits);
			Assert.Equal("1", m.historyNumero.text);
			Host.Run(150);
			Assert.False(rows[0].errorMessage.gameObject.activeSelf);
		}
	
		private static List<TournamentUserItem> Rows(int n)
		{
			return Enumerable.Range(0, n).Select(i => ProfileTests.Build<TournamentUserItem>()).ToList();
		}

		private static UserTournamentPositionInfo Position(string end)
		{
			string user = "<user><uid>{0}</uid><name>{0}</name><points>{1}</points></user>";
			return new UserTournamentPositionInfo(XElement.Parse("<r><users>25</users><remaining>300</remaining><tournamentWin>9000</tournamentWin>"
				+ "<pos>3</pos><points>1500</points><timeLimit>5</timeLimit><usersUp>" + string.Format(user, "Ann", 2000) + string.Format(user, "Cid", 1800)
				+ "</usersUp><usersDown>" + string.Format(user, "Bob", 900) + "</usersDown><top3Users>" + string.Format(user, "Ann", 2000) + "</top3Users>"
				+ "<allPrizes><prize><win>5000</win></prize><prize><win>3000</win></prize><prize><win>1000</win></prize></allPrizes>" + end + "</r>"));
		}

		[Fact]
		public void LeaderboardShowsThePositionAndAnUnconfirmedPrizeIsNotPaid()
		{
			Example.Scenes.Register();
			GameManagerStatics.tournamentId = "a";
			TournamentWindow w = ProfileTests.Build<TournamentWindow>(t =>
			{
				t.players = Rows(4);
				t.top3items = Rows(3);
				t.prizeItem.nameText = null;
				t.windows.tournamentWinWindow = ProfileTests.Build<TournamentWinWindow>(d => d.top3items = Rows(3));
				t.windows.tournamentWinWindow.gameObject.SetActive(false);
			});
			Call(w, "RefreshUserInfo", Position(""));
			Assert.Equal("My position 3", w.positionText.text);
			Assert.Equal("Players 25", w.playersText.text);
			Assert.Equal("My prize +1,000", w.prizeText.text);
			Assert.Equal(new[] { "Ann", "Cid", "Guest", "Bob" }, w.players.Select(p => p.nameText.text));
			Assert.Equal(new[] { "1.", "2.", "3.", "4." }, w.players.Select(p => p.positionText.text));
			Assert.Equal("Ann", w.top3items[0].nameText.text);
			Host.Run(70);
			Assert.Equal("04:59", w.timeText.text);

			Call(w, "RefreshUserInfo", Position("<end><position>3</position><prize>1000</prize><points>1600</points></end>"));
			Assert.True(w.TournamentDone);
			TournamentWinWindow d = w.windows.tournamentWinWindow;
			AwaitReply(() => d.gameObject.activeSelf);
			Assert.True(d.errorMessage.activeSelf);
			Assert.Equal("Position 3 of 25", d.posText.text);
			Assert.Equal("You win +1,000", d.winText.text);
			d.okButton.SimulateClick();
			d.okButton.SimulateClick();
			Assert.Equal(5000, (long)GameManager.Instance.ActualCredits);
			Assert.True(Host.RunUntil(() => GameObject.FindWithTag("homeController") != null, 600));
		}
	}
}
