/*
 * Sets STestMan's RensanixOffset each frame, from a Drunkifier on the same object when one exists.
 * Otherwise it uses one of three patterns, picked at random every 0.5 to 3 seconds and scaled by
 * Difficulty.
 */
using UnityEngine; 

internal class STestDrinkModifier : MonoBehaviour {
	public STestMan Man;
	public int Difficulty;
	public float DrunkifierMult=1;
	private int modtype;
	private float rndtimer;
	private Drunkifier myDrunk;

	void Start () {
		if(Difficulty<=0){
			// An unset Difficulty becomes the square of the one-based round, so round index 2
			// gives 9.
			int diff=GameDataMgr.Instance.RoundIndex+1;
			Difficulty=diff*diff;
		}
	}

	void updateUsingDrunkifier(){
		Man.RensanixOffset=myDrunk.DrunkOutput.y*DrunkifierMult;
	}

	// Update is called once per frame
	void Update () {
		if(myDrunk!=null || (myDrunk=GetComponent<Drunkifier>())!=null){
			updateUsingDrunkifier();
			return;
		}

		if(rndtimer<=0){
			rndtimer=.5f+Random.value*2.5f;
			modtype=(int)(Random.value*3);
		}

		// A 1.2-second sawtooth from 0 to 1; the ramps run from -0.5 to 1 or from 0.5 to -1, and
		// the sine spans a full cycle.
		float t=(int)(Time.time*1000)%1200/1200.0f;
		if(modtype==0){
			Man.RensanixOffset=1.5f*t-.5f;
		}else if(modtype==1){
			Man.RensanixOffset=-1.5f*t+.5f;
		}else{
			Man.RensanixOffset=Mathf.Sin(t*Mathf.PI*2); 
		}
		Man.RensanixOffset*=Difficulty;
		rndtimer-=Time.deltaTime;

	}
}
