using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game as the player builds and runs it, against the stand-in game server.
public class PlayerTests
{
	public PlayerTests() { TestGame.GameScene(); }

	[Fact]
	public void HostGetsAKodeAndSeesJoiners() {
		var conn = TestGame.HostScreen();
		Assert.True(conn.IsHost);
		Assert.Equal(conn.Kode, GameDataMgr.Instance.Kode);
		Assert.Equal("Player1", GameDataMgr.Instance.PlayerId);
		// The join answer carries the game options O, and the host then sees 2 players.
		Assert.Contains("\"O\"", TestGame.Post("j", conn.Kode));
		Assert.True(TestGame.RunUntil(() => GameDataMgr.Instance.Players.Count == 2));
		Assert.Contains("HostScreen/kode (", Program.Screen());
	}

	[Fact]
	public void JoinShowsTheServersErrorThenWaitsForTheHost() {
		string answer = TestGame.Post("new", "{\"RC\":1,\"TO\":30,\"ST\":1,\"DM\":1,\"KP\":\"a:b\"}");
		// "\"kode\":\"" is 8 characters long, so the 4-character kode starts right after it.
		string kode = answer.Substring(answer.IndexOf("\"kode\":\"") + 8, 4);
		TestGame.Tap("join");
		HostJoinConnect conn = null;
		Assert.True(TestGame.RunUntil(() => (conn = TestGame.Find<HostJoinConnect>()) != null));
		TestGame.Frames(5, .05f);
		Program.Run("type ZZZZ");
		Program.Run("key Return");
		// The unknown kode ZZZZ gives an error that names it, and no game is started.
		Assert.True(TestGame.RunUntil(() => conn.LastError != null));
		Assert.Contains("ZZZZ", conn.LastError);
		Assert.True(TestGame.RunUntil(() => Program.Screen().Contains("\"No game with that kode\"")));
		Assert.True(GameController.Instance == null);
		// The field can be used again only after the failed attempt stops connecting.
		Assert.True(TestGame.RunUntil(() => !conn.Connecting));
		Program.Run("type " + kode);
		Program.Run("key Return");
		Assert.True(TestGame.RunUntil(() => conn.Connected));
		// The first joiner of a game hosted as Player1 becomes Player2.
		Assert.Equal("Player2", GameDataMgr.Instance.PlayerId);
		Assert.True(TestGame.RunUntil(() => Program.Screen().Contains("\"Waiting for Player1\"")));
	}

	[Fact]
	public void HostsGameRunsEveryStateOnceToTheFinalResults() {
		PlayerPrefs.SetString("rounds", "1");
		PlayerPrefs.SetString("tests", "walk");
		var entered = new List<string>();
		var built = new List<string>();
		Debug.Listener = (type, line) => {
			if (line.StartsWith("set state from ")) { entered.Add(line.Substring(line.LastIndexOf(' ') + 1)); }
			// "BUILDSCREEN state=" is 18 characters long, so the state name runs from there up to
			// the first comma.
			if (line.StartsWith("BUILDSCREEN state=")) { built.Add(line.Substring(18, line.IndexOf(',') - 18)); }
		};
		try {
			TestGame.HostScreen();
			TestGame.Tap("HostScreen");
			Assert.True(TestGame.RunUntil(() => {
				if (Program.Find("tap") != null) { Program.Run("tap tap"); }
				return entered.Contains("FinalResults") && Program.Find("PlayMenu/host") != null;
			}, 60f, .2f));
		} finally {
			Debug.Listener = null;
		}
		// With one round and one player, there is a full turn and a RoundDisplay, then the final
		// round with only the test.
		Assert.Equal(new[] { "RoundDisplay", "PreDrinkard", "Drinkard", "Drinks", "PreSobTest", "SobTest", "TestScore",
			"RoundDisplay", "PreSobTest", "SobTest", "TestScore", "FinalResults" }, entered.GetRange(0, 12));
		// Each state entered builds its screen in the same order.
		Assert.Equal(entered.GetRange(0, 12), built.GetRange(0, 12));
	}
}
