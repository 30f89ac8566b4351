/*
 * Drives the older walker with the same normalized model as STWalkController: Pos.x from start 0
 * to goal 1, and Pos.y from -1 to 1 across the street. Vertical velocity takes drag, a Pos.y term,
 * the STWalkInput_OLD value and RensanixOffset, and forward speed falls off away from the centre
 * band. This component moves, tilts and animates its own transform. SyncWrite sends Pos.x in slot
 * 4, or 1 once timing is complete, and Pos.y in slot 2.
 */
using UnityEngine; 

internal class STestMan : STestBehaviour{
		  //lengths are in -1 to 1 screen transform
	public float	InputSpeedMult,
					CenterOffset,
					StartingOffset,
			  		PerfectSpeed,
			  		MinSpeed; //units/second

	public Transform	StreetDisplay,
						GoalObject;

	//drunkard factor: just lean to one side, or do a weird offset thing
	public float RensanixOffset;


	public float	DragConst,
			  		InertiaConst,
			  		VelDisplAngle;// in deg per 1
	public int SpeedExpon;

	public Vector2 Pos;
	public float TrailLagTime;
	public float WalkingFpsMin,WalkingFpsMax;

	/// <summary>
	/// Vertical velocity, clamped to -1..1 and also used to tilt the sprite.
	/// </summary>
	public float vel;

	private float	startX,
					goalX;
	private MeshRenderer[] imageTrail;
	private Vector2[] imagePositions;
	private float	trailTimer;
	private STWalkInput_OLD stInput;
	private STestTimer stTimer;
	private float nextFrame;

	internal override void SyncWrite(){
		Debug.Log("stc=" +(STController==null? "nul" : ""+STController.gameObject.name) );
		Debug.Log("stt=" +(stTimer==null? "nul" : ""+stTimer.gameObject.name) );
		// Sending 1 after completion pushes the receiver's Pos.x to 1, which its Update then turns
		// into a recorded completion time.
		STController.SetSyncVal(4, stTimer.TimingComplete? 1 : Pos.x );
		STController.SetSyncVal(2, Pos.y );
	}

	internal override void SyncRead(){
		Pos=new Vector2(STController.GetSyncVal(4), STController.GetSyncVal(2) );
	}
	void Start () {
		Vector3 scale=GoalObject.transform.localScale;
		Vector3 pos=GoalObject.transform.position;
		float width=Screen.width/(float)Screen.height;
		startX=-.975f*width;
		goalX=width-scale.x;
		scale.y=.85f*StreetDisplay.transform.lossyScale.y;
		pos.x=goalX+(scale.x*.5f);
		GoalObject.transform.localScale=scale;
		GoalObject.transform.position=pos;

		Pos=new Vector2(0, StartingOffset*(Random.value<.5? -1:1) );

		stInput=base.STController.GetComponentsInChildren<STWalkInput_OLD>(true)[0];
		stTimer=base.STController.GetComponentsInChildren<STestTimer>(true)[0];
	}
	void Update () {


		// Moves only once CountdownT0 is below zero and timing is not complete.
		if(stTimer.CountdownT0<0 && !stTimer.TimingComplete)
			updateMoveLogic();

		// A full score also snaps the walker to the goal.
		if(stTimer.Score01>=1) Pos.x=1;
		if(Pos.x>=1 && stTimer.TimeCompleted<=0) {
			stTimer.TimeCompleted=stTimer.CurTime;
		}
		updateDisplay();

	}


	void updateDisplay(){

		float heightOffset=.45f*StreetDisplay.transform.lossyScale.y;

		float posx=Mathf.Lerp(startX, goalX, Pos.x);
		float posy=heightOffset*Pos.y;
		transform.position=new Vector3(posx, posy, transform.position.z);
		transform.localRotation=Quaternion.Euler(0,0, VelDisplAngle*vel);

		// Animates only when a UVAnimationFrame sits on this object.
		if(!stTimer.TimingComplete && stTimer.CountdownT0<=0 && GetComponent<UVAnimationFrame>()!=null)
			updateAnim(GetComponent<UVAnimationFrame>());
	}
	void updateAnim(UVAnimationFrame uv){
		if((nextFrame-=Time.deltaTime)>0) return;
		// At |Pos.y| of 0.5 the blend weight is 0.25, a quarter of the way from WalkingFpsMin to
		// WalkingFpsMax.
		float fps=Mathf.Max(.0001f,Mathf.Lerp(WalkingFpsMin, WalkingFpsMax, (1-Mathf.Abs(Pos.y))*(1-Mathf.Abs(Pos.y)) ));
		while(nextFrame<=0){
		 	nextFrame+=1.0f/fps;
			uv.NextFrame();
			if(uv.FrameY==uv.FrameRows-1 && uv.FrameX==uv.FrameColumns-1) uv.FrameX=uv.FrameY=0;
		}

	}

	void updateMoveLogic(){
		float dt=Time.deltaTime;
		//velocity y
		vel+=-Mathf.Sign(vel)*dt*DragConst;
		vel+=Pos.y*dt*InertiaConst;
		vel+=stInput.InputValue*dt*InputSpeedMult;
		vel+=RensanixOffset*dt;
		vel=Mathf.Clamp(vel, -1, 1);

		Vector2 newPos=Pos;
		newPos.y=Mathf.Clamp(newPos.y+vel*dt, -1, 1);

		//velocity x
		newPos.x+=calcSpeed(newPos.y)*dt;
		// Clamping at 1 makes the goal the forward stop.
		newPos.x=Mathf.Clamp(newPos.x, -1, 1);

		Pos=newPos;
	}

	float calcSpeed(float y){
		float absval=Mathf.Abs(y);
		if (absval<= CenterOffset) return PerfectSpeed;
		// With CenterOffset 0.5 and |y| 0.75, t is 0.5.
		float t=(absval-CenterOffset)/(1-CenterOffset);
		return speedCalcFunction(t);
	}

	float speedCalcFunction(float t){
		float mult=1;
		// With SpeedExpon 3 and t 0.5, mult is 0.125, so speed sits 87.5% of the way toward
		// MinSpeed.
		for(int i=0; i<SpeedExpon; i++) mult*=(1.0f-t);
		return Mathf.Lerp(PerfectSpeed, MinSpeed, 1-mult);
	}
}
