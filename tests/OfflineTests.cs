/*
 * Plays an offline game of 3 players and 2 rounds with the walk test. It taps through each prompt
 * and records every distinct player and state at which the game blocks for input.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OfflineTests
{
	public OfflineTests() { TestGame.GameScene(); }

	[Fact]
	public void OfflineGameRunsEveryPlayersTurnsToFinalResults() {
		PlayerPrefs.SetString("rounds", "2");
		PlayerPrefs.SetString("tests", "walk");
		PlayerPrefs.SetString("players", "3");
		var turns = new List<string>();
		TestGame.Tap("offline");
		TestGame.Tap("start");
		// An offline game has no sync manager.
		Assert.True(GameController.Instance.SyncMgr == null);
		Assert.True(TestGame.RunUntil(() => {
			string turn = GameDataMgr.Instance.CurrentPlayerId + ":" + GameDataMgr.Instance.TurnState;
			if (Program.Find("tap") != null && GameDataMgr.Instance.IsBlockingForInput) {
				// A prompt stays up across several polls, so only a change from the last recorded
				// turn is added.
				if (turns.Count == 0 || turns[turns.Count - 1] != turn) { turns.Add(turn); }
				Program.Run("tap tap");
			}
			return GameDataMgr.Instance == null || GameDataMgr.Instance.TurnState == KoreStates.FinalResults;
		}, 60f, .2f));
		Assert.Equal(new[] { "Player1:PreDrinkard", "Player1:PreSobTest", "Player2:PreDrinkard", "Player2:PreSobTest", "Player3:PreDrinkard", "Player3:PreSobTest" }, turns.GetRange(0, 6));
		// 3 players × 2 rounds × 2 prompts gives 12 turns, plus 3 more.
		Assert.Equal(3 * 2 * 2 + 3, turns.Count);
	}
}
