using UnityEngine;

// A set amount of time until something happens. Only counts downwards.
public class Timer01 : TimerAction
{
    public float TotalTime; // will be derived from TimeRemaining if this is not set.
    public float BounceAmt = .075f; // how much to bounce the script at the end.
    public bool ReversePos = false; // if true, returns values for Pos01 closer to 1 near timer trigger. Set to false when using Anim01----it requires Pos01 to be closer to 0 near the trigger.
    public bool InitializeTimerAtStart = true; // will reset TimeRemaining at Start() if true and the value of TotalTime is > 0.

    [SerializeField] private float pos01;
    public float Pos01 { get { return pos01; } }

    bool isInit;

    void Awake()
    {
        pos01 = ReversePos ? 1 : 0;
    }

    void Start()
    {
        // At least one of the two times must be positive, or the position could never be computed.
        if (TimeRemaining <= 0 && TotalTime <= 0) throw new UnityException("In Timer01 on gob=" + gameObject.name + ", both Remaining=" + TimeRemaining + " and Total=" + TotalTime + " time are <= 0. Returning.");
        // Without a TotalTime, the remaining time at start becomes the full duration.
        if (TotalTime <= 0) TotalTime = TimeRemaining;
        else if (InitializeTimerAtStart) TimeRemaining = TotalTime;
        isInit = true;
    }

    protected override void OnTrigger()
    {
        float pos10 = calcPos10();
        // When the timer runs out, calcPos10 should have returned to zero, so the position lands
        // exactly on its final end.
        pos01 = ReversePos ? pos10 : 1 - pos10;
        if (pos10 != 0) Debug.LogWarning("OnTrigger called for Timer01, but pos10=" + pos10);
        base.OnTrigger();
    }

    void OnEnable()
    {
        if (!isInit) return;
        updateTiming(true);
        // On re-enable, the position is recomputed right away so it does not hold a stale value
        // for one frame.
        pos01 = ReversePos ? calcPos10() : 1 - calcPos10();
    }

    void Update()
    {
        updateTiming();
        if (TotalTime <= 0) throw new UnityException("Cannot set Timer01.TotalTime=" + TotalTime + " to 0 or negative!");
        // Remaining time above the total is treated as not started, which pins the position to its
        // starting end.
        if (TimeRemaining > TotalTime) { pos01 = ReversePos ? 1 : 0; return; } // this statement is only relevant if the user manually forces a value during gameplay.
        float pos10 = calcPos10();
        pos01 = ReversePos ? pos10 : 1 - pos10;
    }

    float calcPos10()
    {
        // the position runs from one down past zero by up to the bounce amount, then returns to zero when the timer runs out.
        const float min10 = 1;
        float bounce = Mathf.Max(0, BounceAmt);
        float bTot10 = 2 * bounce;
        // With the default bounce of 0.075: bTot10 = 0.15, gapDecel ≈ 0.87, and linTime ≈ 0.13 of
        // TotalTime.
        float gapDecel = min10 / (1 + bTot10);
        float gapLinear = 1 - gapDecel;
        float linTime = TotalTime * gapLinear;
        float breakPt = linTime / 2;
        float clmp = Mathf.Clamp(TimeRemaining, 0, TotalTime);

        // Above the break point the value runs from 1 down to about -bounce; below it, it climbs
        // from -bounce back to 0 at zero time.
        if (clmp >= breakPt) return (clmp - linTime) / (TotalTime - linTime);
        else return -bounce * ((clmp) / breakPt);
    }
}
