/*
 * A target light that fills while its ClosestInput lies within TargetRadius, drains otherwise, and
 * shows its fullness as animation frames. It exchanges position, LightMover1 Time and Fullness
 * through STController sync slots chosen by HandIndex. On read, it fakes input at its own
 * position, so the local Update keeps filling whenever the synced value rose.
 */
using UnityEngine;

class STestLight : STestBehaviour
{
    public int HandIndex;
    public float TargetRadius;

    public UVAnimationFrame[] Lights;
    public float SecsToFill;
    public float SecsToEmpty;
    public GameObject ActiveWhenOnTarget;

    public Vector2 ClosestInput;
    public float Fullness; // in [0, 1]
    internal bool Completed;
    private float lastReadFullness;
    private LightMover1 lightMover;
    private STestTimer sttime;

    public bool OnTarget
    {
        get
        {
            var inPos = ClosestInput;
            // Zero input counts as no input; FollowLightsInput sets it when there are too many
            // touches.
            return inPos != Vector2.zero && (inPos - (Vector2) transform.position).sqrMagnitude < TargetRadius * TargetRadius;
        }
    }

    /// <summary>
    /// Each hand has four slots, starting at 2: hand 0 uses 2 to 5 and hand 1 uses 6 to 9.
    /// </summary>
    private int syncIx0 { get { return 2 + HandIndex * 4; } }

    internal override void SyncWrite()
    {
        var ix = syncIx0;
        // Write data.
        STController.SetSyncVal(ix++, transform.position.x);
        STController.SetSyncVal(ix++, transform.position.y);
        STController.SetSyncVal(ix++, lightMover.Time);
        STController.SetSyncVal(ix++, Fullness);
    }

    internal override void SyncRead()
    {
        var ix = syncIx0;
        // Read data.
        var pos = transform.position;
        pos.x = STController.GetSyncVal(ix++);
        pos.y = STController.GetSyncVal(ix++);
        transform.position = pos;
        lightMover.Time = STController.GetSyncVal(ix++);

        Fullness = STController.GetSyncVal(ix++);
        // Placing the input on the light itself makes OnTarget true for any positive TargetRadius,
        // so Update keeps filling. Otherwise the input moves to (0, 100).
        if (Fullness >= 1f || Fullness > lastReadFullness)
            ClosestInput = (Vector2)transform.position; // HACK!!! Fill if more full than last.
        else
            ClosestInput = Vector2.up * 100f; // Don't touch it!

        lastReadFullness = Fullness;
    }

	void Start ()
	{
	    lightMover = GetComponent<LightMover1>(); // cache ref
	    sttime = STController.GetComponentInChildren<STestTimer>();
	}
	
	void Update ()
	{
	    var onTarget = OnTarget;
	    var dt = Time.deltaTime;
	    var fillMagnitude = dt/SecsToFill;
	    var deplMagnitude = dt/SecsToEmpty;
	    
	    // The cap of 1.1 lets fullness pass 1, so the checks for Fullness of 1 or more keep
	    // holding.
	    Fullness = Mathf.Clamp(Fullness + (onTarget ? fillMagnitude : -deplMagnitude), 0f, 1.1f);
        ActiveWhenOnTarget.SetActive(onTarget);
        setLightFrame();
	}

    private void setLightFrame()
    {
        const float fudge = 0.95f;
        // Dividing by 0.95 reaches the last frame at 95% full. Example: with 10 columns and
        // Fullness 0.5, n1 is about 0.526, so ix = (int)(9 × 0.526) = 4.
        var n1 = Mathf.Clamp01(Fullness/fudge);
        foreach (var l in Lights)
        {
            var lastFrame = l.FrameColumns - 1;
            var ix = (int) (lastFrame*n1);
            l.FrameX = ix;

            var blinker = l.GetComponent<BlinkRenderer>();
            if (blinker != null)
                blinker.enabled = !(1f > Fullness);
        }
    }
}
