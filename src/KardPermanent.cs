/*
 * Toggles a card on click between its starting transform and EnlargedScale/EnlargedPosition,
 * animating over EnlargeTransTime seconds. A static field keeps at most one card enlarged.
 * Enlarging one card clears the previous card's flag, and that card animates back in its own
 * Update.
 */
using UnityEngine;

[RequireComponent(typeof(RensaNixcreenController))]
class KardPermanent : MonoBehaviour {

	public Vector3 EnlargedScale;
	public Vector3 EnlargedPosition;
	public float EnlargeTransTime;

	Vector3 startingScale;
	Vector3 startingPos;
	float t;
	bool enlarged = false;

	public bool IsEnlarged {
		get {
			return enlarged;
		}
		set {
			enlarged = value;
			if (!enlarged && currentlyEnlarged == this)
				currentlyEnlarged = null;
			else if (enlarged) {
				// The previous card's backing field is set directly, so its setter does not run
				// and currentlyEnlarged is not cleared.
				if (currentlyEnlarged != null && currentlyEnlarged != this)
					currentlyEnlarged.enlarged = false;
				currentlyEnlarged = this;
			}
		}
	}
	public RensaNixcreenController Drinkard { get; private set; }
	static KardPermanent currentlyEnlarged = null;
	
	void Awake() {
		Drinkard = GetComponent<RensaNixcreenController>(); Drinkard.ToString();
	}

	// Use this for initialization
	void Start () {
		startingScale = transform.localScale;
		startingPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Runs only until t reaches the end that matches the flag. t moves by 1/EnlargeTransTime
		// per second, so a time of 0.5 takes it from 0 to 1 in half a second.
		if (((t > 0) && !IsEnlarged) || ((t < 1) && IsEnlarged)) {
			float diff = Time.deltaTime / EnlargeTransTime * (IsEnlarged ? 1 : -1);
			t = Mathf.Clamp01(t + diff);
			transform.localScale = Vector3.Lerp(startingScale, EnlargedScale, t);
			transform.position = Vector3.Lerp(startingPos, EnlargedPosition, t);
		}
	}

	void OnMouseDown() {
		IsEnlarged = !IsEnlarged;
	}
}
