/*
 * Converts a touch or mouse press inside one bottom corner of the screen into throttle and brake
 * values on the shared csBLGlobal. InitStart must run first to fetch csBLGlobal and size that
 * corner. Update flips each pointer into top-down GUI coordinates and lets one claimed finger
 * drive ProcessMotor. When that finger or the mouse button lets go, the values are cleared.
 */
using UnityEngine;

public class csBLMotorController : MonoBehaviour
{
	private	csBLGlobal		gValue;

	Rect	touchArea;
	Vector2	curPos;
	Vector2 startPos;
	Vector2	lastPos;

	// Use this for initialization
	void Start () {
	
	}

	public	void	InitStart()
	{
		gValue = GetComponent<csBLGlobal>();
		if(gValue.fControllLeft){
			// The area is the bottom 40% of the screen and 20% of its width, in GUI coordinates
			// where y grows downward.
			touchArea = new Rect(0,Screen.height*0.6f,Screen.width*0.2f,Screen.height*0.4f);
		}
		else{
			touchArea = new Rect(Screen.width*0.8f,Screen.height*0.6f,Screen.width*0.2f,Screen.height*0.4f);
		}
	}

	void Update()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			int touchCount = Input.touchCount;
			if(touchCount == 0 ){
				gValue.MotorId = -1;
			}
			for (var i = 0; i < touchCount; ++i) {
				var touch = Input.GetTouch(i);

				curPos = ScreenToGUIPoint(touch.position);

				if(touchArea.Contains(curPos)){
					if(gValue.MotorId == -1){
						gValue.MotorId = gValue.Reg_MotorId(touch.fingerId);
					}
					// Only the finger stored as MotorId drives, so a second touch in the area is
					// ignored.
					if(gValue.MotorId == touch.fingerId){
						ProcessMotor();
					}
				}
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					if(gValue.MotorId == touch.fingerId){
						gValue.MotorId = -1;
						gValue.Motor = 0.0f;
						gValue.Brake = 0.0f;
						gValue.SetReturnView();
					}
				}
			}
		}
		else{
			if (Input.GetMouseButton(0)) {
				curPos = ScreenToGUIPoint(Input.mousePosition);
				if(touchArea.Contains(curPos)){
					ProcessMotor();
				}
			}
			else{	
				gValue.Motor = 0.0f;
				gValue.Brake = 0.0f;
			}
		}
	}

	private void ProcessMotor()
	{
		if(gValue.fControllLeft){
		}
		else{
			if(curPos.x > touchArea.center.x){
				if(curPos.y < Screen.height*0.95f){
					// The throttle rises from 0 to 1 as the press moves down from 0.6H to 0.95H.
					// At 0.775H it is 0.175/0.35 = 0.5.
					gValue.Motor = (curPos.y-Screen.height*0.6f)/(Screen.height*0.35f);
					gValue.Brake = 0.0f;
				}
			}
			else if(curPos.y > Screen.height*0.65f && curPos.y < Screen.height*0.95f){
				gValue.Brake = (curPos.y-Screen.height*0.65f)/(Screen.height*0.3f);
				gValue.Motor = 0.0f;
			}
		}
	
	}

	Vector2 ScreenToGUIPoint(Vector2 input)
	{
		// Interpolate maps H to 0 and 0 to H, so y becomes H - y.
		return new Vector2(input.x, Interpolate(input.y,Screen.height,0,0,Screen.height));
	}
	
	float Interpolate(float xVar,float xMin, float xMax, float yMin, float yMax)
	{
		return (xVar -xMin) / (xMax - xMin) * (yMax-yMin) + yMin;
	}

}
