/*
 * Moves a light by setting its Rigidbody velocity from a looping interpolation along Path, plus
 * scaled Drunkifier output. Time is the normalized progress in [0, 1) that STestLight syncs.
 */
using UnityEngine;

class LightMover1 : STestBehaviour
{
    public Vector2[] Path;

    public float PathFollowTime;
    public float DrunkifyMultiple;
    public float Time;


    internal override void SyncWrite() {}

    internal override void SyncRead() {}

    // Update is called once per frame
    void Update()
    {
        var timer = STController.GetComponentInChildren<STestTimer>();
        if (timer != null && timer.CountdownT0 > 1f)
            return;

        // Example: with 4 points and Time 0.6, p0 = 2 and tn = (0.6 - 0.5) / 0.25 = 0.4, so it
        // lerps from Path[2] to Path[3]. The last segment wraps to Path[0].
        var p0 = Mathf.Min((int) (Time*Path.Length), Path.Length - 1);
        var p1 = Path[p0];
        var p2 = Path[(p0 + 1) % Path.Length];
        var tnChunk = 1f/ Path.Length;
        var tn0 = p0 * tnChunk;
        var tn = (Time - tn0) / tnChunk;
        var p = Vector2.Lerp(p1, p2, tn);

        var unit = Vector2.zero;
        var drunky = GetComponent<Drunkifier>();
        if (drunky != null)
            unit = drunky.DrunkOutput;

        // The interpolated path value is applied as a velocity, not as a position.
        GetComponent<Rigidbody>().velocity = p + DrunkifyMultiple*unit;

        Time += UnityEngine.Time.deltaTime / PathFollowTime;
        if (Time >= 1f)
            Time--;
    }
}
