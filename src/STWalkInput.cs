/*
 * Turns a held left mouse button into a steering value from -1 to 1. A press in the upper or lower
 * part of the screen ramps the value toward that side, and release ramps it back to zero, at a
 * rate of 1 per InputChangeSpeed seconds. Only the local turn computes the value; it is synced in
 * slot 2 and lights the matching arrow.
 */
using UnityEngine; 

internal class STWalkInput : STestBehaviour{
	public float InputValue,
		   InputChangeSpeed,
		   CenterDeadZone;
	public GameObject ArrowUp,
						ArrowDown;


	internal override void SyncWrite(){
		STController.SetSyncVal(2, InputValue);
	}
	
	internal override void SyncRead(){
		InputValue=STController.GetSyncVal(2);
	}


	void Update(){
		if(STController.IsLocalTurn)
			updateInputVal();



		bool up=InputValue>0;
		bool down=InputValue<0;
		if(up!=ArrowUp.activeSelf)
			ArrowUp.SetActive(up);
		if(down!=ArrowDown.activeSelf)
			ArrowDown.SetActive(down);
	}
	void updateInputVal(){
		
		float mouseInput=getMouseInput();
		float deltaAmt=Time.deltaTime/InputChangeSpeed;
		if(InputValue!=0 && mouseInput==0){
			mouseInput=-Mathf.Sign(InputValue);
			// Limiting the step to the current magnitude makes a release land exactly on 0.
			deltaAmt=Mathf.Min(deltaAmt,  Mathf.Abs(InputValue));
		}
		InputValue=Mathf.Clamp(InputValue+mouseInput*deltaAmt, -1, 1);
	}
	float getMouseInput(){
		if(!Input.GetMouseButton(0)) return 0;
		Vector2 mousePos=Input.mousePosition;
		return pixelsToInput(mousePos);
	}

	float pixelsToInput(Vector2 screenPosition){

		float posOffset=CenterDeadZone;
	
		float y01=screenPosition.y/(float)Screen.height;
		float y=y01*2-1;
		// Screen y maps to -1 at the bottom and 1 at the top; presses within CenterDeadZone of the
		// middle give 0.
		if(y<posOffset && y>-posOffset) return 0;
		return Mathf.Sign(y);
	}

}
