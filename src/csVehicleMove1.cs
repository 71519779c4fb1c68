/*
 * Moves one traffic vehicle each frame along waypoints, with data held in child transforms. EndPos
 * gives the target in its x and z and the target speed in km/h in its y, while its scale carries
 * the current speed, a turn factor and the waypoint number. A nonzero TempPos replaces EndPos as
 * the target, and its scale.x of 0 hides the vehicle. Each frame the plan is rebuilt from the
 * current position: a constant acceleration from the current speed to the target speed over the
 * remaining distance. The vehicle is moved and turned, and csVehicleManager.MoveNext is called
 * once the target is reached. Nothing runs until InitStart has been called, or while csGlobal
 * reports a record view.
 */
using UnityEngine;

public class csVehicleMove1 : MonoBehaviour {
	csMapManager gMapManager;
	csGlobal gValue;
	csVehicleManager gVehicleManager;

	public GameObject MainBus;
	public int VehicleNo;
	/// <summary>
	/// Used only to turn speed into wheel RPM.
	/// </summary>
	public float wheelRadius = 0.5f;
	
	// Cached transform
	Transform myTransform;
	/// <summary>
	/// Child "TempPos": a nonzero localPosition is an override target whose y is its target speed
	/// in km/h, and localScale.x of 0 hides the graphics.
	/// </summary>
	public Transform TempInfo;
	/// <summary>
	/// Child "EndPos": localScale.x is the current km/h, localScale.y minus 1 is the turn-rate
	/// factor, and localScale.z is the waypoint number passed to MoveNext.
	/// </summary>
	public Transform EndInfo;
	/// <summary>
	/// Scratch transform used only to turn a yaw angle into a forward vector.
	/// </summary>
	public Transform TempCalcInfo;
	
	/// <summary>
	/// Current speed per second, which is the km/h value divided by 3.6.
	/// </summary>
	public float CurVelocity_s = 0f;
	
	public float curRpm = 0;
	
	/// <summary>
	/// Recomputed each frame: true when stopped, arriving, or going faster than the target speed.
	/// </summary>
	public bool fBackLight = false;
	public Transform Wheel_FL;
	public Transform Wheel_FR;
	public Transform Wheel_FL_Mesh;
	public Transform Wheel_FR_Mesh;
	public Transform Wheel_BL_Mesh;
	public Transform Wheel_BR_Mesh;
	
	public GameObject goGraphics;
	public GameObject goBackLight;
	
	public Transform lookTarget;
	public bool fOverlap = false;
	public bool Inited = false;

	void Start () {
	}
	
	/// <summary>
	/// If no object is tagged MainBus, the MainBus assigned in the inspector is kept. The
	/// components and children are then looked up by name and path.
	/// </summary>
	public void InitStart(int no)
	{
		VehicleNo = no;
		
		myTransform = transform;
		
		GameObject[] gmObjects;
		gmObjects = GameObject.FindGameObjectsWithTag("MainBus");
		if(gmObjects.Length>0)
		{
			MainBus = gmObjects[0];
		}
		
		gMapManager = MainBus.GetComponent<csMapManager>();
		gValue = MainBus.GetComponent<csGlobal>();
		gVehicleManager = MainBus.GetComponent<csVehicleManager>();
		goGraphics = myTransform.FindChild("Graphics").gameObject;
		
		TempInfo = myTransform.FindChild("TempPos");
		EndInfo = myTransform.FindChild("EndPos");
		TempCalcInfo = myTransform.FindChild("StartPos");
		
		Wheel_FL = myTransform.FindChild("Graphics/Wheel_FL");
		Wheel_FR = myTransform.FindChild("Graphics/Wheel_FR");
		Wheel_FL_Mesh = myTransform.FindChild("Graphics/Wheel_FL/Wheel_FL_Mesh");
		Wheel_FR_Mesh = myTransform.FindChild("Graphics/Wheel_FR/Wheel_FR_Mesh");
		Wheel_BL_Mesh = myTransform.FindChild("Graphics/Wheel_BL_Mesh");
		Wheel_BR_Mesh = myTransform.FindChild("Graphics/Wheel_BR_Mesh");
		Transform goBackLightTransform = myTransform.FindChild("Graphics/BackLight");
		if(goBackLightTransform != null)
		{
			goBackLight = goBackLightTransform.gameObject;
		}
		
		// When several cameras are tagged CustomCamera, the last one in the list is kept.
		for(int i=0;i<Camera.allCameras.Length;i++)
		{
			if(Camera.allCameras[i].gameObject.tag == "CustomCamera")
			{
				lookTarget = Camera.allCameras[i].transform;
			}
		}
		
		Inited = true;
		
	}
	// Update is called once per frame
	void Update () 
	{
		if(!Inited)
		{
			return;	
		}
		if(gValue.fRecordView)
		{
			return;
		}
		
		if(gValue.fRecordViewStarted)
		{
			return;
		}
		
		if(gValue.MoveVehicleReady)
		{
			// gValue.MovedTime serves both as elapsed time for the speed and as the step time for
			// the move.
			CalcAndMoveVehicle(gValue.MovedTime);
		}
	}
	void CalcAndMoveVehicle(float movedtime)
	{
		fBackLight = false;
		// In stop mode only visibility follows TempPos, and the vehicle neither moves nor turns.
		if(gValue.fStopMode)
		{
			if(TempInfo.localScale.x ==0)
    		{
    			if(goGraphics.activeSelf)
      			 {
        			 goGraphics.SetActive(false);
       			 }
   			 }
   			 else
    		{
    			if(goGraphics.activeSelf == false)
       			 {
       				 goGraphics.SetActive(true);
       			 }
   			 }
   			 return;
		}	
		
		
		float weightacceration = 0f;
		float initvelocity = 0f;
		float startangle = myTransform.eulerAngles.y;
		
		//check velocity
		//커브 시작 하거나 도달 하거나 했는지 확인
		Vector3 TargetPos = new Vector3(TempInfo.localPosition.x,0, TempInfo.localPosition.z);
		// Both positions have y zeroed, so all comparisons happen on the ground plane.
		Vector3 MyPos = new Vector3(myTransform.position.x,0, myTransform.position.z);
		
		if(MyPos == TargetPos)
		{
			fBackLight = true;
			CurVelocity_s = 0f;
		}
		else if(TempInfo.localPosition == new Vector3(0f,0f,0f))
		{
			// A zero TempPos means there is no override, so the vehicle drives toward EndPos.
			Vector3 startpos = new Vector3(myTransform.position.x,0, myTransform.position.z);
			
			float endscale = EndInfo.localScale.x;
			Vector3 endpos = EndInfo.localPosition;
			float endposY = endpos.y;
			endpos.y = 0;
			
			int endposnum = (int)EndInfo.localScale.z;
			
			// The EndPos yaw is the heading to turn toward and is also used to steer the front
			// wheels.
			startangle = EndInfo.localEulerAngles.y;
			
			// Example: scale.y of 1 gives a factor of 0 and no turning, and 2 gives the full rate.
			// The value is written back as oldscale+1, so it stays the same.
			int oldscale = (int)EndInfo.localScale.y - 1;
			
			float totaltime = 0f;
			float weightangleV = 0;
			
			//도착 했을 경우 다음으로 넘어가기
			if(startpos == endpos)
			{
				fBackLight = true;
  				gVehicleManager.MoveNext(this.gameObject, endposnum, CurVelocity_s, VehicleNo);				
			}
			else
			{
				float distance = Mathf.Sqrt((startpos.x-endpos.x)*(startpos.x-endpos.x) + (startpos.z-endpos.z)*(startpos.z-endpos.z));							
				
				// A zero speed sum would divide by zero, so this frame is skipped, leaving
				// position and visibility unchanged.
				if((endposY + endscale) == 0)
				{
					return;
				}
				// Time to cover the distance at the average of start and target speed. Example: 50
				// units at 36 km/h going to 0 gives 2*50/10 = 10 s, so the acceleration is -10/10
				// = -1 and the speed is 10 - t.
				totaltime = 2 * distance / GetSecondSpeed(endposY + endscale);
				
				if(totaltime == 0f)
				{
					fBackLight = true;
					CurVelocity_s = 0f;
				}
				else
				{
					weightacceration = GetSecondSpeed(endposY - endscale) / totaltime;
					initvelocity = GetSecondSpeed(endscale);
				
					TempCalcInfo.position = new Vector3(0f, 0f, 0f);
					TempCalcInfo.eulerAngles = new Vector3(0f, startangle, 0f);
				
					// Vector3.Angle is unsigned (0 to 180), so the turn direction comes only from
					// the sign of oldscale.
					float targetAngle = Vector3.Angle(myTransform.forward, TempCalcInfo.forward);
					weightangleV = targetAngle / totaltime; 
					weightangleV *= oldscale;
				
					CurVelocity_s = weightacceration * movedtime + initvelocity;
					
					if(CurVelocity_s > GetSecondSpeed(endposY))
					{
						fBackLight = true;
					}
				
					Vector3 curmove = moveOffset(startpos, endpos, CurVelocity_s, movedtime);
					myTransform.position = new Vector3(myTransform.position.x + curmove.x, 0f, myTransform.position.z + curmove.z);
				
					float curangle = weightangleV * movedtime;
					myTransform.eulerAngles = new Vector3(0f, myTransform.eulerAngles.y + curangle, 0f);
				
					// Stores the new speed in km/h so that the next frame's plan starts from it.
					EndInfo.localScale = new Vector3(GetHourSpeed( CurVelocity_s), oldscale+1, endposnum);	
					
					CheckAndMoveNext(startpos, endpos, endposnum);
				}				
			}						
		}
		else
		{		
			// The override target has no turning and no MoveNext; only the speed stored in EndPos
			// is updated.
			Vector3 startpos = new Vector3(myTransform.position.x,0, myTransform.position.z);
			
			float endscale = EndInfo.localScale.x;
			Vector3 endpos = TempInfo.localPosition;
			
			float endposY = endpos.y;
			endpos.y = 0;
			
			float totaltime = 0f;
			
			if(startpos == endpos)
			{
				fBackLight = true;
				
				CurVelocity_s = 0f;
			}
			else
			{
				float distance = Mathf.Sqrt((startpos.x-endpos.x)*(startpos.x-endpos.x) + (startpos.z-endpos.z)*(startpos.z-endpos.z));							
				
				if((endposY + endscale) == 0)
				{
					return;
				}
				
				totaltime = 2 * distance / GetSecondSpeed(endposY + endscale);
				
				if(totaltime == 0f)
				{
					fBackLight = true;
					CurVelocity_s = 0f;
				}
				else
				{
					weightacceration = GetSecondSpeed(endposY - endscale) / totaltime;
					initvelocity = GetSecondSpeed(endscale);
				
					CurVelocity_s = weightacceration * movedtime + initvelocity;
					
					if(CurVelocity_s > GetSecondSpeed(endposY))
					{
						fBackLight = true;
					}
				
					Vector3 curmove = moveOffset(startpos, endpos, CurVelocity_s, movedtime);
				
					myTransform.position = new Vector3(myTransform.position.x + curmove.x, 0f, myTransform.position.z + curmove.z);
				
					Vector3 LocalInfo = EndInfo.localScale;
					LocalInfo.x = GetHourSpeed(CurVelocity_s);
					EndInfo.localScale = LocalInfo;	
				}				
			}
		}
		
		// Hidden vehicles skip the wheel and back-light updates.
		if(TempInfo.localScale.x ==0)
    	{
    		if(goGraphics.activeSelf)
       		 {
        		 goGraphics.SetActive(false);
       		 }
   		 }
   		 else
    	{
    		if(goGraphics.activeSelf == false)
       		 {
       		 	goGraphics.SetActive(true);
       		 }
	    	Wheel_FL.eulerAngles = new Vector3(0f, startangle, 0f);
	    	Wheel_FR.eulerAngles = new Vector3(0f, startangle, 0f);
	    	// Example: 10 per second with radius 0.5 gives 10*60/(2π*0.5) ≈ 191, which is applied
	    	// as degrees times deltaTime.
	    	curRpm = GetRPM_s(wheelRadius, CurVelocity_s);
	    	Wheel_FL_Mesh.Rotate(curRpm * Time.deltaTime, 0f, 0f);
	    	Wheel_FR_Mesh.Rotate(curRpm * Time.deltaTime, 0f, 0f);
	    	Wheel_BL_Mesh.Rotate(curRpm * Time.deltaTime, 0f, 0f);
	    	Wheel_BR_Mesh.Rotate(curRpm * Time.deltaTime, 0f, 0f);
	    	
	    	if(goBackLight != null)
	    	{
	    		if(fBackLight)
	    		{
	    			if(goBackLight.activeSelf == false)
	       		 	{
	       		 		goBackLight.gameObject.SetActive(true);
	       		 	}
	    		}
	   		 	else
	    		{
	    			if(goBackLight.activeSelf)
	       			 {
	       		 		goBackLight.gameObject.SetActive(false);
	       			 }
	   			 }
	    	}
   		 }
	}
	
	//checkandMoveNext
	public void CheckAndMoveNext(Vector3 startpos, Vector3 endpos, int endposnum)
	{
		// startpos is the position before this frame's move, so the overshoot test compares it
		// with the position after the move.
		if(!ReachTarget(startpos, endpos))
        {
        	return;
        }	
  		gVehicleManager.MoveNext(this.gameObject, endposnum, CurVelocity_s, VehicleNo);
	}
	
	//Check Reach?
	public bool ReachTarget(Vector3 startpos, Vector3 endpos)
	{
		// Reached when the remaining direction is zero, or points more than 90° away from the
		// original direction (overshot), or when nearly stopped within 0.01. Example: going from
		// (0,0,0) to (10,0,0) and now at (10.2,0,0), the remaining direction is (-1,0,0), which is
		// 180° off, so this returns true.
		Vector3 firstTargetDir;
		Vector3 secondTargetDir;
		
		firstTargetDir = new Vector3();
		firstTargetDir = (endpos-startpos);
		firstTargetDir.Normalize();
		
		secondTargetDir = new Vector3();
		secondTargetDir = (endpos-myTransform.position);
		secondTargetDir.Normalize();
		
		// Vector3.Normalize leaves a near-zero vector as zero, so standing on the target gives x
		// and z of 0.
		if(secondTargetDir.x == 0f && secondTargetDir.z == 0f)
		{
			return true;
		}
		
		if(Vector3.Angle(firstTargetDir, secondTargetDir)>90)
		{
			return true;
		}
		
		if(CurVelocity_s < 0.001f)
		{
			float offsetlength = 0f;
			offsetlength = Mathf.Sqrt((myTransform.position.x-endpos.x)*(myTransform.position.x-endpos.x) + (myTransform.position.z-endpos.z)*(myTransform.position.z-endpos.z));
			if(offsetlength < 0.01f)
			{
				return true;
			}
		}
		return false;
		
	}
	//get offset position
	Vector3 moveOffset(Vector3 start, Vector3 target, float V_s, float movedtime)
	{
		// If start equals target, the normalized direction is zero and no move happens.
		Vector3 result = new Vector3(0,0,0);
		
		float newdistance = V_s * movedtime;
		
		result = target - start;
		result.Normalize();
		
		result *= newdistance;
		
		return result;
		
	}
	public float GetRPM_s(float radius, float v_s)  {return v_s * 60f/(2f * Mathf.PI * radius);}
	/// <summary>
	/// Example: 36 km/h converts to 10 per second, and GetSecondSpeed converts it back.
	/// </summary>
	float GetHourSpeed(float secondspeed) { return secondspeed * 3.6f; }
    float GetSecondSpeed(float hourspeed) { return hourspeed / 3.6f;   }
}
