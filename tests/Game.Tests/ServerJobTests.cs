using System;
using System.Linq;
using GameServer;
using RenteNix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The jobs that talk to the game's server, against its stand-in.
	public class ServerJobTests : ServerTest
	{
		private static GameManager NamedPlayer(long points)
		{
			GameManager gm = GameManager.Instance;
			SolvoTix.CTranslation.Instance.SetLanguage(null);
			gm.PlayerName = "Anna";
			gm.league.LeaguePoints = points;
			return gm;
		}

		[Fact]
		public void LeagueSyncPostsTheStatsAndTakesThePlaceOnlineCountTimeAndAdSettings()
		{
			Server.Players["other"] = new Player { Uid = "other", Points = 500, LastSeen = DateTime.UtcNow };
			Server.AdSettings["adsBetween"] = "120";
			GameManager gm = NamedPlayer(300);
			HTTP http = Create<HTTP>();
			bool done = false;
			Assert.True(http.CheckToHitOnlineInfo(() => done = true, true));
			Assert.False(http.CheckToHitOnlineInfo(null, true));
			RunUntilAnswered(() => done);
			Player p = Server.Players[gm.onlineInfo.UserId];
			Assert.Equal("Anna", p.Name);
			Assert.Equal(300, p.Points);
			Assert.Equal(5000, p.Credits);
			Assert.Equal(2, gm.onlineInfo.LastLeaguePosition);
			Assert.Equal(2, gm.onlineInfo.LastOnlineInfo);
			Assert.Equal(p.Sid, gm.onlineInfo.SID);
			Assert.True(Math.Abs((GameManagerStatics.serverTime - DateTime.Now).TotalMinutes) < 1);
			Assert.Equal(120f, AdManager.Instance.MinimalSecondsBetweenAds);
			Assert.False(http.IsHitting);
		}

		[Fact]
		public void LeagueSyncKeepsTheNewLeagueOfAPromotionAtTheSamePlaceAndGivesTheErrorCallbackOffline()
		{
			GameManager gm = NamedPlayer(900);
			HTTP http = Create<HTTP>();
			int calls = 0;
			http.CheckToHitOnlineInfo(() => calls++, true);
			RunUntilAnswered(() => calls == 1);
			gm.league.LeaguePoints = 1500;
			http.CheckToHitOnlineInfo(() => calls++, true);
			RunUntilAnswered(() => calls == 2);
			Assert.Equal(1, gm.onlineInfo.LastLeaguePosition);
			Assert.Equal("silver", gm.onlineInfo.LastLeagueLevel);

			Application.internetReachability = NetworkReachability.NotReachable;
			try
			{
				Assert.False(http.CheckToHitOnlineInfo(() => calls++, true));
			}
			finally
			{
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
			Assert.Equal(3, calls);
			Assert.Equal(-1, gm.onlineInfo.LastOnlineInfo);
			Assert.Equal(0, gm.onlineInfo.LastLeaguePosition);
		}
	}
}
