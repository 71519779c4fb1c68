/*
 * Holds the shared state of the main level on the main bus and starts the level. Start loads the
 * save, sets the tuning and level constants, picks the level from the saved mark, collects the
 * sibling components and initialises them in order. Update counts ad time, records that the view
 * hints were seen, and moves the record camera during the replay. The Reg_ methods decide which
 * touch owns which control. FinishLevel saves the data, may show a full-screen ad and starts the
 * record view.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shared level state of the main level, on the main bus: bus tuning, finger ownership, level
/// constants, wheel scores and times, the record of the drive, and the end of the level.
/// </summary>
public class csGlobal : MonoBehaviour {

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

	public bool fTopView;
	public bool fHeadBackView;
	public bool fIsForward;
	public float Motor;
	public float Brake;

	public Rect SteerRectL;
	public Rect SteerRectR;

	public Vector2 HandleCenterPosL;
	public Vector2 HandleCenterPosR;

	public int MotorId;
	public int HandleId;
	public int TopViewId;
	public int HeadViewId;

	public int GameLevel;
	public int VehicleCount;
	public bool fStopMode;

	public bool MoveVehicleReady;
	public float MovedTime;

	public int constMapCount1;
	public int constPerCosCount1;
	public int constMaxVehicleCount;
	public int[] constLevelRoadingLimitTime;
	public int[] constLevelParkingLimitTime;

	public float constCollW;
	public float constBrakeW;
	public float constMaxHardBraking;
	public float constAccidentCause;
	public float constBusWeight;
	public float constMaxNormalCatchUpDist;
	public float constMinCatchUpDist;
	public float constMaxRoadScore;
	public float constMaxRoadBonousScore;
	public float constMaxParkScore;
	public float constMaxParkBonousScore;
	public float constMaxParkBonousDist;
	public float constMaxParkBonousAngle;

	public float WLFL_Score;
	public float WLFR_Score;
	public float WLBL_Score;
	public float WLBR_Score;

	public float RoadingTime;
	public float ParkingTime;

	public float RoadScore;
	public float RoadBonousScore;
	public float ParkScore;
	public float ParkBonousScore;
	public float LevelScore;

	public Transform MainParkPos;

	public bool groundedFL = false;
	public bool groundedFR = false;
	public bool groundedBL = false;
	public bool groundedBR = false;

	public string groundtypeFL = string.Empty;
	public string groundtypeFR = string.Empty;
	public string groundtypeBL = string.Empty;
	public string groundtypeBR = string.Empty;

	public bool fRecordView;
	public bool fRecordViewStarted;
	public bool fSuccessLevel;

	public ArrayList mainbusRecordArray = new ArrayList();
	public ArrayList vehicleRecordArray = new ArrayList();

///////////////////////////////////////////////////////////////////////////
	public csUserData UserData = new csUserData();

	public csMapManager gMapManager;
	public csVehicleManager gVehicleManager;
	public csScore gScore;
	public csSound gSound;
	public csHandleController gHandleController;
	public csMotorController gMotorController;
	public csHeadViewController gHeadViewController;
	public csBusMove gBusMove;
	public csBloodController gBlood;

	// Use this for initialization
	void Start () {
		// Must come first: GetEnableLevel below reads UserData.LevelMark. If the save is invalid,
		// the Warning level is requested, but Start still runs to the end.
		LoadData();

		constMapCount1 = 10;
		constPerCosCount1 = 1;
		constMaxVehicleCount = 5;
		VehicleCount = constMaxVehicleCount;
		// One entry per level, indexed by GameLevel; GetEnableLevel uses this length, so it must
		// be set before that call.
		constLevelRoadingLimitTime = new int[] {150, 140, 130};
		constLevelParkingLimitTime = new int[] {60, 50, 40};

		constCollW = 0.0075007495f;
		constBrakeW = 0.00150015f;
		constMaxHardBraking = 0.07f;
		constAccidentCause = 0.1f;
		constBusWeight = 0.2f;
		constMaxNormalCatchUpDist = 10;
		constMinCatchUpDist = 5;
		constMaxRoadScore = 100;
		constMaxRoadBonousScore = 50;
		constMaxParkScore = 100;
		constMaxParkBonousScore = 50;
		constMaxParkBonousDist = 2;
		constMaxParkBonousAngle = 10;

		GameLevel = GetEnableLevel();

		gMapManager = GetComponent<csMapManager>();
		gVehicleManager = GetComponent<csVehicleManager>();
		gScore = GetComponent<csScore>();
		gSound = GetComponent<csSound>();
		gHandleController = GetComponent<csHandleController>();
		gMotorController = GetComponent<csMotorController>();
		gHeadViewController = GetComponent<csHeadViewController>();
		gBusMove = GetComponent<csBusMove>();
		gBlood = GetComponent<csBloodController>();

		fControllLeft = false;

		MaxSteer = 45;
		MaxTorque = 15;
		MaxBrake = 50;

		MaxSpeed_h = 120;
		// 120 km/h × 1000 / 3600 gives about 33.3 m/s, and reverse is capped at a third of that,
		// about 11.1 m/s.
		MaxSpeed_s = MaxSpeed_h*1000/3600.0f;
		MaxBackSpeed_s = MaxSpeed_s/3.0f;

		AutoBrake = 0.2f;

		fIsForward = true;

		// Integer division: on 1280×720, L is at (640 + 64, 590.4) = (704, 590.4) and R at (576,
		// 590.4).
		HandleCenterPosL = new Vector2(Screen.width/2 + Screen.width/20, Screen.height*0.82f);
		HandleCenterPosR = new Vector2(Screen.width/2 - Screen.width/20, Screen.height*0.82f);

		// On 1280×720 both rects are 896×288 at y 432; L starts at x 256, R at x 128.
		SteerRectL = new Rect(Screen.width*0.2f, Screen.height*0.6f, Screen.width*0.7f, Screen.height*0.4f);
		SteerRectR = new Rect(Screen.width*0.1f, Screen.height*0.6f, Screen.width*0.7f, Screen.height*0.4f);

		// -1 means no finger owns that control.
		HandleId = -1;
		MotorId = -1;
		TopViewId = -1;
		HeadViewId = -1;

		// The map comes first: it lays the route, creates the traffic and the route targets that
		// the score reads.
		gMapManager.InitStart();
		gScore.InitStart();
		gHandleController.InitStart();
		gMotorController.InitStart();
		gHeadViewController.InitStart();
		gBusMove.InitStart();
		gBlood.InitStart();

		// Banner hide
		MyAdMobManager.HideBanner();

		if (GoogleAnalytics.instance) {
			GoogleAnalytics.instance.LogScreen("Level " + (GameLevel+1).ToString());
		}
	}

	void FixedUpdate(){
		// Converts m/s to km/h: 10 m/s gives 36.
		curSpeed_h = curSpeed_s*3600/1000;
	}

	// Update is called once per frame
	void Update () {
		// Static, so it keeps counting across levels; it is reset only when FinishLevel shows an
		// ad.
		ConstValue.AdTime += Time.deltaTime;

		if(fTopView) ConstValue.fTopShowed = true;
		if(fHeadBackView) ConstValue.fBackShowed = true;

		if(fRecordView){
			GameObject[] cams = GameObject.FindGameObjectsWithTag("CustomCamera");
			if(cams.Length > 0){
				// Every frame of the record view puts the first CustomCamera at the map's
				// record-camera position.
				cams[0].transform.position = gMapManager.GetRecordCameraPosition();
			}
		}
	}

	/// <summary>
	/// The highest level the saved marks open, within the levels that have limits.
	/// </summary>
	public int GetEnableLevel(){
		int last = constLevelRoadingLimitTime.Length - 1;
		// With three limit entries, a LevelMark of 5 gives level 2; a smaller mark, including a
		// negative one, is returned unchanged.
		if(UserData.LevelMark > last) return last;
		return UserData.LevelMark;
	}

	public bool NoAccident(){
		// The drive counts as an accident once health reaches 0 or below, or the black marks reach
		// 5.
		if(UserData.Health <= 0) return false;
		if(UserData.BlackMarks >= 5) return false;
		return true;
	}

	public void HealthDown(float down){
		// No lower bound is applied, so Health can go below zero.
		UserData.Health -= down;
	}

	public void PlayCrashSound(){
		SndCrashGO.audio.Play();
	}

	public void StopScore(){
		gScore.fStopScore = true;
	}

	public void FinishedSuccessLevel(){
		UserData.Score += LevelScore;
		// Opens the next level only when this one was the highest open: at level 1 with mark 1 the
		// mark becomes 2, while a mark of 3 stays 3.
		if(UserData.LevelMark <= GameLevel) UserData.LevelMark = GameLevel + 1;
		FinishLevel(true);
	}

	public void FinishedFailedLevel(){
		FinishLevel(false);
	}

	public void FinishedAccidentLevel(){
		FinishLevel(false);
	}

	/// <summary>
	/// Saves, shows a full-screen ad once its interval has passed, and turns on the record view,
	/// which shows the results and replays the drive.
	/// </summary>
	private void FinishLevel(bool success){
		fSuccessLevel = success;
		// Saves before the ad and the replay, so the new score and mark are stored even if the
		// player never reaches the exit.
		SaveData();

		// With a 180 s interval, an ad shows once 180 s of play have added up, counted across
		// levels; the counter is raised before the show.
		if(ConstValue.AdTime >= ConstValue.ADFullInterval){
			ConstValue.AdTime = 0;
			ConstValue.ADFullShowTimes++;
			MyAdMobManager.ShowInterstital();
		}

		fRecordView = true;
		RecordViewStart();
	}

	public void RecordViewStart(){
		fRecordViewStarted = true;
		// The replay reuses the vehicles and score from the recorded arrays and turns the sounds
		// back on.
		gVehicleManager.InitRecordVehicles();
		gScore.InitRecordStart();
		gSound.fSoundOff = false;
		gScore.fSoundOff = false;
	}

	/// <summary>
	/// Returns -2 when the wheel already has a finger, -1 when this finger owns another control,
	/// and otherwise the finger id for the caller to store.
	/// </summary>
	public int Reg_HandleId(int fingerId){
		if(HandleId >= 0){
			return -2;
		}

		if(fingerId == MotorId){
			return -1;
		}

		if(fingerId == TopViewId){
			return -1;
		}

		if(fingerId == HeadViewId){
			return -1;
		}

		return fingerId;
	}

	/// <summary>
	/// Unlike the other three methods, this one has no -2 case, so it never reports its control as
	/// already taken.
	/// </summary>
	public int Reg_HeadViewId(int fingerId){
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

		if(fingerId == HandleId){
			return -1;
		}

		if(fingerId == TopViewId){
			return -1;
		}

		if(fingerId == HeadViewId){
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

		if(fingerId == HeadViewId){
			return -1;
		}

		return fingerId;
	}

	public void LoadData(){
		csSaveLoad saveLoad = new csSaveLoad();
		UserData = saveLoad.LoadXML();

		if(!UserData.fValiable){
			Application.LoadLevel("Warning");
		}
	}

	public void SaveData(){
		csSaveLoad saveLoad = new csSaveLoad();
		saveLoad.CreateXML(UserData);
	}

	public void ExistLevel(){
		// Leaves without saving; only FinishLevel writes the save.
		Application.LoadLevel("SelectLevel");
	}
}
