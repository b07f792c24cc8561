using System.Linq;
using System.Xml.Linq;
using RenteNix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The odds of a spin and the store's catalogue, from the shipped config.
	public class OddsStoreTests : GameTest
	{
		private static GameManager Player(int level, long credits, GameLogicEx.Logics logic = GameLogicEx.Logics.brainB)
		{
			PlayerPrefs.SetInt("curentLogic", (int)logic);
			GameManagerStatics.tournamentId = null;
			GameManager gm = GameManager.Instance;
			gm.ActualLevel = level;
			gm.ActualCredits = credits;
			gm.ActualBet = gm.ActualMaxBet;
			return gm;
		}

		[Fact]
		public void GameAndTournamentLogicSetTheCoefficients()
		{
			GameManager gm = Player(1, 5000);
			Assert.IsType<GameLogicGame>(gm.gameLogic);
			Assert.Equal(0.10f, gm.gameLogic.coefficients.DefaultWinProbability, 3);
			// Brain B at level 1: 5000 credits against 80 max bets of 200 gives 1 + (16000/5000 - 1)/2.
			gm.gameLogic.RefreshValues();
			Assert.Equal(2.1f, gm.gameLogic.coefficients.OverallWin, 3);
			Assert.Equal(1f, gm.gameLogic.coefficients.WeakCoefficient, 3);

			// A machine of its own chance; a running multiply game overrides the multiplier.
			GameManagerStatics.machineToLoad = 2;
			Machine machine = Create<Machine>();
			machine.PrepareMachine().MoveNext();
			Assert.Equal(0.25f, gm.gameLogic.coefficients.DefaultWinProbability, 3);
			gm.SpecialGameMultiplyRunning = true;
			gm.gameLogic.RefreshValues();
			Assert.Equal(2.5f, gm.gameLogic.coefficients.OverallWin, 3);
			gm.SpecialGameMultiplyRunning = false;

			GameManagerStatics.tournamentId = "t1";
			machine.PrepareMachine().MoveNext();
			gm.gameLogic.RefreshValues();
			Assert.IsType<GameLogicTournament>(gm.gameLogic);
			Assert.Equal(1.5f, gm.gameLogic.coefficients.OverallWin, 3);
			GameManagerStatics.tournamentForBeginner = true;
			gm.gameLogic.RefreshValues();
			Assert.Equal(1.7f, gm.gameLogic.coefficients.OverallWin, 3);
			GameManagerStatics.tournamentForBeginner = false;
			GameManagerStatics.tournamentId = null;
		}

		[Fact]
		public void PayersOddsFadeBoughtCoinsAndOldPlayersGetNeutralOdds()
		{
			// Brain P holds 25 max bets; bought coins do not count as won.
			GameManager gm = Player(1, 5000, GameLogicEx.Logics.brainP);
			gm.CoinsPurchased = 4000;
			gm.gameLogic.RefreshValues();
			// 1000 won of 5000: 1 + (5 - 1)/2 = 3, held to 1.4.
			Assert.Equal(1.4f, gm.gameLogic.coefficients.OverallWin, 3);
			Assert.Equal(4000 - 40, gm.CoinsPurchased);

			// A player from before the cut-off date above level 180 plays neutral odds.
			gm.StartDate = "20160101";
			gm.ActualLevel = 181;
			gm.gameLogic.RefreshValues();
			Assert.Equal(1f, gm.gameLogic.coefficients.OverallWin, 3);
			Assert.Equal(1f, gm.gameLogic.coefficients.GlobalWin, 3);
		}

		[Fact]
		public void SafeCombinationsOnlyWhereTheirRulesSay()
		{
			GameManager gm = Player(1, 150);
			gm.LoadMachineConfig(1);
			int value;
			// Low credits at a low level: a rescue win, three times ever.
			for (int i = 0; i < 3; i++)
				Assert.Equal(GameSafeCombination.rescueWin, gm.gameLogic.WannaSafeCombination(out value));
			Assert.Equal(GameSafeCombination.none, gm.gameLogic.WannaSafeCombination(out value));

			// The third spin's win pattern is for 5 slots: machine 2, not machine 1 of 3.
			PlayerPrefs.SetString("stat_SPINS", "2");
			gm.LoadMachineConfig(2);
			Assert.Equal(GameSafeCombination.winPattern, gm.gameLogic.WannaSafeCombination(out value));
			Assert.Equal(5, value);
			gm.LoadMachineConfig(1);
			Assert.Equal(GameSafeCombination.none, gm.gameLogic.WannaSafeCombination(out value));

			PlayerPrefs.SetString("stat_SPINS", "4");
			Assert.Equal(GameSafeCombination.bonusGame, gm.gameLogic.WannaSafeCombination(out value));
			Assert.True(gm.gameLogic.coefficients.WinInBonusGameMaxBonus);
			gm.ActualLevel = 2;
			Assert.Equal(GameSafeCombination.none, gm.gameLogic.WannaSafeCombination(out value));
			Assert.False(gm.gameLogic.coefficients.WinInBonusGameMaxBonus);

			gm.ActualLevel = 5;
			PlayerPrefs.SetString("stat_BONUS_GAME_SHOWN", "1");
			Assert.Equal(GameSafeCombination.bonusGame, gm.gameLogic.WannaSafeCombination(out value));
		}

		[Fact]
		public void AMachineWithoutItsOwnBonusChanceHasTheConfigs()
		{
			GameManager gm = Player(1, 5000);
			gm.LoadMachineConfig(4);
			Assert.Equal(0.005f, gm.probabilities.bonusGameWanted, 4);
			gm.LoadMachineConfig(1);
			Assert.Equal(0.003f, gm.probabilities.bonusGameWanted, 4);
		}

		[Fact]
		public void ScatterAndCollectionChancesFollowTheBetShare()
		{
			GameManager gm = Player(20, 100000);
			gm.machineInfo = gm.GetMachineInfo(2);
			gm.HadMegaWin = true;
			Assert.Equal(0.02f, gm.gameLogic.SpecialScatter, 4);
			// A quarter of the max bet: sin(0.25 x 1.4 x 90 degrees) of the chance.
			gm.ActualBet = 375;
			Assert.Equal(0.02f * Mathf.Sin(31.5f * Mathf.PI / 180), gm.gameLogic.SpecialScatter, 4);
			gm.ActualBet = 10;
			Assert.Equal(0.02f * 0.35f, gm.gameLogic.SpecialScatter, 4);
			// A new player's chance is tripled whatever the bet.
			gm.HadMegaWin = false;
			Assert.Equal(0.06f, gm.gameLogic.SpecialScatter, 4);

			// Collection items: four times the chance at the start, a quarter near the end.
			gm.ActualBet = 1500;
			gm.quests.collectionQuests[gm.machineInfo.assetNum] = new CollectionQuest(XElement.Parse("<collection machineAsset='" + gm.machineInfo.assetNum + "' prob='10'><lvl val='10' reward='0' /></collection>"));
			Assert.Equal(0.4f, gm.gameLogic.CollectionItem, 4);
			gm.quests.collectionQuests[gm.machineInfo.assetNum].collected = 9;
			Assert.Equal(0.025f, gm.gameLogic.CollectionItem, 4);
		}

		[Fact]
		public void StoreLoadsThePacksInOrderWithTheirOffers()
		{
			Store store = Player(20, 0).store;
			Assert.Equal(new[] { "coins_pack_mega", "coins_pack_huge", "coins_pack_big", "coins_pack_mostpopular", "coins_pack_small2",
				"coins_pack_special1", "coins_pack_special2", "coins_pack_limited", "coins_tournament_rebuy", "coins_tournament_rebuy_big",
				"coins_tournament_rebuy_verybig", "boost_doublexp_hour", "boost_doublexp_day" }, store.items.Select(i => i.itemId));
			Assert.Null(store.GetItemByID("fcb_like"));
			Assert.Equal(StoreItemInfo.StoreItemType.xp, store.GetItemByID("boost_doublexp_day").ItemType);
			// Level coefficient: max(1, old max bet / 300).
			Assert.Equal(1f, store.GetLevelCoefficient(0));
			Assert.Equal(1f, store.GetLevelCoefficient(1));
			Assert.Equal(5f, store.GetLevelCoefficient(20));
			Assert.Equal(90000, store.GetItemTotalValue("coins_pack_big", store.GetActualLevelCoefficient()));

			Assert.Equal("coins_pack_special2", store.SpecialOfferWanted(true).itemId);
			Assert.Equal("coins_pack_special1", store.SpecialOfferWanted(false).itemId);
			store.GetItemByID("coins_pack_special1").SetPurchased();
			Assert.True(store.SpecialOfferPurchased());
			Assert.Null(store.SpecialOfferWanted(false));

			// A missing pack is skipped.
			Store other = new Store();
			other.Load(XElement.Parse("<cfg><store><mega id='m' coins='1'/><small2 id='s' coins='2'/></store></cfg>"));
			Assert.Equal(new[] { "m", "s" }, other.items.Select(i => i.itemId));

			// A reload with updated XML replaces the packs and specials.
			other.Load(XElement.Parse("<cfg><store><mega id='m' coins='3'/><special num='1' random='1'/></store></cfg>"));
			other.Load(XElement.Parse("<cfg><store><mega id='m' coins='4'/><special num='1' random='1'/></store></cfg>"));
			Assert.Equal(new[] { "m", "coins_pack_special1" }, other.items.Select(i => i.itemId));
			Assert.Equal(4, other.GetItemByID("m").coins);
			Assert.Single(other.specials);
		}
	}
}
