/*
 * Drives the rotation or scale of every object in Targets from the Pos01 of a Timer01 on the same
 * object. Anim01 finds and caches that timer on first use, and its LerpUnchecked helpers map the
 * position onto start and end values. RotateAnim01 turns the targets about one chosen axis.
 * ScaleAnim01 changes only the chosen scale components and keeps the rest. Both subclasses set an
 * initial pose in Start and then recompute it every Update.
 */
using UnityEngine;

// Base of the animations that follow a Timer01 on the same object: GetScaled01 is the timer's
// Pos01, which subclasses map onto their Targets.
public class Anim01 : MonoBehaviour
{
    public GameObject[] Targets = new GameObject[0];
    public bool ApplyWorldTransform;

    Timer01 timer;

    public float GetScaled01()
    {
        // The timer is looked up only while the cache is empty, so later frames reuse it; a
        // missing Timer01 throws on every call.
        if (timer == null && (timer = GetComponent<Timer01>()) == null)
            throw new UnityException("Anim01 on gob=" + gameObject.name + " needs a Timer01.");
        return timer.Pos01;
    }

    // Lerps without clamping t, so a timer's bounce past its ends carries through.
    public static float LerpUnchecked(float from, float to, float t)
    {
        // Example: from 0 to 90 with t = -0.075 gives -6.75, so an overshoot stays visible.
        return from + (to - from) * t;
    }

    public static Vector3 LerpUnchecked(Vector3 from, Vector3 to, float t)
    {
        return from + (to - from) * t;
    }
}

[RequireComponent(typeof(Timer01))]
public class RotateAnim01 : Anim01
{
    public enum RotateAnimAxis
    {
        X,
        Y,
        Z
    }

    public float StartingDegrees = 0;
    public float FinalDegrees = 0;
    public RotateAnim01.RotateAnimAxis Axis = RotateAnim01.RotateAnimAxis.Z;

    // Use this for initialization
    void Start()
    {
        // Start shows StartingDegrees whatever the timer's position is, until the first Update
        // replaces it.
        updateRots(StartingDegrees);
    }

    // Update is called once per frame
    void Update()
    {
        float degrees = LerpUnchecked(StartingDegrees, FinalDegrees, GetScaled01());
        updateRots(degrees);
    }

    private void updateRots(float degrees)
    {
        // Only the chosen axis gets the angle and the other two are zero, so any earlier rotation
        // is overwritten; Axis Y with 45 gives Euler(0, 45, 0).
        Quaternion rot = Quaternion.Euler(
            Axis == RotateAnimAxis.X ? degrees : 0,
            Axis == RotateAnimAxis.Y ? degrees : 0,
            Axis == RotateAnimAxis.Z ? degrees : 0);

        for (int ix = 0; ix < Targets.Length; ix++)
        {
            if (ApplyWorldTransform) Targets[ix].transform.rotation = rot;
            else Targets[ix].transform.localRotation = rot;
        }
    }
}

public class ScaleAnim01 : Anim01
{
    public bool ScaleX, ScaleY, ScaleZ; // which scales to modify.
    public Vector3 StartScale;
    public Vector3 EndScale;

    // Use this for initialization
    void Start()
    {
        // Unlike RotateAnim01, Start uses the timer's current position rather than the start
        // value.
        updateScales(LerpUnchecked(StartScale, EndScale, GetScaled01()));
    }

    // Update is called once per frame
    void Update()
    {
        ApplyWorldTransform = false;

        // This check runs every frame, so a scaler with no axis selected throws each Update.
        if (!ScaleX && !ScaleY && !ScaleZ) throw new UnityException("ScaleAnim01 not set to scale any of x, y, or z.");

        float sov = GetScaled01();
        Vector3 lerpVal = LerpUnchecked(StartScale, EndScale, sov);
        updateScales(lerpVal);
    }

    private void updateScales(Vector3 lerpval)
    {
        // Each ind is 0 for an animated axis and 1 for a kept one. Scale zeroes the lerped value
        // on kept axes, and the loop adds back the target's current scale there. Example: ScaleX
        // only, lerpval (2,3,4) and scale (1,1,1) give (2,1,1).
        int indX = ScaleX ? 0 : 1;
        int indY = ScaleY ? 0 : 1;
        int indZ = ScaleZ ? 0 : 1;
        lerpval.Scale(new Vector3(1 - indX, 1 - indY, 1 - indZ));
        
        Vector3 newSize;
        for (int ix = 0; ix < Targets.Length; ix++)
        {
            if (ApplyWorldTransform) newSize = Targets[ix].transform.localScale;
            else newSize = Targets[ix].transform.localScale;
            newSize.x = lerpval.x + indX * newSize.x;
            newSize.y = lerpval.y + indY * newSize.y;
            newSize.z = lerpval.z + indZ * newSize.z;
            if (ApplyWorldTransform) Targets[ix].transform.localScale = newSize;
            else Targets[ix].transform.localScale = newSize;
        }
    }
}
