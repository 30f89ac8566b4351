using System;
using UnityEngine;
using Random = System.Random;

/* Each 'DrunkMove' has 4 random variables with their own weightings, and an overall weighting to select this state. 
 * 
 * Special 'DrunkMove's are defined with a single variable, or prioritized states. */
class Drunkifier : MonoBehaviour
{
    [Serializable]
    public class DrunkMoveSelection
    {
        public DrunkMoveTypes Type;
        public float Weight;
    }

    public enum DrunkMoveTypes
    {
        Erratic, Linear, Radial, Diamond
    }
	
    private static readonly Vector2[] DiamPts = new[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };

	public Vector2 DrunkValue;
    public DrunkMoveTypes StateType;
    public float StateParam;
    public int Difficulty; // [0-100]
    public DrunkMoveSelection[] RandomChoices;

	public float Multiplier = 1f;
    public float MinStateTime;
    public float MaxStateTime;
    public float ErraticChangeSecs;
    public float TimeScale = 1f;

    // For debugging mostly.
    public Transform DebugDisplayObject;

	private float randomSeed;
	private float stateDuration;

    private Vector3 cacheParam = Vector3.zero;
    private Random random;



    // Use this for initialization
    void Start ()
	{
	    if (RandomChoices.Length < 1) 
            Debug.LogWarning("No Random Choices set up for Drunkifier. Defaults to evenly divided. gob=" + gameObject.name);
            
        // Weights are rebuilt before the first random state is chosen in initRandom.
        normalizeWeightings();

        // Seeded from milliseconds since startup, so each run follows a different sequence.
        randomSeed = (int) (1000f*Time.realtimeSinceStartup);
        initRandom((int) randomSeed);
    }
    
    /// <summary>
    /// Errs on the side of making everything the same probability if you make a mistake. Recovers more softly as well.
    /// i.e. Lack of a mistake could be convuluted/ambiguous.
    /// 
    /// Makes sure the DrunkMove types are present with at least a non-zero weighting.
    /// Also normalizes to 1.0 for easier probabilities.
    /// </summary>
    private void normalizeWeightings()
    {
        var allMoveTypes = (DrunkMoveTypes[])Enum.GetValues(typeof(DrunkMoveTypes));
        var wbucket = new System.Collections.Generic.Dictionary<DrunkMoveTypes, float>(allMoveTypes.Length);
        float val;

        // (1) Add all the DrunkMoveSelections into a stat buckets.
        foreach (var sel in RandomChoices)
        {
            // Duplicate entries of one type add their weights together.
            if (!wbucket.TryGetValue(sel.Type, out val))
                wbucket.Add(sel.Type, val = 0f);
            wbucket[sel.Type] = val + sel.Weight;
        }

        // (2) Iterate over allMoveTypes and fill in missing types.
        RandomChoices = new DrunkMoveSelection[allMoveTypes.Length];
        var total = 0f;
        for (int i = 0; i < allMoveTypes.Length; i++)
        {
            // Missing, zero or negative weights become 0.0001 so every type can still be picked
            // and the total never reaches zero.
            if (!wbucket.TryGetValue(allMoveTypes[i], out val) || val <= 0f)
                val = 0.0001f; // Fill in missing slots to get our random normie going.

            RandomChoices[i] = new DrunkMoveSelection(){Type = allMoveTypes[i], Weight = val};
            total += val;
        }

        // (3) Normalize to 1.0
        val = 1f / total;
        for(int i = 0; i < allMoveTypes.Length; i++)
            RandomChoices[i].Weight *= val;
    }


    private void initRandom(int seed)
    {
        random = new Random(seed);
        // Zero duration makes the following call pick a state at once.
        stateDuration = 0f; // First state call will setup timing etc.
        updateStateTiming();
    }

    // Update is called once per frame
    void Update ()
	{
        updateStateTiming(); // Update counts.
        updateDrunkValue(); // Intermediate variables parsed from random.

        if (DebugDisplayObject != null)
            DebugDisplayObject.transform.localPosition = DrunkOutput;
	}
    
    
    internal Vector2 DrunkOutput { get { return DrunkValue*DiffMult*Multiplier; } }
    
    /// <summary>
    /// Difficulty 0 gives 0.05, 50 gives 27.05 and 100 gives 104.05, so the wobble grows roughly
    /// with the square.
    /// </summary>
    internal float DiffMult { get { return 0.05f + Difficulty/25f + Difficulty*Difficulty/100f; } }
    
    
    /// <summary>
    /// Move along within a DrunkMove Stage and setup the DrunkMove params for the next DrunkMove.
    /// </summary>
    private void updateStateTiming()
    {
        // Leftover negative time is carried into the next duration so state changes do not drift.
        if ((stateDuration -= Time.deltaTime) > 0f)
            return;

        // Setup next move type and duration.
        var duration = Mathf.Lerp(MinStateTime, MaxStateTime, (float) random.NextDouble());
        stateDuration += duration;
        StateType = selectRandomType();
        StateParam = getStateParamFor(StateType);
        
        // Clearing the cache forces Erratic to pick a new direction and Linear to rebuild its
        // vector.
        cacheParam = Vector3.zero;
    }
    
    /// <summary>
    /// Choice selection using preset weightings and normalized random.
    /// </summary>
    private DrunkMoveTypes selectRandomType()
    {
        // Walks the running sum of the normalised weights; the warning only shows up when rounding
        // leaves the random value above the total.
        var nrand = (float) random.NextDouble();
        for(int i = 0; i < RandomChoices.Length; i++)
            if ((nrand -= RandomChoices[i].Weight) <= 0f)
                return RandomChoices[i].Type;

        Debug.LogWarning("Didn't select a random type from choices=" + Utilities.Print(RandomChoices));
        return DrunkMoveTypes.Erratic;
    }
    
    private float getStateParamFor(DrunkMoveTypes newType)
    {
        switch (newType)
        {
            case DrunkMoveTypes.Erratic:
                // The product of two uniform values leans toward small numbers.
                return (float)(random.NextDouble()*random.NextDouble()); // We want more of the max movement, less drunk. Half circular?
            case DrunkMoveTypes.Linear:
                return (float) random.NextDouble() * Mathf.PI; // Just half circular movement. Rotation.
            case DrunkMoveTypes.Radial:
            case DrunkMoveTypes.Diamond:
                // Gives -1 or +1, which sets the turning direction.
                return random.Next(2)*2-1; // Semi-polar. Just need a directional basis.
            default:
                throw new UnityException("Unknown StateType=" + newType);
        }
    }

    /// <summary>
    /// Frame-by-frame calculation of specific DrunkMoveType.
    /// </summary>
    private void updateDrunkValue()
    {
        var move1 = Time.time*TimeScale;
        // Fraction of the scaled time in [0, 1); lw1 rises from 0 to 1 and falls back each cycle,
        // e.g. 0.25 gives 0.5 and 0.75 gives 0.5.
        var lw0 = move1 - (int)move1;
        var lw1 = 2f* ((lw0 < 0.5f) ? lw0 : 1f - lw0);
        var ease = Mathf.SmoothStep(0f, 1f, lw1);
        
        var result = Vector2.zero;
        switch(StateType) {
            case DrunkMoveTypes.Erratic:
                result = updateErratic(lw1);
                break;
            case DrunkMoveTypes.Linear:
                result = updateLinear(ease);
                break;
            case DrunkMoveTypes.Radial:
                result = updateRadial(lw0);
                break;
            case DrunkMoveTypes.Diamond:
                result = updateDiamond(lw0);
                break;
            default:
                throw new UnityException("Unknown StateType=" + StateType);
        }

        DrunkValue = result;
    }

    /// <summary>
    /// Few random variables. One based on random closeness to center, one on random unit direction.
    /// </summary>
    /// <param name="s0"></param>
    /// <returns></returns>
    private Vector2 updateErratic(float s0)
    {
        // The z part of the cache counts down the time left on the current direction.
        if ((cacheParam.z -= Time.deltaTime) <= 0f) // Update random direction which persists for 'ErraticChangeSecs'.
        {
            var v = new Vector2((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f).normalized;
            // The overshoot is added back, and the result is never negative, so a large frame step
            // does not build up debt.
            cacheParam = new Vector3(v.x, v.y, Mathf.Max(0f, cacheParam.z + ErraticChangeSecs));
        }

        // EaseInOut staggers the returned magnure. Based on easing is arbitary due to random values, so going linear. Direction is random though.
        var w1 = Mathf.Clamp01(StateParam);
        var w0 = 1f-w1;
        var magnitude = w1*s0;

        // StateParam 0 keeps full length; 1 swings the length from 0 to 1 with s0.
        return (Vector2)cacheParam*(w0+magnitude);
    }

    private Vector2 updateLinear(float s0)
    {
        var linVec = (Vector2)cacheParam; // If theta changes, set new lin directional.
        // z stores the angle in use, so the direction is only rebuilt when a new state picks a new
        // angle.
        if (cacheParam.z != StateParam)
        {
            linVec = new Vector2(Mathf.Cos(StateParam), Mathf.Sin(StateParam));
            cacheParam = linVec;
            cacheParam.z = StateParam;
        }

        return Vector2.Lerp(-linVec, linVec, s0); // Lerp from -linVector to linVector evenly with easing.
    }

    private Vector2 updateRadial(float s0)
    {
        var theta = s0 * Mathf.PI * 2f  * StateParam;
        var x = Mathf.Cos(theta);
        var y = Mathf.Sin(theta);

        return new Vector2(x,y);
    }

    private Vector2 updateDiamond(float s0)
    {
        const int count = 4;

        // The clamp keeps ix0 at 3 or below, e.g. s0 0.6 gives 2.4, so it moves 40% from down
        // toward left.
        var bigT = count * Mathf.Min(s0, 0.9999f);
        var ix0 = (int)bigT;
        var ix1 = (ix0 + 1) % count;
        var t = bigT - ix0;
        return Vector2.Lerp(DiamPts[ix0], DiamPts[ix1], t);
    }
}
