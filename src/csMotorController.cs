/*
 * Turns touches or mouse presses in one corner zone of the screen into the throttle and brake
 * values stored in csGlobal. InitStart places the zone on the left or right edge, and Update reads
 * input each frame while no top or record view is shown. On phones and tablets a single finger is
 * registered as the owner of the zone, and only that finger drives ProcessMotor. ProcessMotor maps
 * the vertical position in the zone to a throttle or brake value between 0 and 1, depending on
 * which half of the zone is touched.
 */
using UnityEngine;

public class csMotorController : MonoBehaviour {
	//---public vars---
	
	//---private vars---
	Rect touchArea;
	private csGlobal gValue;
	
	/// <summary>
	/// Screen points converted to GUI coordinates, where y grows downwards.
	/// </summary>
	private Vector2 curPos;
	private Vector2 startPos;
	private Vector2 lastPos;
	
	//13/////////////////////////////////////////////////////////////////////////
	//컴포넌트 설정
	//
	void Start () {
	
	}
	
	//12/////////////////////////////////////////////////////////////////////////
	//컴포넌트 시작
	//
	public void InitStart()
	{
		gValue = GetComponent<csGlobal>();
		
		if (gValue.fControllLeft)
		{
			// The zone covers the bottom 40% of the screen height and 20% of its width; on a
			// 1000-pixel-high screen it spans y from 600 to 1000 in GUI coordinates.
			touchArea = new Rect(0, Screen.height * 0.6f, Screen.width*0.2f, Screen.height*0.4f);
		}
		else 
		{
			touchArea = new Rect(Screen.width*0.8f, Screen.height * 0.6f, Screen.width*0.2f, Screen.height*0.4f);
		}
	}
	
	//09/////////////////////////////////////////////////////////////////////////
	//컴포넌트 갱신
	//
	void Update () {
		if (gValue.fTopView || gValue.fRecordView || gValue.fRecordView || gValue.fRecordViewStarted) 
		{
			return;
		}
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			int cnt = Input.touchCount;
			if (cnt == 0) 
			{
				// With no touches at all the zone is released, so the next touch inside it can
				// claim it.
				gValue.MotorId = -1;
			} 
			else 
			{
				for (int i=0; i<cnt; i++) 
				{
					
					Touch t = Input.GetTouch(i);
					curPos = ScreenToGUIPoint(t.position);
					
					if (touchArea.Contains(curPos))
					{
						if (gValue.MotorId == -1) 
						{
							// The first finger in the zone while it is unowned is registered
							// through csGlobal, and other fingers in the zone are then ignored.
							gValue.MotorId = gValue.Reg_MotorId(t.fingerId);
						}
						
						if (gValue.MotorId == t.fingerId)
						{
							ProcessMotor();
						}
					}
					
					//잔류터치에 대한 감시
					if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) 
					{
						// Only the owning finger's release frees the zone and zeroes throttle and
						// brake; other fingers ending change nothing here.
						if (gValue.MotorId == t.fingerId) 
						{
							gValue.MotorId = -1;
							gValue.Motor = 0;
							gValue.Brake = 0;
						}
					}
				}
			}
		} 
		else 
		{
			// Without touch input the left mouse button stands in for a finger; values remain as
			// they were while the button is held outside the zone.
			if (Input.GetMouseButton(0)) 
			{
				curPos = ScreenToGUIPoint(Input.mousePosition);
				if (touchArea.Contains(curPos)) 
				{
					ProcessMotor();
				}
			} 
			else 
			{
				gValue.Motor = 0;
				gValue.Brake = 0;
			}
		}
	}
	
	//14/////////////////////////////////////////////////////////////////////////
	//터치위치에 따라 모터와 브레이크 값을 처리함
	//
	void ProcessMotor()
	{
		if (gValue.fControllLeft) 
		{
		} 
		else 
		{
			// The outer half of the zone controls throttle and the inner half controls the brake.
			if (curPos.x > touchArea.center.x) 
			{
				if (curPos.y < Screen.height * 0.95f ) 
				{
					// Throttle grows with distance below 60% of the screen height; on a 1000-pixel
					// screen, y = 775 gives (775 - 600) / 350 = 0.5, and values stay below 1
					// because y must be under 950.
					gValue.Motor = (curPos.y - Screen.height * 0.6f) / (Screen.height * 0.35f);
					gValue.Brake = 0;
				}
			} 
			else 
			{
				if (curPos.y > Screen.height * 0.65f  && curPos.y < Screen.height * 0.95f ) 
				{
					// Brake works only between 65% and 95% of the height; y = 800 on a 1000-pixel
					// screen gives 150 / 300 = 0.5, and setting it clears the throttle.
					gValue.Brake = (curPos.y - Screen.height * 0.65f) / (Screen.height * 0.3f);
					gValue.Motor = 0;
				}
			}
		}		
	}
	
	//05/////////////////////////////////////////////////////////////////////////
	//화면좌표를 GUI좌표로 변환함
	//
	Vector2 ScreenToGUIPoint(Vector2 input)
	{
		// Flips y so the origin is at the top: on a 1000-pixel screen a screen y of 100 becomes
		// 900.
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}
	
	
	//06/////////////////////////////////////////////////////////////////////////
	//특정한 좌표를 보간처리하여 출력
	//
	float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax) 
	{
		// Linear mapping of xVar from the range xMin..xMax onto yMin..yMax; with the arguments
		// above it reduces to Screen.height - y.
		return (xVar-xMin) / (xMax-xMin) * (yMax-yMin) + yMin;
	}
	
}
