/*
 * Turns circular drags around a screen point into a steering angle at each FixedUpdate. A drag
 * inside steerRect but outside a small dead zone around handle_CenterPos adds the signed angle
 * swept since the last sample to an accumulated angle, which is clamped to two full turns either
 * way; without a drag the angle eases back to zero. A second angle follows the first at a limited
 * rate, and they are published as gValue.curHandleSteer in degrees and gValue.curWheelSteer as a
 * fraction. InitStart copies HandleCenterPos and SteerRect once, so csBLGlobal must set them
 * first.
 */
using UnityEngine;

public class csBLHandleController : MonoBehaviour {

	public csBLGlobal gValue;
	
	private Vector2 handle_CenterPos;
	private Vector2 handle_StartPos;
	private Vector2 handle_PrevPos;
	private Vector2 handle_CurPos;
	
	private Vector2 prevPos;
	
	private Rect steerRect;

	/// <summary>
	/// real_current_HandleAngle trails current_HandleAngle, while virtual_HandleAngle is the
	/// unclamped sum of drag angles.
	/// </summary>
	private float real_current_HandleAngle;
	private float virtual_HandleAngle;
	private float current_HandleAngle;

	private float decreaseAngleStep;
	private float increaseWheelAngleStep;
	
	private float limit = 0f;

	private float exportValue1;
	private float exportValue2;
	private float exportValue3;
	private float exportValue4;

	private bool isSteering;
	
	private bool Inited = false;

	// Use this for initialization
	void Start () {
	}
	
	public void InitStart(){
		gValue = GetComponent<csBLGlobal>();

		handle_StartPos = new Vector2(0, 0);
		handle_PrevPos = new Vector2(0, 0);	
		prevPos = new Vector2(0, 0);
		
		current_HandleAngle = 0;
		virtual_HandleAngle = 0;
		real_current_HandleAngle = 0;
		
		decreaseAngleStep = 10;
		increaseWheelAngleStep = 3;
		
		isSteering = false;
		
		if(gValue.fControllLeft){
			handle_CenterPos = gValue.HandleCenterPosL;
			steerRect = gValue.SteerRectL;
		}else{
			handle_CenterPos = gValue.HandleCenterPosR;
			steerRect = gValue.SteerRectR;
		}

		// Dead-zone radius: 24 pixels on a 720-pixel-high screen.
		limit = Screen.height/30.0f;
		Inited = true;
	}
	
	void Update () {
	}

	void FixedUpdate(){

		if(!Inited) return;
		
		float deltaAngle = 0;
		
		if(Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer)
		{
			int touchCount = Input.touchCount;


			if(touchCount == 0){
				gValue.HandleId = -1;
			}else{
				for (int i = 0; i < touchCount; ++i) {

					Touch touch = Input.GetTouch (i);

					Vector2 curPos = ScreenToGUIPoint(touch.position);
					
					// Touches inside the dead zone are skipped altogether, including their end
					// phase.
					if(GetDistance(handle_CenterPos, curPos) > limit){
						if(steerRect.Contains(curPos)){
							if(gValue.HandleId == -1){
								gValue.HandleId = gValue.Reg_HandleId(touch.fingerId);
							}
						
							if(touch.fingerId == gValue.HandleId ){
								// A zero prevPos means there is no previous sample, so the first
								// one only seeds it.
								if(prevPos.x == 0 && prevPos.y == 0){
									prevPos = ScreenToGUIPoint(touch.position);
								}else if(curPos != prevPos){
									Vector2 dirH1 = prevPos - handle_CenterPos;
									Vector2 dirH2 = curPos - handle_CenterPos;
									// Vector2.Angle gives 0 to 180 degrees without a sign; the
									// sign of the 2D cross product supplies the turning direction.
									deltaAngle = Vector2.Angle(dirH1, dirH2);
									
									float cross_product = (dirH1.x*dirH2.y) - (dirH1.y*dirH2.x);
			                     			// Steps over 90 degrees are dropped as jumps, but
			                     			// prevPos still moves on.
			                     			if(deltaAngle <= 90.0f){
										
										if(cross_product < 0f)
						                    			deltaAngle = -deltaAngle;
										
										virtual_HandleAngle += deltaAngle;
										
										// Since the virtual angle is not clamped, turning back
										// past the limit must first unwind the excess: with
										// virtual 800 and current 720, turning back 50 leaves
										// current at 720.
										current_HandleAngle = Mathf.Clamp(virtual_HandleAngle,
																-720, 720);
									}
									
									prevPos = curPos;
								}
							}
						}
						
						if(touch.phase == TouchPhase.Ended ||
							touch.phase == TouchPhase.Canceled)
						{	
							if(gValue.HandleId == touch.fingerId){
								gValue.HandleId = -1;
							}	
						}
					}
				}
			}
			
			// HandleId also stays -1 when Reg_HandleId refused the finger, so the handle recenters
			// then too, 10 degrees per step (25, 15, 5, 0), and the virtual angle is reset so the
			// next drag starts from it.
			if(gValue.HandleId == -1){
				prevPos = new Vector2(0, 0);
				
				if(current_HandleAngle > 0){
					current_HandleAngle -= decreaseAngleStep;
					if(current_HandleAngle < 0)
						current_HandleAngle = 0;
				}else if(current_HandleAngle < 0){
					current_HandleAngle += decreaseAngleStep;
					if(current_HandleAngle > 0)
						current_HandleAngle = 0;
				}
				
				virtual_HandleAngle = current_HandleAngle;
			}
		}else{
			if(Input.GetMouseButton (0)){
				Vector2 curPos = ScreenToGUIPoint(Input.mousePosition);
				
				if(GetDistance(curPos, handle_CenterPos) > limit && steerRect.Contains(curPos)){
					if(prevPos.x == 0 && prevPos.y == 0){
						prevPos = ScreenToGUIPoint(Input.mousePosition);
					}else if(curPos != prevPos){
						Vector2 dirH1 = prevPos - handle_CenterPos;
						Vector2 dirH2 = curPos - handle_CenterPos;
						deltaAngle = Vector2.Angle(dirH1, dirH2);
						
						float cross_product = (dirH1.x*dirH2.y) - (dirH1.y*dirH2.x);
                     				if(deltaAngle <= 90.0f){
							
							if(cross_product < 0f)
                    				deltaAngle = -deltaAngle;
							
							virtual_HandleAngle += deltaAngle;
							
							current_HandleAngle = Mathf.Clamp(virtual_HandleAngle,
																-720, 720);
						}
						
						prevPos = curPos;
					}
				}
			}else{
				prevPos = new Vector2(0, 0);
				
				if(current_HandleAngle > 0){
					current_HandleAngle -= decreaseAngleStep;
					if(current_HandleAngle < 0)
						current_HandleAngle = 0;
				}else if(current_HandleAngle < 0){
					current_HandleAngle += decreaseAngleStep;
					if(current_HandleAngle > 0)
						current_HandleAngle = 0;
				}
				
				virtual_HandleAngle = current_HandleAngle;
			}
		}
		
		// The gap closes 3 degrees per step and snaps once within 10: from 0 toward 30 it goes 0,
		// 3, ..., 21, then 30.
		if(real_current_HandleAngle != current_HandleAngle){
			if(current_HandleAngle > real_current_HandleAngle){
				if(current_HandleAngle > real_current_HandleAngle+decreaseAngleStep){
					real_current_HandleAngle += increaseWheelAngleStep;
				}else{
					real_current_HandleAngle = current_HandleAngle;
				}
			}else if(current_HandleAngle < real_current_HandleAngle-decreaseAngleStep) {
				real_current_HandleAngle -= increaseWheelAngleStep;
			}else{
				real_current_HandleAngle = current_HandleAngle;
			}
		}
		
		gValue.curHandleSteer = current_HandleAngle;
		// current_HandleAngle is clamped to ±720, so this fraction stays within -1 to 1.
		gValue.curWheelSteer = real_current_HandleAngle/720f;
	}

	Vector2 ScreenToGUIPoint(Vector2 input){
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}
	
	float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax){
		return (((xVar - xMin)/(xMax - xMin))*(yMax-yMin)) + yMin;
	}

	/// <summary>
	/// Measures prev and cur from the start angle, wrapped into 0 to 360, and returns the
	/// difference: start 350, prev 355 and cur 10 give 5 and 20, so 15.
	/// </summary>
	float GetHandleStepAngle(Vector2 CenterPos, Vector2 StartPos, Vector2 PrevPos, Vector2 CurPos){
		float startAngle;
		float curAngle;
		float prevAngle;
		
		startAngle = GetAngle(CenterPos, StartPos);
		prevAngle = GetAngle(CenterPos, PrevPos);
		curAngle = GetAngle(CenterPos, CurPos);
		
		prevAngle -= startAngle;
		if(prevAngle < 0) prevAngle = 360+prevAngle;
		
		curAngle -= startAngle;
		if(curAngle < 0) curAngle = 360+curAngle;
		
		return curAngle - prevAngle;
	}
	
	/// <summary>
	/// Rotates StartPos about CenterPos by PrevAngle using GetAngle's measure: an angle of 90 puts
	/// the point straight above the center in GUI terms, at smaller y.
	/// </summary>
	Vector2 GetCurOffsetPos(Vector2 CenterPos, Vector2 StartPos, float PrevAngle){
		float startAngle;
		
		startAngle = GetAngle(CenterPos, StartPos);
		
		float resultAngle = startAngle + PrevAngle;
		if(resultAngle >= 360){
			resultAngle -= 360;
		}else if(resultAngle < 0){
			resultAngle = 360 + resultAngle;
		}
		
		Vector2 tPos = StartPos - CenterPos;
		float tRadius = Mathf.Sqrt(tPos.x*tPos.x + tPos.y*tPos.y);
		
		float NextPosX = CenterPos.x - (tRadius * Mathf.Cos(resultAngle * Mathf.Deg2Rad));
		float NextPosY = CenterPos.y - (tRadius * Mathf.Sin(resultAngle * Mathf.Deg2Rad));

		Vector2 resultPos = new Vector2(NextPosX, NextPosY);
		
		return resultPos;
	}
	
	/// <summary>
	/// The angle runs from 0 at the left of the center: points at smaller y read 0 to 180 and
	/// points at larger y 180 to 360, so a point directly below in GUI terms gives 270.
	/// </summary>
	float GetAngle(Vector2 CenterPos, Vector2 CurPos){

		Vector2 tPos = CurPos - CenterPos;
		
		float tempX = CenterPos.x - Mathf.Sqrt(tPos.x*tPos.x + tPos.y*tPos.y);
		float tempY = CenterPos.y;
		
		Vector2 temPos = new Vector2(tempX, tempY);
		
		Vector2 tDir1 = temPos - CenterPos;
		
		float Angle = Vector2.Angle(tDir1, tPos);
		
		if(CurPos.y > CenterPos.y){
			Angle = 360 - Angle;
		}else if(CurPos.y == CenterPos.y && CurPos.x > CenterPos.x){
			Angle = 180;
		}else if(CurPos.y == CenterPos.y && CurPos.x < CenterPos.x){
			Angle = 0;
		}
		
		return Angle;
	}

	float GetDistance(Vector2 start, Vector2 end){
		return Mathf.Sqrt((end.x-start.x)*(end.x-start.x) + (end.y-start.y)*(end.y-start.y));
	}
}
