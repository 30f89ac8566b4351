using UnityEngine;

public class ResultWriter : MonoBehaviour {

	//Use this for initialization
	void Awake () {
    
		bool isEndOfGame = false;
        if (GameDataMgr.Instance != null)
        {
            var GDM = GameDataMgr.Instance;
	        
	        // If this was the last turn of the last round, then this is the end of game!
	        var players = GDM.Players;
	        var turnIx = GDM.TurnIndex;
	        
	        // The turn index points at the player who just finished; the next player wraps to
	        // index 0 after the last one.
	        PlayerName = players[turnIx].ToString();
	        NextPlayerName = players[(turnIx + 1) % players.Count].ToString();
	        
	        TestScore = GDM.GetRoundScore(turnIx);
	        // GetScore includes this round, so subtracting the round score gives the total before
	        // it, and the two parts add back to the shown total.
	        CurrentScore = GDM.GetScore(turnIx) - TestScore;
	        
	        // Only the last player's turn of the last round ends the game.
	        isEndOfGame = (turnIx == players.Count - 1) && (GDM.RoundIndex >= GDM.RoundCount);
        }
        else if (DebugEndOfGame)
        {
            isEndOfGame = true;
        }
        
        // Replace in-line text.
        DialogController dc = GetComponent<DialogController>();
        if (dc != null) {
	        // Title takes {0} as the player name; Text takes {0} and {1} as this player and the
	        // next.
	        dc.Title = string.Format(dc.Title,this.PlayerName);
	        dc.Text = string.Format(dc.Text,this.PlayerName,this.NextPlayerName); //PlayerName is the previous player. Use NextPlayer for expediency.
        }
        
        // Percent conversion BTW.
        foreach(var tf in GetComponentsInChildren<Transform>(true))
        {
	        // Objects are matched by name, so renaming "total", "prev-scores" or "outro" in the
	        // prefab stops them being filled.
	        if (tf.gameObject.name.StartsWith("total"))
	            tf.GetComponent<TextMesh>().text = formatScore(CurrentScore + TestScore);
	        else if (tf.gameObject.name == "prev-scores")
	            tf.GetComponent<TextMesh>().text = formatScore(CurrentScore) + "\r\n" + formatScore(TestScore);
	        else if (isEndOfGame && tf.gameObject.name == "outro")
	            tf.GetComponent<TextMesh>().text = tf.GetComponent<WordWrapper>().Text = EndOfGameOutroText;
        }
	}
	
	
    private string formatScore(int score)
    {
        // Create 3 digit number (e.g. 006), then inject period at beginning.
        var digits = "" + score;
        // Left-pads to three digits, so 6 shows as "0.006%" and 1234 as "0.1234%"; a negative
        // score pads around its minus sign.
        for(;digits.Length < 3; digits = "0" + digits);
        return "0." + digits + "%";
    }
	
	// Instance data.
	public string EndOfGameOutroText;
	
	public string PlayerName;
	public string NextPlayerName;
	public int CurrentScore;
	public int TestScore;
    public bool DebugEndOfGame;
}
