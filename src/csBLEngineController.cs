/*
 * Lays out screen-proportional control rectangles in InitStart and, each frame, turns the Handler
 * transform about its local y axis to gValue.curHandleSteer degrees while holding HandlerUpDown
 * tilted by -10 degrees about x. gValue, Handler and HandlerUpDown must all be set before Update
 * runs.
 */
using UnityEngine;

public class csBLEngineController : MonoBehaviour {

	public csBLGlobal gValue;

	private Rect rectAccerL;
	private Rect rectAccerR;
	private Rect rectBrakeL;
	private Rect rectBrakeR;
	private Rect rectDirectL;
	private Rect rectDirectR;
	private Rect rectBar;

	private int steerLastFingerId;
	private int motorLastFingerId;
	private int directLastFingerId;
	private int headLastFingerId;
	
	public Transform Handler;
	public Transform HandlerUpDown;

	private Texture texAccerL;
	private Texture texAccerR;
	private Texture texBrakeL;
	private Texture texBrakeR;
	private Texture texBackDirection;
	private Texture texForwardDirection;
	private Texture texBar;
	
	// Use this for initialization
	void Start () {

	}
	
	public void InitStart(){
		gValue = GetComponent<csBLGlobal>();
		
		{
			float wx = Screen.width;
			float wy = Screen.height;
			
			// rectDirectR and rectDirectL match the swipe areas csBLDirectController builds;
			// rectBar is square because both of its sides use the screen width.
			rectAccerR = new Rect(wx*0.8f, wy*0.6f, wx*0.2f, wy*0.4f);
			rectDirectR = new Rect(wx*0.9f, wy*0.4f, wx*0.1f, wy*0.2f);
			
			rectAccerL = new Rect(0, wy*0.6f, wx*0.2f, wy*0.4f);
			rectDirectL = new Rect(0, 0, wx*0.1f, wy*0.2f);
			
			rectBar = new Rect(0, 0, wx*0.2f, wx*0.2f);
		}

	}
	
	// Update is called once per frame
	void Update () {
		Handler.localEulerAngles = new Vector3(0, gValue.curHandleSteer, 0);
		HandlerUpDown.localEulerAngles = new Vector3(-10, 0, 0);
	}

	////////////////////////////////////////////
	Vector2 ScreenToGUIPoint(Vector2 input){
		// Same y flip as the other controllers: GUI y equals screen height minus screen y, so on a
		// 1000-pixel screen y 200 becomes 800.
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}
	
	float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax){
		return (((xVar - xMin)/(xMax - xMin))*(yMax-yMin)) + yMin;
	}
	
}
