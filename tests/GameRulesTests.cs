/*
 * These tests check GameDataMgr and the kard deck directly, without a scene; TestGame.Reset clears
 * shared state before each test and LoadedDeck loads the kard data. The turn-cycle test feeds join
 * data with options O and a player list P, then steps AdvanceTurnState with rising times and
 * checks every state against NextTurnState. It also checks that round scores fold into player
 * scores when a round ends. The other tests cover kard text placeholders, how the deck splits
 * round rules from drinkards, and an Input dataset sent through MiniJSON and read back.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Xunit;

public class GameRulesTests
{
	public GameRulesTests() { TestGame.Reset(); }

	[Fact]
	public void HostTurnCycleFollowsNextTurnStateAndFoldsRoundScores() {
		TestGame.LoadedDeck();
		var gdm = new GameDataMgr();
		var join = new Dictionary<string, object> {
			{ "O", new Dictionary<string, object> { { "RC", 2L }, { "TO", 30L }, { "ST", 1L }, { "DM", 1L }, { "KP", RensanixDB.BuildGameRules(2) } } },
			{ "P", new Dictionary<string, object> { { " ", new List<object> { "Player1", "Player2" } } } }
		};
		// The player list sits under a " " key inside P.
		gdm.UpdateGameData(1, join);
		Assert.Equal(new object[] { 0, 0 }, ((List<object>)gdm.State["PS"]).ToArray());

		var seen = new List<KoreStates>();
		long t = 1000;
		// This first advance starts the cycle; its state is not recorded.
		gdm.AdvanceTurnState(t);
		// The guard stops the loop after 100 steps if FinalResults never comes.
		for (int guard = 0; guard < 100 && gdm.TurnState != KoreStates.FinalResults; guard++) {
			var expected = gdm.NextTurnState;
			int roundWas = gdm.RoundIndex;
			// The sobriety test is given an input scored 0.5 before leaving it.
			if (gdm.TurnState == KoreStates.SobTest) { gdm.SetInput(t, new float[] { 0.5f }); }
			// RS is copied before advancing, because advancing into the next round empties it.
			var roundScores = new List<object>((List<object>)gdm.State["RS"]);
			gdm.AdvanceTurnState(t += 1000);
			Assert.Equal(expected, gdm.TurnState);
			seen.Add(gdm.TurnState);
			if (gdm.RoundIndex > roundWas) {
				// A round's scores fold into the players' scores when the next round shows.
				Assert.Equal(2, roundScores.Count);
				Assert.Empty((List<object>)gdm.State["RS"]);
			}
		}
		var turn = new[] { KoreStates.PreDrinkard, KoreStates.Drinkard, KoreStates.Drinks, KoreStates.PreSobTest, KoreStates.SobTest, KoreStates.TestScore };
		var final = new[] { KoreStates.PreSobTest, KoreStates.SobTest, KoreStates.TestScore };
		var order = new List<KoreStates>();
		// Two ordinary rounds each hold two players' full turns and a RoundDisplay. The final
		// round holds only the two players' tests, so 2×13 + 2×3 + 1 = 33 states.
		for (int round = 0; round < 2; round++) {
			order.AddRange(turn);
			order.AddRange(turn);
			order.Add(KoreStates.RoundDisplay);
		}
		order.AddRange(final);
		order.AddRange(final);
		order.Add(KoreStates.FinalResults);
		Assert.Equal(order, seen);
		Assert.Equal(3, gdm.RoundIndex);
		// Half marks out of 120 in two rounds, then out of 240 in the final round.
		Assert.Equal(new object[] { 240, 240 }, ((List<object>)gdm.State["PS"]).ToArray());

		// Merged sobriety tests still go through the kard and its drinks before the test.
		GameDataMgr.Instance = null;
		gdm = new GameDataMgr(1, 2, 128 | 1, 1);
		seen.Clear();
		// After the start, four advances must reach PreSobTest by way of the kard and its drinks.
		gdm.AdvanceTurnState(t);
		for (int i = 0; i < 4; i++) {
			gdm.AdvanceTurnState(t += 1000);
			seen.Add(gdm.TurnState);
		}
		Assert.Equal(new[] { KoreStates.PreDrinkard, KoreStates.Drinkard, KoreStates.Drinks, KoreStates.PreSobTest }, seen);
	}

	[Fact]
	public void KardTextFillsInNamesAndDrinks() {
		string text = "[P] and [P]: [DK2], [DK1f], [DK].";
		RensaNixcreenController.ReplaceNameText(ref text, "the player to the left");
		// Only the first [P] becomes capitalized, at the start of the sentence. With 3 drinks,
		// [DK2] gives 2×3=6 and [DK1] gives 3, while [DK1f] and a bare [DK] give 1.
		RensaNixcreenController.FormatDrinksText(ref text, 3);
		Assert.Equal("The player to the left and the player to the left: take 6 drinks, take 1 drink, take 1 drink.", text);

		string plain = "Ask [P] to [DK1]";
		RensaNixcreenController.ReplaceNameText(ref plain, "Bob");
		RensaNixcreenController.FormatDrinksText(ref plain, 3);
		Assert.Equal("Ask Bob to take 3 drinks", plain);
	}

	[Fact]
	public void DeckDealsRoundRulesApartFromDrinkards() {
		var db = TestGame.LoadedDeck();
		Assert.False(db.IsLoadingData);
		Assert.True(db.Titles.Length >= 16);
		// Each entry of the built rules is "title:text", and every title names a Persistent kard.
		var rules = RensanixDB.BuildGameRules(6).Split(new[] { GameDataMgr.RuleKardListSeparator }, StringSplitOptions.None);
		Assert.Equal(6, rules.Length);
		foreach (var rule in rules) {
			db.SetCurrentKard(rule.Split(':')[0], string.Empty);
			Assert.NotEqual(DrinkardFlags.None, db.CurrentFlags & DrinkardFlags.Persistent);
		}
		for (int i = 0; i < 20; i++) {
			// With Persistent as the second argument, 20 deals in a row come without that flag.
			db.NextDrinkard(DrinkardFlags.None, DrinkardFlags.Persistent);
			Assert.Equal(DrinkardFlags.None, db.CurrentFlags & DrinkardFlags.Persistent);
		}
	}

	[Fact]
	public void DatasetSurvivesTheJsonRoundTripAsSent() {
		TestGame.LoadedDeck();
		var gdm = new GameDataMgr();
		gdm.SetInput(1234, new float[] { 0.25f, 2f });
		string json = Json.Serialize(gdm.GetDataset(DatasetTypes.Input));
		var back = Json.Deserialize(json) as Dictionary<string, object>;
		// Whole numbers come back from MiniJSON as long, so CT is compared to 1234L.
		Assert.Equal(1234L, back["CT"]);
		var vector = (List<object>)back["STV"];
		Assert.Equal(4, vector.Count);
		Assert.Equal(0.25, Convert.ToDouble(vector[0]));
		// Truncated JSON gives null, not an exception.
		Assert.Null(Json.Deserialize("{\"S\": [1,"));
	}
}
