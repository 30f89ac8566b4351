/*
 * Shows one player's name, score and rank title on the results board. Start finds the child meshes
 * by object name and throws if "Name" or "Score" is missing. Update toggles the crown, and
 * rewrites the texts only when Name or Score changed or NeedsRefresh is set.
 */
using UnityEngine;

public class PlayerEntryObject : MonoBehaviour
{
	public string Name;
	public int Score;
	public int LowestScore;
	public Color LocalPlayerColor;
	public bool NeedsRefresh;

	TextMesh nameMesh;
	TextMesh scoreMesh;
	TextMesh descripText;
	string lastName;
	int lastScore = -1;
	GameObject crown;
	Color defaultColor;

	public bool IsScoreLeader { get {
			// A player leads when their score is at or below LowestScore, so lower scores are
			// better.
			return Score <= LowestScore; } }

	void Start()
	{
		foreach (Transform t in transform) {
			if (t.gameObject.name == "Name") {
				nameMesh = t.GetComponent<TextMesh>();
			} else if (t.gameObject.name == "Score") {
				scoreMesh = t.GetComponent<TextMesh>();
			} else if (t.gameObject.name == "Crown") {
				crown = t.gameObject;
			} else if (t.gameObject.name == "Drunkscript") {
				descripText = t.GetComponent<TextMesh>();
			}
		}
		if (nameMesh == null) {
			throw new UnityException("No textMesh found with name=Name");
		}
		if (scoreMesh == null) {
			throw new UnityException("No textMesh found with name=Score");
		}
		defaultColor = nameMesh.color;
	}

	void Update()
	{
		if (crown != null && crown.activeSelf != IsScoreLeader) {
			crown.SetActive(IsScoreLeader);
		}
		if (Name == lastName && Score == lastScore && !NeedsRefresh) {
			return;
		}
		nameMesh.text = lastName = Name;
		// The score is clamped to 0 to 999 and padded to three digits: 45 shows as "0.045".
		Score = Mathf.Clamp(Score, 0, 999);
		string str = (lastScore = Score).ToString();
		while (str.Length < 3) {
			str = "0"+str;
		}
		scoreMesh.text = "0."+str;
		if (GameDataMgr.Instance != null) {
			// The local player's name gets LocalPlayerColor; every other name keeps the color it
			// had at Start.
			nameMesh.color = Name == GameDataMgr.Instance.PlayerId ? LocalPlayerColor : defaultColor;
		}
		if (descripText != null) {
			descripText.text = "("+getDrunkTitle(Score)+")";
		}
		
		NeedsRefresh = false;
	}

	/// <summary>
	/// Maps a score to a title by ascending thresholds: 0 gives "Perfect!", 45 "Sober Sally", 100
	/// "Tipsy", and 640 or more "Unconscious".
	/// </summary>
	protected static string getDrunkTitle (int score)
	{
		if (score < 1) return "Perfect!";
		if (score < 30) return "Master";
		if (score < 60) return "Sober Sally";
		if (score < 80) return "Legal";
		if (score < 100) return "D.U.I.";
		if (score < 120) return "Tipsy";
		if (score < 140) return "Buzzed";
		if (score < 160) return "Rowdy";
		if (score < 180) return "Drunk";
		if (score < 200) return "Durnk";
		if (score < 220) return "Sloshed";
		if (score < 240) return "Sauced";
		if (score < 260) return "Smashed";
		if (score < 280) return "Juiced";
		if (score < 300) return "Twisted";
		if (score < 320) return "Blitzed";
		if (score < 340) return "Hammered";
		if (score < 360) return "Tanked";
		if (score < 380) return "Bombed";
		if (score < 400) return "Wasted";
		if (score < 440) return "Destroyed";
		if (score < 520) return "Nauseated";
		if (score < 640) return "Vomitous";
		return "Unconscious";
	}

}
