using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game's code on the stand-in engine: a clean slate, and frames as the player runs them.
static class TestGame
{
	public static void Reset() {
		Debug.Quiet = true;
		PlayerPrefs.FilePath = null;
		PlayerPrefs.DeleteAll();
		foreach (var go in new List<GameObject>(Engine.Objects)) { UnityEngine.Object.Destroy(go); }
		Engine.RunFrame(0f);
		GameDataMgr.Instance = null;
	}

	public static void Frames(int count, float deltaTime = 0.1f) {
		for (int i = 0; i < count; i++) { Engine.RunFrame(deltaTime); }
	}

	static bool registered;
	static GameServer server;

	// The stand-in game server, started once on a free port.
	public static GameServer Server {
		get {
			if (server == null) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				server = new GameServer(port);
				server.Start();
			}
			return server;
		}
	}

	// The player's Game scene, its server field pointed at the stand-in server.
	public static void GameScene() {
		Reset();
		if (!registered) { Scenes.Register(); registered = true; }
		Engine.LoadScene(1);
		Frames(2);
		Program.Run("field server-host 127.0.0.1:" + Server.Port);
	}

	// Frames run quicker than real time while network answers come in real time.
	public static bool RunUntil(Func<bool> done, float seconds = 20f, float deltaTime = .05f) {
		var end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done()) {
			if (DateTime.UtcNow > end) { return false; }
			Engine.RunFrame(deltaTime);
			Thread.Sleep(2);
		}
		return true;
	}

	// A request to the stand-in server from a phone that is not this one.
	public static string Post(params string[] fields) {
		var form = new Dictionary<string, string>();
		for (int i = 0; i < fields.Length; i += 2) { form[fields[i]] = fields[i + 1]; }
		return Server.Handle(form);
	}

	// From the Play menu through the host setup to a hosted game's lobby.
	public static HostJoinConnect HostScreen() {
		Tap("host");
		Tap("HostSetup/host");
		HostJoinConnect conn = null;
		Assert.True(RunUntil(() => (conn = Find<HostJoinConnect>()) != null && conn.Connected));
		return conn;
	}

	// This phone joins a new game of one round whose host is another phone; returns its kode.
	public static string JoinedGame() {
		string answer = Post("new", "{\"RC\":1,\"TO\":30,\"ST\":1,\"DM\":1,\"KP\":\"a:b\"}");
		string kode = answer.Substring(answer.IndexOf("\"kode\":\"") + 8, 4);
		Tap("join");
		HostJoinConnect conn = null;
		Assert.True(RunUntil(() => (conn = Find<HostJoinConnect>()) != null));
		Frames(5, .05f);
		Program.Run("type " + kode);
		Program.Run("key Return");
		Assert.True(RunUntil(() => conn.Connected));
		return kode;
	}

	public static T Find<T>() where T : Component {
		foreach (var go in Engine.Objects) { if (go.activeInHierarchy && go.GetComponent<T>() != null) { return go.GetComponent<T>(); } }
		return null;
	}

	public static void Tap(string name) {
		Assert.True(RunUntil(() => Program.Find(name) != null, 5f), "nothing to tap named " + name);
		Frames(5, .05f);
		Program.Run("tap " + name);
	}

	public static RensanixDB LoadedDeck() {
		var db = RensanixDB.Instance;
		Frames(2);
		return db;
	}
}
