/*
 * Fills three text meshes once at start. The winner and loser names come from the first and last
 * entries of GameDataMgr's score rankings, and the loser's score goes into the loser text's own
 * format string. Fixed placeholders are shown when no GameDataMgr exists.
 */
using UnityEngine;

public class GameOverScreen : MonoBehaviour {

	public TextMesh WinnerNameDisplay;
	public TextMesh LoserNameDisplay;
	public TextMesh LoserBacDisplay;

	void Start () {
         if (GameDataMgr.Instance != null)
            setWinLoseNames();
        else
        {
            WinnerNameDisplay.text = "Player #1";
            LoserNameDisplay.text = "Player Last";
            // The text mesh's existing text serves as the format template, so its {0} slot
            // receives the value.
            LoserBacDisplay.text = string.Format(LoserBacDisplay.text, 999);
        }
	}

	void setWinLoseNames()
	{
		// Entries index into Players, with element 0 shown as the winner and the last as the
		// loser. A one-entry ranking therefore names the same player twice, and an empty one
		// throws at rankings[0].
		int [] rankings = GameDataMgr.Instance.GetScoreRankings();
		WinnerNameDisplay.text = GameDataMgr.Instance.Players[ rankings[0] ].ToString();
		LoserNameDisplay.text = GameDataMgr.Instance.Players[ rankings[rankings.Length - 1] ].ToString();
		LoserBacDisplay.text = string.Format(LoserBacDisplay.text, GameDataMgr.Instance.GetScore( rankings[rankings.Length - 1] ).ToString() );
	}
}
