/*
 * Moves a walker in a normalized space where Pos.x runs from start (0) to goal (1) and Pos.y from
 * -1 to 1 across the street, then draws it on screen. After the countdown, each frame adds to
 * vertical velocity a drag, a term proportional to Pos.y, the STWalkInput value and an optional
 * Drunkifier push; forward speed falls off as Pos.y leaves the centre band. Reaching x of 1, or a
 * timer score of 1, records the completion time. Only Pos is synced, in slots 3 and 4.
 */
using UnityEngine; 

internal class STWalkController : STestBehaviour{
	public float	StartingOffset,
			  		InputSpeedMult,
			  		CenterOffset,
			  		PerfectSpeed,
			  		SlowestSpeed;
	public int	SpeedExpon;
	
	public float	DragConst,
			  		InertiaConst,
			  		VelDisplAngle;
	public Transform	StreetDisplay,
						GoalObject;
	public UVAnimationFrame WalkMan;

	public Transform[] OtherMovingItems;


	public float WalkingFpsMin,WalkingFpsMax;

	public Drunkifier DrunkMod;


	public Vector2 Pos;
	public float Vel;

	private float	startX,
					goalX;
	private MeshRenderer[] imageTrail;
	private Vector2[] imagePositions;
	private float	trailTimer;
	private STWalkInput stInput;
	private STestTimer stTimer;
	private float nextFrame;

	internal override void SyncWrite(){
		STController.SetSyncVal(3, Pos.x );
		STController.SetSyncVal(4, Pos.y );
	}

	internal override void SyncRead(){
		Pos=new Vector2(STController.GetSyncVal(3), STController.GetSyncVal(4) );
	}
	void Start () {
		Vector3 scale=GoalObject.transform.localScale;
		Vector3 pos=GoalObject.transform.position;
		float width=Screen.width/(float)Screen.height;
		// Pos.x of 0 maps to startX and 1 to goalX; the goal object is centred half its x-scale to
		// the right of goalX.
		startX=-.975f*width;
		goalX=width-scale.x;
		scale.y=.85f*StreetDisplay.transform.lossyScale.y;
		pos.x=goalX+(scale.x*.5f);
		GoalObject.transform.localScale=scale;
		GoalObject.transform.position=pos;

		// Starts StartingOffset from the centre line, on a random side.
		Pos=new Vector2(0, StartingOffset*(Random.value<.5? -1:1) );

		stInput=base.STController.GetComponentsInChildren<STWalkInput>(true)[0];
		stTimer=base.STController.GetComponentsInChildren<STestTimer>(true)[0];
	}
	void Update () {

		// CountdownT0 must be below zero, not just zero, before the walker moves.
		if(stTimer.CountdownT0<0 && !stTimer.TimingComplete)
			updateMoveLogic();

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
		WalkMan.transform.position=new Vector3(posx, posy, WalkMan.transform.position.z);
		// Leans the sprite by VelDisplAngle for each unit of velocity.
		WalkMan.transform.localRotation=Quaternion.Euler(0,0, VelDisplAngle*Vel);

		//move the other items along
		foreach(Transform item in OtherMovingItems){
			item.position=new Vector3(posx, item.position.y, item.position.z);
		}

		if(!stTimer.TimingComplete && stTimer.CountdownT0<=0)
			updateAnim(WalkMan);
	}
	void updateAnim(UVAnimationFrame uv){
		if((nextFrame-=Time.deltaTime)>0) return;
		// Walks fastest on the line (Pos.y of 0) and slowest at either edge; the floor stops a divide by zero.
		float fps=Mathf.Max(.0001f,Mathf.Lerp(WalkingFpsMin, WalkingFpsMax, (1-Mathf.Abs(Pos.y))*(1-Mathf.Abs(Pos.y)) ));
		// Catches up on long frames: at 10 fps, a 0.25 s frame starting from 0 advances three
		// frames, then wraps to the first cell after the last.
		while(nextFrame<=0){
		 	nextFrame+=1.0f/fps;
			uv.NextFrame();
			if(uv.FrameY==uv.FrameRows-1 && uv.FrameX==uv.FrameColumns-1) uv.FrameX=uv.FrameY=0;
		}

	}

	void updateMoveLogic(){
		float dt=Time.deltaTime;
		float drunkOffset=DrunkMod!=null? DrunkMod.DrunkOutput.y : 0;
		//velocity y
		Vel+=-Mathf.Sign(Vel)*dt*DragConst;
		Vel+=Pos.y*dt*InertiaConst;
		Vel+=stInput.InputValue*dt*InputSpeedMult;
		Vel+=drunkOffset*dt;
		Vel=Mathf.Clamp(Vel, -1, 1);

		Vector2 newPos=Pos;
		newPos.y=Mathf.Clamp(newPos.y+Vel*dt, -1, 1);

		//velocity x
		newPos.x+=calcSpeed(newPos.y)*dt;
		newPos.x=Mathf.Clamp(newPos.x, -1, 1);

		Pos=newPos;
	}

	float calcSpeed(float y){
		float absval=Mathf.Abs(y);
		// With CenterOffset 0.2 and |y| 0.6, t is (0.6-0.2)/0.8 = 0.5.
		if (absval<= CenterOffset) return PerfectSpeed;
		float t=(absval-CenterOffset)/(1-CenterOffset);
		return speedCalcFunction(t);
	}

	float speedCalcFunction(float t){
		float mult=1;
		// With SpeedExpon 2 and t 0.5, mult is 0.25, so speed sits 75% of the way from
		// PerfectSpeed to SlowestSpeed.
		for(int i=0; i<SpeedExpon; i++) mult*=(1.0f-t);
		return Mathf.Lerp(PerfectSpeed, SlowestSpeed, 1-mult);
	}
}
