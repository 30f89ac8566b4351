/*
 * At start, sets the dialog title to the round name. It shows an interstitial ad on the final
 * round and on every third round index. Final rounds also widen the backgrounds, shift title text
 * left and enable FinalRoundDisplayObject.
 */
using UnityEngine;

public class RoundWriter : MonoBehaviour {
    
    public GameObject FinalRoundDisplayObject;

    // Use this for initialization
    void Start() {

        var roundIx = 0;
        // The defaults of index 0 out of 1 round give "Round 1" when there is no GameDataMgr.
        var roundCount = 1;
        if (GameDataMgr.Instance != null)
        {
            roundIx = GameDataMgr.Instance.RoundIndex;
            roundCount = GameDataMgr.Instance.RoundCount;
        }
        
        var text = setupRoundText(roundIx, roundCount);
        
        GetComponent<DialogController>().Title = text;
        // Round indices 0, 3, 6 and so on qualify, so the zero-based first round shows an ad too.
        if ((roundIx >= roundCount) || (roundIx % 3 == 0))
            AmazonAdController.Inst.ShowInterstitial();
    }
    
    
	private string setupRoundText(int roundIx, int roundCount)
	{
	    var finalRound = roundIx >= roundCount;
		var result = !finalRound ? ("Round " + (roundIx+1)) : ("Final Round");

		if (finalRound) {
			foreach (var t in GetComponentsInChildren<MeshRenderer>()) {
				var textMesh = t.GetComponent<TextMesh>();
				if (textMesh == null) { // Scale up backgrouds?
					// Renderers without a TextMesh get 0.25 added to their x scale, on top of
					// whatever scale they already have.
					t.transform.localScale += Vector3.right*0.25f;
				}
				else if(textMesh.gameObject.name.ToLowerInvariant().StartsWith("title")) {
					textMesh.transform.localPosition += Vector3.left*0.125f;
				}
			}

            if (FinalRoundDisplayObject != null)
                FinalRoundDisplayObject.SetActive(true);
		}
			
		return result;
	}
}
