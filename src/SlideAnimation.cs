/// <summary>
/// Like a quick Slide animation.
/// </summary>
public class SlideAnimation : UnityEngine.MonoBehaviour
{
	public UnityEngine.Vector2 DisplacementIn = UnityEngine.Vector2.right*5f;
	public UnityEngine.Vector2 DisplacementOut;
	public float Expon = 2f;
	public float InTime = .8f;
	public float OutTime = 1.4f;

	public float SlidePos { get; private set; }
	UnityEngine.Vector3 targetPos = UnityEngine.Vector3.zero;

	private System.Action<SlideAnimation> cb = null;

	public void Reset() { Reset(targetPos); }
	/// <summary>
	/// SlidePos -1 places the object at the full DisplacementIn offset on the far side, 5 units
	/// left for the default. It also clears any pending callback, so the object slides in afresh.
	/// </summary>
	public void Reset(UnityEngine.Vector3 centerPosition)
	{
		SlidePos = -1;
		targetPos = centerPosition;
		cb = null;
		updatePos();
	}

	public void StartSlideOut(bool waitForSlideInComplete, System.Action<SlideAnimation> callback)
	{
		if (cb != null)
		{
			// A second request is an error only when it brings its own callback; otherwise it is
			// ignored.
			if (callback != null) throw new UnityEngine.UnityException("Already started SlideOut animation with cb=" + cb);
			return;	//	Don't reset values unnecessarily.
		}

		cb = callback != null ? callback : EmptyCallback;

		// Otherwise the pending callback makes Update start the slide-out once slide-in reaches 0.
		if (SlidePos == 0f || !waitForSlideInComplete)
			SlidePos = float.Epsilon;
	}

	private void Start()
	{
		if (DisplacementOut == UnityEngine.Vector2.zero && DisplacementIn != UnityEngine.Vector2.zero)
			DisplacementOut = DisplacementIn;
		Reset(transform.position);
	}

	private void Update()
	{
		// Slide-in climbs from -1 to 0 over InTime seconds and rests at 0 unless a slide-out is
		// pending. Slide-out climbs to 1 over OutTime, then calls the callback once.
		if (SlidePos < 0 && (SlidePos = SlidePos + UnityEngine.Time.deltaTime/InTime) >= 0)
			SlidePos = cb == null ? 0f : float.Epsilon;
		else if (SlidePos > 0 && SlidePos < 1 && (SlidePos = SlidePos + UnityEngine.Time.deltaTime/OutTime) >= 1)
		{	//	Slide-out.
			SlidePos = 1;
			cb(this);
			cb = null;
		}
		
		updatePos();
	}
	
	/// <summary>
	/// This differs from any real SlidePos, so the first updatePos always moves the object.
	/// </summary>
	private float cachedPos = float.MinValue;
	private void updatePos()
	{
		if (SlidePos == cachedPos)
			return;
		cachedPos = SlidePos;

		// The sign is kept so the curve is symmetric. For example, with Expon 2, -0.5 gives -0.25.
		// Sliding in uses DisplacementIn and sliding out DisplacementOut.
		float x = UnityEngine.Mathf.Sign(SlidePos)*UnityEngine.Mathf.Pow(UnityEngine.Mathf.Abs(SlidePos), Expon);
		transform.position = targetPos + (UnityEngine.Vector3)((x > 0 ? DisplacementOut : DisplacementIn)*x);
	}

	private static void EmptyCallback(SlideAnimation anim) { }
}
