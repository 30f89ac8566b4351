/*
 * Builds the round-start screen. It sets the round title, logs a newRound analytics event, and
 * turns on the first, a middle or the final round object. It then fills the child drinkard with
 * the round rule's title and text, or destroys the drinkard on the final round. Without
 * GameDataMgr, it steps a debug round index and asks RensanixDB for a rule. base.BuildScreen runs
 * after all of this.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

class RoundScreenController : DGameScreen
{
	public GameObject ActivateFirstRound;
	public GameObject ActivateFinalRound;
	public GameObject[] ActivateMiddleRounds;
	public TextMesh RoundDisplay;

	public bool AddJebclamationMark;



    /// <summary>
    /// In charge of round ui activation and setting up the drinkard screen for starting this round.
    /// </summary>
	protected override void BuildScreen()
	{
        // The static debugIx grows on every build without GDM. Repeated builds step through
        // indices 0 to 24, and against 8 rounds, indices 8 and up show the final round.
        var roundIx = (GDM == null) ? debugIx++ % 25 : GDM.RoundIndex;
	    var roundCount = (GDM == null) ? 8 : GDM.RoundCount;
	    var middleRoundCount = ActivateMiddleRounds.Length;
	    
        setupRoundText(roundIx, roundCount);
        
        // Log it first.
        if (GDM != null)
            Analytics.CustomEvent("newRound", new Dictionary<string,object>{{"roundIndex","r"+roundIx},{"playerCount","pc"+GDM.Players.Count}});
	    
        // Turns everything off first so that objects from an earlier build don't stay visible.
        ActivateFirstRound.SetActive(false);
        ActivateFinalRound.SetActive(false);
        for(int i = 0; i < middleRoundCount; i++)
            ActivateMiddleRounds[i].SetActive(false);
        
        // Iterate over round game objects to determine which one to activate.
        for(int i = 0; i < middleRoundCount; i++)
        {
            // Middle objects rotate: with 3 of them, rounds 1, 2, 3 and 4 use indices 0, 1, 2 and
            // 0.
            var isCurrentMiddle = ((roundIx < roundCount) && (roundIx > 0))
                && (i == (roundIx-1) % middleRoundCount);
            if (isCurrentMiddle) ActivateMiddleRounds[i].SetActive(true);
        }
        if (roundIx == 0) ActivateFirstRound.SetActive(true);
        if (roundIx >= roundCount) ActivateFinalRound.SetActive(true);
	    
        var drink = base.GetComponentInChildren<RensaNixcreenController>(true);
        if (drink != null)
        {
            if (roundIx >= roundCount)
            {   // Last round... no drinkard.
                Destroy(drink.gameObject);
            }
            else
            {   
                if (GDM == null)
                    RensanixDB.Instance.NextDrinkard(DrinkardFlags.Persistent, DrinkardFlags.None);
                
                var rule = (GDM == null)
                    ? new string[] { RensanixDB.Instance.CurrentTitle, RensanixDB.Instance.CurrentText }
                    : GDM.CurrentRoundRule;
                
                // Picks a random player's name to put into the rule text, or "Player1" when there
                // is no GameController.
                var drinkeeName = (GameController.Instance == null) ? "Player1" :
                    GameController.Instance.GetRandomPlayer();
                
                string finalTitle = rule[0];
                string finalText = rule[1];
                
                RensaNixcreenController.ReplaceNameText(ref finalText, drinkeeName);
                // Without game data the drinks are not multiplied.
                RensaNixcreenController.FormatDrinksText(ref finalText, GDM == null ? 1 : GDM.DrinkMultiple);
                

                // Force update of drinkard. Make sure _AFTER_ the drinkard is active!
                drink.gameObject.SetActive(true);
                drink.gameObject.SetActive(false);
                drink.Title = finalTitle;
                drink.Text = finalText;
            }
        }
        
        base.BuildScreen();
    }
    
    
	private void setupRoundText(int roundIx, int roundCount)
	{
	    var finalRound = roundIx >= roundCount;
		// roundIx is zero-based, so index 0 shows "Round 1".
		var roundTitle = !finalRound ? ("Round " + (roundIx+1)) : ("Final Round");
		if (AddJebclamationMark) roundTitle += "!";
		RoundDisplay.text = roundTitle;

		var progTextAction = RoundDisplay.gameObject.GetComponent<ProgTextAction>();
		if (finalRound) {
			// On the final round the text shrinks to three quarters and its ProgTextAction delay
			// grows by 0.3. Both change current values, so each further call compounds them.
			RoundDisplay.characterSize *= 0.75f;
			progTextAction.InitialDelay += 0.3f;
		}
	}

    
    private static int debugIx = 0;
}
