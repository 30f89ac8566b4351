/*
 * Drives the button for skipping the current kard. Each frame it reads the skip list from
 * GameDataMgr and calls SkipKardTimer on the parent RensaNixcreenController once enough players
 * have skipped. It also updates the counter text and the button frame. A click marks this device's
 * own skip, which the next Update checks against the list.
 */
using UnityEngine;

public class KardSkipController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        nameCountDisplay = GetComponentInChildren<TextMesh>();
        buttonAnim = GetComponent<UVAnimationFrame>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GDM == null) return;
        var skippers = GDM.SkipKardPlayers;
        var pcount = GDM.Players.Count;
        // Two players need both to skip; otherwise half, rounded up, is needed. For example, 3
        // players need 2 and 5 players need 3.
        var skipsNeeded = (pcount == 2) ? 2 : ((pcount+1) / 2);
        if (!skippedKard)
        {
            // With no PlayerId, this device's own click is enough to skip.
            if (skippers.Count >= skipsNeeded || (mySkip && GDM.PlayerId == null))
            {
                skippedKard = true;
                Debug.Log("Setting kard skip.");
                try { transform.parent.GetComponent<RensaNixcreenController>().SkipKardTimer(); }
                catch { /* If this is the final round, we may not have a kard at all. */ }
            }
        }
        bool anySkippers = skippers.Count > 0;
        nameCountDisplay.text = !anySkippers ? string.Empty : skippers.Count.ToString();
        buttonAnim.FrameY = !anySkippers ? 0 : 1;
        if (mySkip) 
        {
            var isSkipping = false;
            foreach (var skipper in skippers)
                if (isSkipping |= skipper.ToString().Equals(GDM.PlayerId))
                    break;
            if (isSkipping)
            {
                buttonAnim.FrameY = 3;
            }
            else
            {
                buttonAnim.FrameY = 2;
                // Called on every frame in which this device's skip is not yet in the list.
                MsgController.Inst.MsgSkip();
            } 
        }
    }

    void OnMouseDown()
    {
        if (!mySkip)
        {
            if (GetComponent<AudioSource>() != null)
                GetComponent<AudioSource>().Play();
        }
        // The sound plays only on the first click, because mySkip never resets.
        mySkip = true;
    }

    private GameDataMgr GDM { get { return GameDataMgr.Instance; } }

    private bool mySkip;
    private bool skippedKard;
    private TextMesh nameCountDisplay;
    private UVAnimationFrame buttonAnim;
}
