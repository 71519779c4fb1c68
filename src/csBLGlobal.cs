/*
 * Holds the level's shared state: saved user data, speed and steering limits, score values, and
 * the finger ids that keep each touch control owned by one finger. Start loads the save, unpacks
 * the stored score into ResultScore and ScoreSpeed and estimates AllDist and AllTime from them,
 * sets the fields the sibling controllers read, then calls their InitStart methods. Update saves
 * every 30 seconds and marks the level done once black marks, reserve points and health are all
 * spent; DownHealth and ResetBus cut health, and ResetUserData pays negative health back from
 * black marks and reserve points.
 */
using UnityEngine;
using System;
using System.Globalization;

public class csBLGlobal : MonoBehaviour {

	public Transform SndCrashGO;
	
	public bool fControllLeft;
	
	public float MaxSpeed_h;
	public float MaxSpeed_s;
	public float MaxBackSpeed_s;
	public float MaxSteer;
	public int MaxTorque;
	public int MaxBrake;
	public float AutoBrake;
	
	public float curSpeed_s;
	public float curSpeed_h;
	public float curHandleSteer;
	public float curWheelSteer;
	public bool curBackLight;
	public float curRpm;
	
	
	public bool fBackView;
	public bool fForwardView;
	public bool fIsForward;
	public float Motor;
	public float Brake;

	public Rect SteerRectL;
	public Rect SteerRectR;
	public float SteerSize;
	
	public Vector2 HandleCenterPosL;
	public Vector2 HandleCenterPosR;
	
	public Vector2 VirtHandleCenterPosL;
	public Vector2 VirtHandleCenterPosR;
	
	public Vector2 RealHandleCenterPosL;
	public Vector2 RealHandleCenterPosR;

	public int MotorId;
	/// <summary>
	/// Control ids hold a touch fingerId while a finger owns that control and -1 while it is free;
	/// csBLDirectController's mouse path uses 0.
	/// </summary>
	public int DirectionId;
	public int HandleId;
	public int TopViewId;
	
	public string MainBusName;

	public float AllTime;
	public float AllDist;
	public bool fScoreUp;

	public int VehicleCount;

	public int constMaxVehicleCount = 20;
	
	public float constCollW = 0.0075007495f;
	public float constBrakeW = 0.00150015f;
	public float constMaxHardBraking = 0.07f;
	public float constMaxLevelPassScore = 100;
	
	public float constAccidentCause = 1;
	public float constBusWeight = 0.2f;
	
	public float ResultScore;
	public float ScoreSpeed;
	
	public bool groundedFL = false;
	public bool groundedFR = false;
	public bool groundedBL = false;
	public bool groundedBR = false;

	public string groundtypeFL = string.Empty;
	public string groundtypeFR = string.Empty;
	public string groundtypeBL = string.Empty;
	public string groundtypeBR = string.Empty;

///////////////////////////////////////////////////////////////////////////
	public csUserData UserData = new csUserData();

	public csBLMapManager gMapManager;
	public csBLVehicleManager gVehicleManager;
	public csBLCamera gCamera;
	public csBLMotorController gMotorController;
	public csBLEngineController gEngineController;
	public csBLDirectController gDirectController;
	public csBLBusMove gBusMove;
	public csBLHandleController gHandleController;
	public csBLScore gScore;
	public csBLSound gSound;
	public csBloodController gBlood;

	public bool fStopMode;

	public bool fBonousLevelDone = false;

	/// <summary>
	/// Seconds between automatic saves in Update.
	/// </summary>
	private float savingMaxTime = 30f;
	private float savingTime = 0f;

	private bool fAdmobShowed = false;
	private float admobingTime = 0f;

	// Use this for initialization
	void Start () {
		LoadData();

		if(UserData.CurrentScore > 0){
			string sScore = UserData.CurrentScore.ToString(CultureInfo.InvariantCulture);
			string[] sScores;
			
			// The saved score packs two numbers into one, "result.speed" with three speed digits;
			// e.g. 1234.056 gives ResultScore 1234 and ScoreSpeed 56, and 1234.05 gives 50.
			sScores = sScore.Split('.');
			string sResult = sScores[0];
			
			if(!float.TryParse(sResult, out ResultScore)){
				ResultScore = 0;
			}
			
			string sScoreSpeed = "0";
			
			if(sScores.Length >= 2){
				sScoreSpeed = sScores[1].PadRight(3, '0');		
			}
			
			if(!float.TryParse(sScoreSpeed, out ScoreSpeed)){
				ScoreSpeed = 0;
			}
			
			float resScore = ResultScore;
			
			// With constBusWeight at 0.2, a saved 1200 gives 1000 here.
			if(UserData.BusType == 1) resScore *= (1/(1+constBusWeight));
			
			// csBLScore multiplies the score by Licence + 1, so that is what is divided back out. A
			// zero ScoreSpeed cannot be divided out, so distance and time then stay at zero.
			if(ScoreSpeed > 0){
				// E.g. resScore 1000, ScoreSpeed 60, Licence 0: AllDist = 180000 / 0.06 = 3000000
				// and AllTime = 3000000 / 60 * 3.6 = 180000.
				AllDist = resScore * 180f / (0.001f * ScoreSpeed * (UserData.Licence+1));
				AllTime = AllDist / ScoreSpeed * 3.6f;
			}

		}else{
			// With no saved score the reserve starts from the full Score and all totals restart at
			// zero.
			UserData.RemainScore = UserData.Score;
			ResultScore = 0;
			ScoreSpeed = 0;
			AllDist = 0;
			AllTime = 0;
		}
		
		
		// These overwrite any inspector values; constAccidentCause becomes 0.1, not the field's
		// initial 1.
		constCollW = 0.0075007495f;
		constAccidentCause = 0.1f;
		constMaxVehicleCount = 20;
		
		gMapManager = GetComponent<csBLMapManager>();
		gVehicleManager = GetComponent<csBLVehicleManager>();
		gCamera = GetComponent<csBLCamera>();
		gMotorController = GetComponent<csBLMotorController>();
		gEngineController = GetComponent<csBLEngineController>();
		gDirectController = GetComponent<csBLDirectController>();
		gBusMove = GetComponent<csBLBusMove>();
		gHandleController = GetComponent<csBLHandleController>();
		gScore = GetComponent<csBLScore>();
		gSound = GetComponent<csBLSound>();
		gBlood = GetComponent<csBloodController>();

		fControllLeft = false;
	
		fForwardView = true;
		MaxSteer = 45;

		MaxTorque = 15;

		MaxBrake = 50;

		MaxSpeed_h = 350;
		// 350 km/h is about 97.2 m/s; reversing is capped at a third of that, about 32.4 m/s.
		MaxSpeed_s = MaxSpeed_h*1000/3600.0f;
		MaxBackSpeed_s = MaxSpeed_s/3.0f;

		AutoBrake = 0.2f;

		fForwardView = true;
		fIsForward = true;
		
		// Screen.width/2 and Screen.width/20 are integer divisions; on a 1280-wide screen the
		// centers sit at x 704 and 576, 82% of the way down in GUI coordinates.
		RealHandleCenterPosL = new Vector2(Screen.width/2 + Screen.width/20, Screen.height*0.82f);
		RealHandleCenterPosR = new Vector2(Screen.width/2 - Screen.width/20, Screen.height*0.82f);

		VirtHandleCenterPosL = new Vector2(Screen.width/2 + Screen.width/20, Screen.height*0.6f);
		VirtHandleCenterPosR = new Vector2(Screen.width/2 - Screen.width/20, Screen.height*0.6f);
		
		HandleCenterPosL = RealHandleCenterPosL;
		HandleCenterPosR = RealHandleCenterPosR;

		SteerSize = 200.0f;
		SteerRectL = new Rect(Screen.width*0.2f, Screen.height*0.6f, Screen.width*0.7f, Screen.height*0.4f);
		SteerRectR = new Rect(Screen.width*0.1f, Screen.height*0.6f, Screen.width*0.7f, Screen.height*0.4f);

		HandleId = -1;
		MotorId = -1;
		DirectionId = -1;
		TopViewId = -1;

		MainBusName = "MainBus1";
		
		fStopMode = false;

		// The fields above must be set before these calls, since csBLDirectController reads
		// fControllLeft and csBLHandleController reads HandleCenterPos and SteerRect in their
		// InitStart.
		gCamera.InitStart();
		gMotorController.InitStart();
		gEngineController.InitStart();
		gDirectController.InitStart();
		gMapManager.InitStart();
		gHandleController.InitStart();
		gVehicleManager.InitStart();
		gScore.InitStart();
		gBlood.InitStart();
		gBusMove.InitStart();

		fBonousLevelDone = false;

		savingTime = 0;

		// Banner hide
		MyAdMobManager.HideBanner();

		if (GoogleAnalytics.instance) {
  			GoogleAnalytics.instance.LogScreen("Bonus Level");
		}
	}
	
	void FixedUpdate(){
		// Converts m/s to km/h at each physics step, e.g. 25 m/s to 90 km/h.
		curSpeed_h = curSpeed_s*3600/1000;
	}
	
	// Update is called once per frame
	void Update () {

		// AdTime keeps counting even after the level is done.
		ConstValue.AdTime += Time.deltaTime;

		// Once done, every later frame saves and requests the done scene, skipping the checks
		// below.
		if(fBonousLevelDone){
			ExistLevelWithDone();
			return;
		}
		
		savingTime += Time.deltaTime;
		if(savingTime >= savingMaxTime){
			// Negative health is settled before the periodic save.
			ResetUserData();
			savingTime = 0;
			SaveData();
		}
		
		// The level ends only when all three run out: five black marks, no reserve points and no
		// health left.
		if(UserData.BlackMarks < 5) return;
		
		if(UserData.RemainScore > 0) return;
		
		if(UserData.Health > 0) return;
		
		fBonousLevelDone = true;
	}

	public void DownHealth(float down){
		UserData.Health -= down;
		ResetUserData();
	}

	public void SpawnMainBus(){
		// Keeps the travelled z but recenters x and y, clears the rotation and puts the rigidbody
		// to sleep.
		transform.position = new Vector3(0, 0, transform.position.z);
		transform.eulerAngles = new Vector3(0,0,0);
		transform.rigidbody.Sleep();
	}

	public void SetBackView(){
		fBackView = true;
	}

	public void SetReturnView(){
		fBackView = false;
	}

	/// <summary>
	/// Returns -2 when a finger already owns the handle, -1 when this finger owns another control,
	/// else the fingerId; callers store the result, so -1 leaves the handle free.
	/// </summary>
	public int Reg_HandleId(int fingerId){
		if(HandleId >= 0){
			return -2;
		}
		
		if(fingerId == DirectionId){
			return -1;
		}

		if(fingerId == MotorId){
			return -1;
		}
		
		if(fingerId == TopViewId){
			return -1;
		}
		
		return fingerId;
	}

	/// <summary>
	/// Unlike the other Reg_ methods there is no -2 result for an owned control; only a match with
	/// one of the four stored ids gives -1.
	/// </summary>
	public int Reg_HeadViewId(int fingerId){
		if(fingerId == DirectionId){
			return -1;
		}
		
		if(fingerId == HandleId){
			return -1;
		}

		if(fingerId == MotorId){
			return -1;
		}
		
		if(fingerId == TopViewId){
			return -1;
		}
		
		return fingerId;
	}

	public int Reg_MotorId(int fingerId){
		if(MotorId >= 0){
			return -2;
		}
		
		if(fingerId == DirectionId){
			return -1;
		}

		if(fingerId == HandleId){
			return -1;
		}
		
		if(fingerId == TopViewId){
			return -1;
		}
		
		return fingerId;
	}

	public int Reg_DirectionId(int fingerId){
		if(DirectionId >= 0){
			return -2;
		}
		
		if(fingerId == HandleId){
			return -1;
		}

		if(fingerId == MotorId){
			return -1;
		}
		
		if(fingerId == TopViewId){
			return -1;
		}
		
		return fingerId;
	}

	public int Reg_TopViewId(int fingerId){
		if(TopViewId >= 0){
			return -2;
		}
		
		if(fingerId == HandleId){
			return -1;
		}

		if(fingerId == MotorId){
			return -1;
		}
		
		if(fingerId == DirectionId){
			return -1;
		}
		
		return fingerId;
	}
	
	public void LoadData(){
		csSaveLoad saveLoad = new csSaveLoad();
		UserData = saveLoad.LoadXML();

		if(!UserData.fValiable){
			// A save with fValiable unset sends the player to the Warning scene.
			Application.LoadLevel("Warning");
		}
	}

	public void SaveData(){
		// Fractional parts are dropped so the "result.speed" packing can be parsed back in Start;
		// the speed keeps three digits, so a trailing zero is not lost in the number.
		int intResult = (int)ResultScore;
		// E.g. ResultScore 1234.7 and ScoreSpeed 56.9 become "1234.056", stored as 1234.056.
		int intScoreSpeed = (int)ScoreSpeed;
		
		string ResultScoreSting = intResult.ToString();
		string ScoreSpeedSting = intScoreSpeed.ToString("000");
		
		string sScore = ResultScoreSting + "." + ScoreSpeedSting;
		
		// The invariant culture keeps '.' as the separator that Start splits on.
		if(!double.TryParse(sScore, NumberStyles.Float, CultureInfo.InvariantCulture, out UserData.CurrentScore)){
			UserData.CurrentScore = 0;
		}
		
		csSaveLoad saveLoad = new csSaveLoad();
		saveLoad.CreateXML(UserData);
	}
	
	public void ResetBus(){
		// A reset costs one health unit, which ResetUserData may cover at once, then moves the bus
		// back through SpawnMainBus.
		gBlood.HealthDown();
		UserData.Health -= 1;
		ResetUserData();
		
		SpawnMainBus();
	}
	
	/// <summary>
	/// Negative health first costs a black mark (up to five), then 100 reserve points per health
	/// unit; a reserve of 100 or less gives its share, e.g. 40 points adds 0.4 health.
	/// </summary>
	public void ResetUserData(){
		// One step per call: with Health -0.5, five black marks and 40 reserve points, health
		// becomes -0.1 and the reserve 0, and only the next call marks the level done.
		if(UserData.Health < 0f){
			if(UserData.BlackMarks < 5){
				UserData.BlackMarks += 1;
				UserData.Health += 1;
			}else{
				if(UserData.RemainScore > 100){
					UserData.RemainScore -= 100;
					UserData.Health += 1;
				}else if(UserData.RemainScore > 0){
					UserData.Health += UserData.RemainScore*0.01f;
					UserData.RemainScore = 0;
				}else{
					fBonousLevelDone = true;
				}
			}
		}
	}

	public void PauseLevel(){
		// Leaves without saving, unlike ExistLevelWithDone.
		Application.LoadLevel("SelectLevel");
	}

	public void ExistLevelWithDone(){
		SaveData();
  		Application.LoadLevel("BonousLevelDone");
	}
}
