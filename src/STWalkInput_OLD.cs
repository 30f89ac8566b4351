/*
 * Earlier steering input that ramps the same way as STWalkInput. The press is measured against
 * bands built from MinPosY, MaxPosY and half the first arrow's height, and the object flips
 * vertically to face the current direction. The value goes through sync slot 3 and is read by
 * STestArrow and STestMan.
 */
using UnityEngine; 

internal class STWalkInput_OLD : STestBehaviour{
	public float 	MinPosY,
		   			MaxPosY,
		   			InputChangeSpeed;
	internal float InputValue;
	private STestArrow[] arrows;


	internal override void SyncWrite(){
		STController.SetSyncVal(3, InputValue);
	}
	
	internal override void SyncRead(){
		InputValue=STController.GetSyncVal(3);
	}


	void Start(){
		arrows=base.GetComponentsInChildren<STestArrow>(true);
		foreach(var arw in arrows) arw.gameObject.SetActive(true);
	}
	void Update(){
		if(STController.IsLocalTurn)
			updateInputVal();
		if(InputValue!=0)
			base.transform.localScale=new Vector3(1, Mathf.Sign(InputValue), 1);
	}

	void updateInputVal(){
		
		float mouseInput=getMouseInput();
		// Only the sign of the graded press value is used, so it sets direction and not speed.
		float mouseSign=(mouseInput>0)?1: ((mouseInput<0)?-1:0);
		float deltaAmt=Time.deltaTime/InputChangeSpeed;
		float origInputVal=InputValue;
		if(origInputVal!=0 && mouseSign==0){
			mouseSign=-Mathf.Sign(origInputVal);
			deltaAmt=Mathf.Min(deltaAmt,  Mathf.Abs(origInputVal));
		}
		InputValue=Mathf.Clamp(origInputVal+mouseSign*deltaAmt, -1, 1);
	}
	float getMouseInput(){
		if(!Input.GetMouseButton(0)) return 0;
		Vector2 mousePos=Input.mousePosition;
		return pixelsToInput(mousePos);
	}
	float getTouchInput(){
		int touchCount=Input.touchCount;
		if(touchCount<1) return 0;
		// Averages all touch positions into one point before converting it.
		float invCt=1.0f/touchCount;
		Vector2 posSum=Vector2.zero;
		for(int i=0; i<touchCount; i++){
			Touch t=Input.GetTouch(i);
			posSum+=t.position*invCt;
		}
		if(posSum==Vector2.zero) return 0;

		return pixelsToInput(posSum);
	}

	float pixelsToInput(Vector2 screenPosition){

		float res=(arrows[0].ArrowHeight)*.5f;
		float minRes=MinPosY+res;
		float maxRes=MaxPosY+res;
		float y=screenPosition.y/(float)Screen.height;
		y=y*2-1; //should be in -1 to 1 bounds now
		if(y<minRes && y>-minRes) return 0;
		if(y>maxRes || y<-maxRes) return Mathf.Sign(y);
		float absval=Mathf.Abs(y);
		float sign=Mathf.Sign(y);
		// Between the bands the value grows linearly: with minRes 0.2 and maxRes 0.6, a y of 0.4
		// gives 0.5.
		float output=(absval-minRes)/(maxRes-minRes);
		return output*sign;
	}

}
