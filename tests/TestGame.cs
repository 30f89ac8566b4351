using System.Collections.Generic;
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
		foreach (var go in new List<GameObject>(Engine.Objects)) { Object.Destroy(go); }
		Engine.RunFrame(0f);
		GameDataMgr.Instance = null;
	}

	public static void Frames(int count, float deltaTime = 0.1f) {
		for (int i = 0; i < count; i++) { Engine.RunFrame(deltaTime); }
	}

	public static RensanixDB LoadedDeck() {
		var db = RensanixDB.Instance;
		Frames(2);
		return db;
	}
}
