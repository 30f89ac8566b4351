/*
 * Runs a minigame in which the Rigidbodies under the controller are pushed by swipe or mouse-drag
 * input plus a wobble. A click on this object's collider removes the nose closest to the target
 * quad's centre. Update reads input only on the local turn (or when there is no GDM), applies
 * forces and drives the input particles once the countdown ends, then checks goals until timing is
 * complete. SyncWrite and SyncRead share one slot layout starting at offset 2: a status code, the
 * two ForceInput components, then an x,y pair for each nose. A cleared nose is written as zeros so
 * the remote side hides it. A missed click starts a penalty that suspends goal checks until it
 * runs down.
 */
using UnityEngine; 
using System.Collections.Generic; 

/// <summary>
/// OnMouseDown, which clears a nose or starts a penalty, fires only for clicks on this collider.
/// </summary>
[RequireComponent( typeof(Collider) )]	//should probably be collider2d

internal class STNoseInput : STestBehaviour{
	public float 		ForceMultiple;
	public float		DrunkifyMultiple;
	/// <summary>
	/// Per-frame swipe vector scaled to a 1000-pixel-high view; it goes through sync slots 3 and 4
	/// so the remote side applies the same push.
	/// </summary>
	public Vector2 	ForceInput;
	public Vector2 	FInpAdjustment;
	public GameObject ShowDuringCountdown,
						ShowOnTarget,
						ShowOnMistake;

	/// <summary>
	/// Seconds that goal checks stay suspended after a missed click.
	/// </summary>
	public float		MistakePenaltyTime;
	public MeshFilter	TargetQuad;

	public GameObject	InputDisplayImg,
					  	InputDisplayImg2;
	public ParticleSystem OnClearParticlesPrefab,
							InputDisplayParticles;
	public float InputDisplayDuration;
	public float SwipeMultiplier=1;
	public bool DebugKeyboardControls;
	[Header("Only show target when in it.")]
	public bool EasyMode;


	/// <summary>
	/// Every Rigidbody under the controller, inactive ones included; an entry compares equal to
	/// null once its object is destroyed by a click, and that is how completion and sync detect
	/// cleared noses.
	/// </summary>
	private Rigidbody[]	noses;
	private STestTimer sttime;
	/// <summary>
	/// Counts down in updateGoals; while above zero, SyncWrite reports status -2.
	/// </summary>
	private float penaltyTime;
	private Rigidbody noseOnTarget;
	/// <summary>
	/// Emission rate captured at Start and used as the full-strength end of the emission blend.
	/// </summary>
	private float inpParticleRate;
	private Vector2 forceInp2;
	private AccelController accel;
	/// <summary>
	/// Sum and count of accelerometer samples gathered during the countdown, averaged for
	/// calibration.
	/// </summary>
	private Vector3 orientSum=Vector3.zero;
	private int orientSampleCount=0;
	private Vector2 mouseLastPos;
	/// <summary>
	/// Seconds left before the input particles stop once the input has dropped to zero.
	/// </summary>
	private float disableParticles;
	private int debug=0;


	internal override void SyncWrite(){
		//this is the code syncing the nose position/timer
		//1 = done, -1 = is hovering goal, -2 = penalty, 
		int timing=sttime.TimingComplete?1:penaltyTime>0 ? -2 : noseOnTarget!=null? -1 :0;

		//"offset" goes by 1 each time, this is the "row" of information
		int offset=2;
		STController.SetSyncVal(offset++, timing );
		STController.SetSyncVal(offset++, ForceInput.x );
		
		STController.SetSyncVal(offset++, ForceInput.y );
		// With three noses this writes slots 5 through 10; SyncRead must walk the same count in
		// the same order.
		for(int i=0; i<noses.Length; i++){
			bool isNull=noses[i]==null;
			STController.SetSyncVal(offset++, isNull? 0:  noses[i].transform.position.x);
			STController.SetSyncVal(offset++, isNull? 0:  noses[i].transform.position.y);
		}
	}

	internal override void SyncRead(){
		//1 = done, -1 = is hovering goal, -2 = penalty, 
		int offset=2;
		float timing=STController.GetSyncVal(offset++);
		ForceInput.x=STController.GetSyncVal(offset++);
		ForceInput.y=STController.GetSyncVal(offset++);


		for(int i=0; i<noses.Length; i++){
			// Both slots are read before the null check, so the offset stays aligned for later
			// noses even when this one is gone locally.
			Vector2 pos=new Vector2(STController.GetSyncVal(offset++), STController.GetSyncVal(offset++) );

			if(noses[i]==null)
				continue;
			bool active=pos!=Vector2.zero;
			// A change in visibility plays the clear particles (after the countdown) and toggles
			// the object without moving it; position is copied only while the nose stays active.
			if(noses[i].gameObject.activeSelf!=active){
				//on/off
				if(sttime.CountdownT0<=0) makeParticles( noses[i].transform.position);
				noses[i].gameObject.SetActive(active);

			}else if(active){
				noses[i].transform.position=new Vector3(pos.x, pos.y, noses[i].transform.position.z);
			}
		}
		// Penalty and hover state are rebuilt from the status code on each read; since only the
		// code is synced, hovering sets noseOnTarget to noses[0] whichever nose is actually
		// hovering.
		penaltyTime=0;
		if(timing==-1) noseOnTarget=noses[0];
		else if(timing==-2)	penaltyTime=MistakePenaltyTime;
		// Completion zeroes the synced push, so updateNoses stops pushing and the input particles
		// wind down.
		if(timing==1) ForceInput=Vector2.zero;
	}


	void Start () {
		noses=STController.GetComponentsInChildren<Rigidbody>(true);
		if(noses.Length<1) throw new UnityException("No noses?!");

		//initialize noses
		HashSet<int> activeIndices=new HashSet<int>();
		foreach(Rigidbody rb in noses){
			UVAnimationFrame uv=rb.GetComponentInChildren<UVAnimationFrame>();
			int ind=-1;
			// Gives each nose a distinct random frame column by retrying on collisions; it needs
			// at least as many columns as noses, or the retry loop cannot finish.
			while(ind<0){
				if(activeIndices.Contains( ind=(int)(uv.FrameColumns*Random.value) ) ) ind=-1;
			}
			uv.FrameX=ind;
			activeIndices.Add(ind);
		}
		

		sttime=STController.GetComponentsInChildren<STestTimer>(true)[0];
		// On a partner's turn the countdown instructions are hidden and the field is nulled, so
		// Update stops toggling them.
		if(ShowDuringCountdown!=null && STController.GDM!=null && !STController.GDM.IsLocalTurn){
			//hide hand instructions during partner's turn
			ShowDuringCountdown.SetActive(false);
			ShowDuringCountdown=null;
		}
		inpParticleRate=InputDisplayParticles.emissionRate;
	}
	
	// Update is called once per frame
	void Update () {
		bool countingDown=sttime.CountdownT0>0;
		// On a remote turn ForceInput comes from SyncRead instead.
		if(STController.GDM==null || STController.GDM.IsLocalTurn){
			//local turn, so update forces
			updateForceInput();
		}
		if(!countingDown){
			updateNoses();
			if(InputDisplayParticles!=null){
				// While input is nonzero the display refreshes and resets its stop timer; after
				// input drops to zero the particles keep playing for InputDisplayDuration (at
				// least 0.05 s) and then stop.
				if(ForceInput.sqrMagnitude>0){
					updateInputDisplay();
				}else if(InputDisplayParticles.isPlaying){
					if((disableParticles-=Time.deltaTime)<=0){
						InputDisplayParticles.Stop();
					}
				}
			}
		}
		if(ShowDuringCountdown!=null && ShowDuringCountdown.activeSelf!=countingDown){
			ShowDuringCountdown.SetActive(countingDown);
		}

		if(InputDisplayImg!=null) InputDisplayImg.transform.localPosition=ForceInput*.5f;
		if(InputDisplayImg2!=null) InputDisplayImg2.transform.localPosition=forceInp2*.5f;

		//goal logic
		if(countingDown) return;
		if(!sttime.TimingComplete)
			updateGoals();
	}
	void updateInputDisplay(){
		float t=Mathf.Min(1, ForceInput.sqrMagnitude);
		// Ease-out of squared force magnitude, capped at 1: 0.5 gives 0.75.
		t=1-((1-t)*(1-t) );
		// Points the particles' parent along the push, e.g. a push of (0,1) gives 90 degrees.
		float angle=Mathf.Atan2(ForceInput.y, ForceInput.x);

		InputDisplayParticles.transform.parent.localRotation=Quaternion.Euler(0,0, angle*Mathf.Rad2Deg);

		if(!InputDisplayParticles.isPlaying){
			InputDisplayParticles.Play();
		}
		disableParticles=Mathf.Max( .05f, InputDisplayDuration);
		// Stronger input moves emission from 100 toward the rate captured at Start: t of 0 gives
		// 100, t of 1 the original rate.
		InputDisplayParticles.emissionRate=Mathf.Lerp(100, inpParticleRate, t);
	}


	//updates the input based off of the touch display.
	void updateForceInput(){
		ForceInput=updateSwipes();
	}
	/// <summary>
	/// Sums this frame's pixel movement from touches, or from the held left mouse button when there
	/// is no touch, then scales it by frame time and screen height.
	/// </summary>
	Vector2 updateSwipes(){
		Vector2 v0=Vector2.zero;
		int c=Input.touchCount;
		float deltaTime=Time.unscaledDeltaTime;
		// The mouse position is tracked every frame even with the button up, so the first held
		// frame measures movement from the previous frame rather than from a stale point.
		if(c==0 && Input.mousePresent){
			Vector2 mousePos=Input.mousePosition;
			if(Input.GetMouseButton(0) ){ 
				v0=mousePos-mouseLastPos;
			}
			mouseLastPos=mousePos;


		}else{
			for(int i=0; i<c; i++){
				Touch t=Input.GetTouch(i);
				// Touches that just began or have not moved add nothing; a touch's own delta time
				// replaces the frame time when it is larger.
				if(t.phase==TouchPhase.Began || t.phase==TouchPhase.Stationary || t.deltaPosition==Vector2.zero) continue;
				deltaTime=Mathf.Max(deltaTime, t.deltaTime); //technically I should split the two components separately, but it'll probably balance out.
				v0+=t.deltaPosition;
			}
		}
		// On a 500-pixel-high screen, a 10-pixel swipe counts as 20.
		float sizeAdjust=1000.0f/ Screen.height; //make it 1000x1000 view

		// Multiplying by frame time means that at 60 fps a 20-unit swipe becomes about 0.33 before
		// SwipeMultiplier is applied.
		v0*=deltaTime*sizeAdjust*SwipeMultiplier;
		return v0;
	}

	//updates the input with the accelerometer
	Vector2 updateAccel(){
		Vector3 v=Input.acceleration;

		if(sttime.CountdownT0>0){
			//accumulate initial orientations
			for(int sampleCount=0, c=10-(int)sttime.CountdownT0; sampleCount<c; sampleCount++ ){
				orientSum+=v;
				orientSampleCount++;
			}
			return new Vector2(v.x, v.z);
		}
		// Built on the first frame after the countdown and calibrated to the averaged countdown
		// reading, so it needs at least one sample.
		if(accel==null) {
			accel=new AccelController();
			accel.Recalibrate(orientSum*(1.0f/orientSampleCount) ); //DO NOT CHANGE THIS
		}

		v=accel.getAccelerometer(v);
		return new Vector2(v.x, v.z);
	}

	void updateGoals(){
		// During a penalty no nose is checked; once the timer runs out the mistake display is
		// hidden and checks resume on the next frame.
		if(penaltyTime>0){
			if((penaltyTime-=Time.deltaTime)<=0){
				if(ShowOnMistake!=null){
					ShowOnMistake.SetActive(false);
				}
			}
			return;
		}
		bool allComplete=true;
		

		// Half the quad's world x-scale is the capture radius, compared squared; a scale of 2 lets
		// a nose within 1 unit count.
		float quadSize=TargetQuad.transform.lossyScale.x*.5f;
		float closestDist=float.MaxValue;

		noseOnTarget=null;
		for(int i=0; i<noses.Length; i++){
			bool isNull=noses[i]==null;
			// Stays true only if every entry is null, meaning every nose has been cleared.
			allComplete&=isNull;
			if(isNull) continue;
			float dist=((Vector2)TargetQuad.transform.position-(Vector2)noses[i].transform.position).sqrMagnitude;
			// Keeps the closest nose inside the radius; on a tie the later nose wins, because only
			// strictly greater distances are skipped.
			if(dist>quadSize*quadSize || dist>closestDist) continue;
			noseOnTarget=noses[i];
			closestDist=dist;
		}
		if(ShowOnTarget.activeSelf != (noseOnTarget!=null) ) {
			ShowOnTarget.SetActive(noseOnTarget!=null) ;
		}

		// Repeats on each frame that allComplete holds, until the timer reports TimingComplete and
		// Update stops calling this method.
		if(allComplete){
			
			STController.SetSyncVal(1, 1);
			STController.SetSyncVal(2, sttime.CurTime);
			sttime.TimeCompleted=sttime.CurTime;
		}

	}

	void updateNoses(){

		foreach(Rigidbody rb in noses){
			if(rb==null) continue;
			Drunkifier drunky=rb.GetComponent<Drunkifier>();
			// Shared push times ForceMultiple, plus a wobble times DrunkifyMultiple: the nose's
			// Drunkifier output if it has one, otherwise a fresh random unit direction each frame.
			rb.AddForce( ForceInput*ForceMultiple+ DrunkifyMultiple*(drunky!=null? drunky.DrunkOutput: Random.insideUnitCircle.normalized) );
		}
	}

	void OnMouseDown(){
		if(sttime.TimingComplete) return;
		if(noseOnTarget==null){
			if(!EasyMode){
				// Further misses do not extend a penalty that is already running; EasyMode skips
				// penalties entirely.
				if(penaltyTime<=0) penaltyTime=MistakePenaltyTime;
				if(ShowOnMistake!=null){
					ShowOnMistake.SetActive(true);
				}
			}
			return;
		}

		makeParticles(noseOnTarget.transform.position);


		// The destroyed object then compares equal to null, which updateGoals and SyncWrite read
		// as cleared.
		Destroy(noseOnTarget.gameObject);
	}
	void makeParticles(Vector2 pos){
		GameObject go=Instantiate(OnClearParticlesPrefab.gameObject);
		// Takes the nose's x and y but keeps the prefab's own z.
		go.transform.position=(Vector3)pos  + new Vector3(0,0, go.transform.position.z);
	}




				//used for calculating orientation of the device
	class AccelController{
		internal Vector3 deadZone;
		private Matrix4x4 calibrationMatrix;

		/// <summary>
		/// Starts calibrated to the current reading; updateAccel recalibrates it straight away with
		/// the countdown average.
		/// </summary>
		public AccelController(){
			Recalibrate(Input.acceleration);
		}
		
		/// <summary>
		/// The inverse of the rotation from +y to the calibration vector turns that vector back
		/// onto +y, so at rest the x and z that updateAccel returns are near zero.
		/// </summary>
		public void Recalibrate(Vector3 wantedDeadZone){
			deadZone=wantedDeadZone;
			Debug.Log("Recalibrate to deadZone="+wantedDeadZone);
			Quaternion rotateQuaternion=Quaternion.FromToRotation(new Vector3(0, 1, 0), wantedDeadZone );
			Matrix4x4 m=Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1, 1, 1) );
			calibrationMatrix=m.inverse;
		}
		public Vector3 getAccelerometer(){
			return getAccelerometer(Input.acceleration);
		}
		
		public Vector3 getAccelerometer(Vector3 accelerator){
			return calibrationMatrix.MultiplyVector(accelerator);
		}
	}

}
