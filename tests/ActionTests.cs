/*
 * These tests drive a hosted game from the host's side while form posts through TestGame.Post act
 * as two other phones. Each test starts from a freshly loaded Game scene. startedGame adds two
 * joiners and starts play, send builds the envelope a phone leaves on its own message channel, and
 * score reads a player's entry in the PS list of the game state. The tests check that drinks and
 * penalties count once even when a message is repeated, that skip votes shorten the kard timer,
 * that a joiner can take over as host, and that rename, boot and quit keep scores with the right
 * players.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Xunit;

// In-game actions of the host and of two more phones that post to the stand-in server.
public class ActionTests
{
	public ActionTests() { TestGame.GameScene(); }

	/// <summary>
	/// Two "j" posts add Player2 and Player3 to the host's Player1, so the count must reach 3
	/// before tapping HostScreen starts play; the second wait lasts until the GameController exists
	/// and is enabled.
	/// </summary>
	static string startedGame() {
		var conn = TestGame.HostScreen();
		TestGame.Post("j", conn.Kode);
		TestGame.Post("j", conn.Kode);
		Assert.True(TestGame.RunUntil(() => GameDataMgr.Instance.Players.Count == 3));
		TestGame.Tap("HostScreen");
		Assert.True(TestGame.RunUntil(() => GameController.Instance != null && GameController.Instance.enabled));
		return conn.Kode;
	}

	// What another phone's MsgController puts on its message channel.
	static void send(string kode, string pid, string channel, int ix, string data) {
		// The data argument is placed into the JSON unquoted, so it must already be valid JSON.
		// For example, send(kode, "Player2", "M1", 1, "{\"d\":\"2\"}") posts
		// M1={"pid":"Player2","ix":1,"d":{"d":"2"}}.
		TestGame.Post("id", pid, "k", kode, channel, "{\"pid\":\"" + pid + "\",\"ix\":" + ix + ",\"d\":" + data + "}");
	}

	static int score(int playerIndex) {
		// PS holds boxed numbers whose exact type depends on how the state was built, so
		// Convert.ToInt32 is used in place of a cast.
		return Convert.ToInt32(((List<object>)GameDataMgr.Instance.State["PS"])[playerIndex]);
	}

	[Fact]
	public void DrinksAndPenaltiesCountOnceEach() {
		string kode = startedGame();
		var gdm = GameDataMgr.Instance;
		// One drink-plus tap followed by "had enough" must show 1 drink and a score of 25 for the
		// host at index 0.
		TestGame.Tap("drink-menu");
		TestGame.Tap("drink-plus");
		TestGame.Tap("had-enough");
		Assert.True(TestGame.RunUntil(() => gdm.GetDrinks(0) == 1 && score(0) == 25));
		// The host's own messages go into the message list, which stays a list for the others.
		string answer = null;
		Assert.True(TestGame.RunUntil(() => (answer = TestGame.Post("id", "Player2", "k", kode, "dst", "ML")).Contains("\"ML\"")));
		// The reply holds exactly one entry under ML.
		Assert.Single((Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(answer))["ML"]);
		send(kode, "Player2", "M1", 1, "{\"d\":\"2\"}");
		Assert.True(TestGame.RunUntil(() => gdm.GetDrinks(1) == 2));
		send(kode, "Player2", "M1", 1, "{\"d\":\"2\"}");
		// Player3 sends a drink and an ihe penalty of 25 in one message; both must be applied,
		// giving 1 drink and a score of 25.
		send(kode, "Player3", "M2", 1, "{\"d\":\"1\",\"ihe\":\"25\"}");
		Assert.True(TestGame.RunUntil(() => gdm.GetDrinks(2) == 1));
		Assert.Equal(2, gdm.GetDrinks(1));
		Assert.Equal(25, score(2));
		// Player3's drink follows the penalty; within the message delay it goes without the name.
		Assert.True(TestGame.RunUntil(() => Program.Screen().Contains("Player3: \"I've Had Enough!\" (+0.025%)")));
		Assert.True(TestGame.RunUntil(() => Program.Screen().Contains("Player3: Took 1 drink.") || Program.Screen().Contains("\"Took 1 drink.\"")));
	}

	[Fact]
	public void SkipVotesFromEnoughPlayersEndTheKardEarly() {
		string kode = startedGame();
		KardSkipController skip = null;
		Assert.True(TestGame.RunUntil(() => {
			// Any "tap" prompt is tapped through until the kard screen shows a KardSkipController.
			if (Program.Find("tap") != null) { Program.Run("tap tap"); }
			return (skip = TestGame.Find<KardSkipController>()) != null;
		}));
		var timer = skip.transform.parent.GetComponent<RensaNixcreenController>().KardTimer;
		send(kode, "Player2", "M1", 1, "{\"ks\":\"\"}");
		Assert.True(TestGame.RunUntil(() => GameDataMgr.Instance.SkipKardPlayers.Count == 1, 5f, .005f));
		// One vote from three players leaves more than 2.25 s on the kard timer; the second vote
		// must bring it down to 2.25 s or less.
		Assert.True(timer.TimeRemaining > 2.25f);
		send(kode, "Player3", "M2", 1, "{\"ks\":\"\"}");
		Assert.True(TestGame.RunUntil(() => timer.TimeRemaining <= 2.25f, 5f, .005f));
	}

	[Fact]
	public void APlayerWhoTakesOverAsHostKeepsCountingTheirDrinks() {
		string kode = TestGame.JoinedGame();
		// {0} marks the MUT value. It is filled with string.Replace because string.Format would
		// choke on the JSON braces. The state is first sent with 0, then with 5.
		string state = "{\"TS\":3,\"RI\":0,\"SCT\":1,\"HT\":1,\"PUT\":0,\"MUT\":{0},\"PS\":[0,0],\"PD\":[0,0],\"RS\":[],\"SKP\":[]}";
		// Player1, the host, posts the state that this joined phone reads.
		TestGame.Post("id", "Player1", "k", kode, "S", state.Replace("{0}", "0"));
		TestGame.Tap("drink-menu");
		TestGame.Tap("drink-plus");
		// The host takes the drink off this phone's channel into the message list, then quits.
		Assert.True(TestGame.RunUntil(() => TestGame.Post("id", "Player1", "k", kode, "dst", "M1").Contains("\"ix\":1")));
		// The host passes the drink on through ML under the " " key and raises MUT to 5 in the
		// same post.
		TestGame.Post("id", "Player1", "k", kode, "ML", "{\" \":[{\"pid\":\"Player2\",\"ix\":1,\"d\":{\"d\":\"1\"}}]}", "S", state.Replace("{0}", "5"));
		Assert.True(TestGame.RunUntil(() => GameDataMgr.Instance.MsgList.Count == 1));
		// The trailing comma in the id is the quit form the server accepts (see
		// BootAndQuitRemoveThePlayerWhoIsThenRejected), so Player1 leaves and this phone should
		// become master.
		TestGame.Post("id", "Player1,", "k", kode);
		Assert.True(TestGame.RunUntil(() => GameDataMgr.Instance.IsMaster));
		TestGame.Tap("drink-plus");
		// With Player1 gone, this phone is index 0 in the drink counts.
		Assert.True(TestGame.RunUntil(() => GameDataMgr.Instance.GetDrinks(0) == 1));
	}

	[Fact]
	public void RenameAndBootKeepScoresWithTheirPlayers() {
		string kode = startedGame();
		var gdm = GameDataMgr.Instance;
		send(kode, "Player3", "M2", 1, "{\"ihe\":\"25\"}");
		Assert.True(TestGame.RunUntil(() => score(2) == 25));
		// The rename must reach both the game data and the my_pid pref, so the phone keeps the
		// name after a restart.
		GameController.Instance.SyncMgr.SendRename("Alice");
		Assert.True(TestGame.RunUntil(() => gdm.PlayerId == "Alice"));
		Assert.Equal("Alice", PlayerPrefs.GetString("my_pid"));
		// Booting Player2 leaves Alice and Player3, so Player3's 25 moves from index 2 to index 1.
		GameController.Instance.SyncMgr.SendQuit("Player2");
		Assert.True(TestGame.RunUntil(() => gdm.Players.Count == 2));
		Assert.Equal(new object[] { "Alice", "Player3" }, gdm.Players.ToArray());
		Assert.Equal(25, score(1));
		Assert.Contains("REJECT", TestGame.Post("id", "Player2", "k", kode));

		// The host's own quit still resets the game when its request times out.
		((GameSyncHttp)GameController.Instance.SyncMgr).RequestTimeout = .001f;
		GameController.Instance.SyncMgr.SendQuit();
		Assert.True(TestGame.RunUntil(() => GameController.Instance == null && GameDataMgr.Instance == null));
		// The server rejecting Alice shows that the quit still reached it, even though the client
		// gave up waiting.
		Assert.True(TestGame.RunUntil(() => TestGame.Post("id", "Alice", "k", kode).Contains("REJECT")));
	}
}
