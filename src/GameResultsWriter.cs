/*
 * Fills the end-of-game results board and then reloads the scene. On the first Update, initEntries
 * sorts the child entries by object name and gives them scores, names and places from
 * GameDataMgr's rankings, or from DebugScores when there is none. A coroutine waits for the slide
 * to reach 0.95 or for TimeBeforeReset seconds, clears GameDataMgr.Instance and reloads the active
 * scene. Each IxIncSpeed seconds it also advances the HUD's RoundTurnIndex.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameResultsWriter : MonoBehaviour
{
	public float IxIncSpeed;
	public float TimeBeforeReset;

	PlayerEntryObject[] entryPlaces;
	SlideAnimation anim;
	float ixInc;

	public int[] DebugScores;

	void Update()
	{
		if ((ixInc -= Time.deltaTime) <= 0f) {
			ixInc = IxIncSpeed;
			if (GameController.Instance != null) {
				GameController.Instance.Hud.RoundTurnIndex++;
			}
		}
		if (entryPlaces == null) {
			initEntries();
		}
		if (anim == null) {
			if ((anim = GetComponent<SlideAnimation>()) != null) {
				// The coroutine starts only on the frame the SlideAnimation is first found, since
				// anim stays set afterwards.
				StartCoroutine(reloadGameRoutine());
			}
		}
	}

	IEnumerator reloadGameRoutine ()
	{
		DateTime dt = DateTime.UtcNow;
		while (anim != null && anim.SlidePos < 0.95f && (DateTime.UtcNow-dt).TotalSeconds < TimeBeforeReset) {
			yield return null;
		}
		GameDataMgr.Instance = null;
		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
	}

	void initEntries()
	{
		entryPlaces = GetComponentsInChildren<PlayerEntryObject>(true);
		// Entries are ordered by object name, so children should be named to sort in display
		// order.
		Array.Sort(entryPlaces, delegate(PlayerEntryObject i1, PlayerEntryObject i2) {
			return i1.name.CompareTo(i2.name);
		});

		int[] rankings = GameDataMgr.Instance == null ? DebugScores : GameDataMgr.Instance.GetScoreRankings();

		int place = 0;
		int lastScore = -1;
		for (int i = 0; i < entryPlaces.Length; i++) {
			// Entries beyond the number of ranked players are hidden.
			if (i >= rankings.Length) {
				entryPlaces[i].gameObject.SetActive(false);
				continue;
			}
			entryPlaces[i].Score = GameDataMgr.Instance == null ? DebugScores[i] : GameDataMgr.Instance.GetScore(rankings[i]);
			// Tied scores share a place. Scores 10, 10, 20 give places 1st, 1st and 3rd, because
			// place only jumps to i when the score changes.
			if (lastScore != entryPlaces[i].Score) {
				place = i;
			}
			lastScore = entryPlaces[i].Score;
			string nm = GameDataMgr.Instance == null ? "Debug" : GameDataMgr.Instance.Players[rankings[i]].ToString();
			// Each entry after the first gets a leading space.
			entryPlaces[i].Name = (i == 0 ? string.Empty : " ")+getNumericStr(place+1)+": "+nm;
			Debug.Log("i="+i+", score="+lastScore+", entry="+entryPlaces[i].gameObject.name);
		}
	}

	string getNumericStr(int num)
	{
		if (num == 1) return "1st";
		if (num == 2) return "2nd";
		if (num == 3) return "3rd";
		return num+"th";
	}

}
