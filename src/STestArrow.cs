/*
 * Shows fewer of its children named "fade" as the magnitude of the parent STWalkInput_OLD's value
 * grows. ArrowHeight gives the first fade child's world height, which that input uses for its
 * bands.
 */
using UnityEngine; 
using System.Collections.Generic;

public class STestArrow : MonoBehaviour {
	private STWalkInput_OLD input;
	private GameObject[] fadeArrows;

	/// <summary>
	/// Valid only after Start has filled fadeArrows with at least one child.
	/// </summary>
	public float ArrowHeight{get{ return Mathf.Abs(fadeArrows[0].transform.lossyScale.y); }}
	void Start () {
		if((input=transform.parent.GetComponent<STWalkInput_OLD>())==null)
			throw new UnityException("STestArrow parent had no STestInput");
		List<GameObject> fs=new List<GameObject>();
		foreach(Transform ch in transform){
			if(ch.gameObject.name=="fade") {
				fs.Add(ch.gameObject);
				ch.gameObject.SetActive(true);
			}
		}
		fadeArrows=fs.ToArray();
	}
	
	// Update is called once per frame
	void Update () {
		updateFadeArrows();
	}
	void updateFadeArrows(){
		float v=Mathf.Abs(input.InputValue);
		float vinv=1-v;
		// With four fade arrows and a value of 0.5, cutoff is 2, so the first two stay on; at
		// magnitude 1 none show.
		int cutoff=(int)(vinv*fadeArrows.Length);

		for(int i=0; i<fadeArrows.Length; i++){
			fadeArrows[i].SetActive(i<cutoff);
		}

	}
}
