/*
 * Turns a vertical swipe that begins in a small screen area into csBLGlobal.fIsForward on release,
 * upward for forward and downward for reverse. InitStart places the area and must run before
 * Update does anything; touch input tracks the finger registered in gValue.DirectionId, while the
 * mouse path uses 0 as its id.
 */
using UnityEngine;

public class csBLDirectController : MonoBehaviour {

	private csBLGlobal gValue;
	
	private Rect touchArea;
	private Vector2 curPos;
	private Vector2 startPos;
	private Vector2 lastPos;
	
	private bool Inited = false;

	// Use this for initialization
	void Start () {
	}
	
	public void InitStart(){
		gValue = GetComponent<csBLGlobal>();
		
		if(gValue.fControllLeft){
			// Areas are in GUI coordinates with y growing downward: the left one is the top-left
			// corner, the right one hugs the right edge from 40% to 60% of the way down.
			touchArea = new Rect(0, 0, Screen.width*0.1f, Screen.height*0.2f);
		}else{
			touchArea = new Rect(Screen.width*0.9f, Screen.height*0.4f,
									Screen.width*0.1f, Screen.height*0.2f);
		}
		
		Inited = true;
	}
	
	// Update is called once per frame
	void Update () {

		if(!Inited) return;

		if(Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer){
			
			int touchCount = Input.touchCount;

			if(touchCount == 0){
				gValue.DirectionId = -1;
			}else{
				for (int i = 0; i < touchCount; ++i) {

					Touch touch = Input.GetTouch (i);
					
					curPos = ScreenToGUIPoint(touch.position);
					
					if(touchArea.Contains(curPos)){
						if(gValue.DirectionId == -1){
							gValue.DirectionId = gValue.Reg_DirectionId(touch.fingerId);
							startPos = curPos;
							lastPos = curPos;
						}else if(gValue.DirectionId == touch.fingerId){
							lastPos = curPos;
						}
					}
					
					// The release check runs wherever the finger is, so a swipe that started in
					// the area may end outside it.
					if( touch.phase == TouchPhase.Ended ||
						touch.phase == TouchPhase.Canceled)
					{
						if(touch.fingerId == gValue.DirectionId){
							gValue.DirectionId = -1;
							ProcessDirection();
						}
					}
				}
			}
		}else{
			if(Input.GetMouseButton(0)){
				curPos = ScreenToGUIPoint(Input.mousePosition);

				if(touchArea.Contains(curPos)){
					if(gValue.DirectionId == -1){
						gValue.DirectionId = 0;
						startPos = curPos;
						lastPos = curPos;
					}else if(gValue.DirectionId == 0){
						lastPos = curPos;
					}
				}
			}else{
				if(gValue.DirectionId == 0){
					gValue.DirectionId = -1;
					ProcessDirection();
				}
			}
		}
	}

	private void ProcessDirection(){
		// GUI y falls as the finger moves up, so a smaller end y means forward; an equal y keeps
		// the previous direction.
		if(lastPos.y < startPos.y){
			gValue.fIsForward = true;
		}else if(lastPos.y > startPos.y){
				gValue.fIsForward = false;
		}
	}

	Vector2 ScreenToGUIPoint(Vector2 input){
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}
	
	float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax){
		return (((xVar - xMin)/(xMax - xMin))*(yMax-yMin)) + yMin;
	}
	

}
