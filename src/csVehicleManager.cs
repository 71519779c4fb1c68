using UnityEngine;
using System.Collections;

// 거리를 계산해서 화면에 보이면 그려지고 아니면 꺼진다.

public class csVehicleManager : MonoBehaviour {
	/// <summary>
	/// csGlobal on this same GameObject; it carries the mode flags, the two record arrays and the
	/// values written here such as MovedTime and the ground flags.
	/// </summary>
	private csGlobal gValue;
	private csSound gSound;
	private csScore gScore;
	/// <summary>
	/// How many cars and, separately, how many buses exist; every per-vehicle list and loop here
	/// uses this one count, taken from gValue.constMaxVehicleCount.
	/// </summary>
	private int vehicleCount;

	/// <summary>
	/// Waypoints in ascending order of the integer in their localScale.z, filled by CreateVehicles;
	/// MoveNext indexes it by waypoint number, which matches the list index only when the numbers
	/// run from 0 without gaps.
	/// </summary>
	private ArrayList CarPosList = new ArrayList(); // 칼라코드가 1인 CarPos 목록
	/// <summary>
	/// Bus counterpart of CarPosList, built the same way from BusPos-tagged objects.
	/// </summary>
	private ArrayList BusPosList = new ArrayList(); // 칼라코드가 1인 BusPos 목록

	// 자동차 탐색 객체의 자동차 넘버
	private ArrayList CarPosNumList = new ArrayList();
	// 버스 탐색 객체의 자동차 넘버
	private ArrayList BusPosNumList = new ArrayList();

	// 자동차 시작가능한 위치 넘버
	private ArrayList EnableCarSpwanPosNumList = new ArrayList();
	// 버스 시작가능한 위치 넘버
	private ArrayList EnableBusSpwanPosNumList = new ArrayList();

	// 자동차 로딩하는 종류 넘버
	private ArrayList CarTypeNumList = new ArrayList();
	// 버스 로딩하는 종류 넘버
	private ArrayList BusTypeNumList = new ArrayList();

	// 자동차 객체 리스트
	private ArrayList CarObjList = new ArrayList();
	// 버스 객체 리스트
	private ArrayList BusObjList = new ArrayList();

	/// <summary>
	/// Forward probe instantiated from CollitionRect/ForwardRect; the spacing passes move it to a
	/// vehicle's CollFLPos and use its children to express other positions in that vehicle's frame.
	/// </summary>
	private Transform tempFRect;
	
	// 찾기를 위한 타겟위치
	private Transform usedTempT;
	/// <summary>
	/// Targets 1 to 6 receive the FL, FR, BL, BR, CF and CB markers of the vehicle being tested as
	/// a leader.
	/// </summary>
	private Transform targetpos1;
	private Transform targetpos2;
	private Transform targetpos3;
	private Transform targetpos4;
	private Transform targetpos5;
	private Transform targetpos6;
	/// <summary>
	/// realtargetpos takes the tested leader's pivot; calctargetpos is where the follow point is
	/// built before being read back in world space.
	/// </summary>
	private Transform realtargetpos;
	private Transform calctargetpos;
	private float wheelRadius = 0.5f;

	private float movetimes = 0f;
	private float gMoveTimes = 0f;

	private bool CalcEnded = true;
	/// <summary>
	/// Set once CreateVehicles has built the vehicles; until then Update and LateUpdate do nothing.
	/// </summary>
	private bool VehiclesCreated = false;
	/// <summary>
	/// Cleared at the start of both init methods and set at their end, so the per-frame passes skip
	/// vehicles that are only partly placed.
	/// </summary>
	private bool VehiclesInited = false;
	/// <summary>
	/// Flipped every Update so cars and buses take turns being spaced.
	/// </summary>
	private bool fCalcOrder = false;

	/// <summary>
	/// Next index into gValue.mainbusRecordArray during playback; it stops at the last record.
	/// </summary>
	private int curMainDataNum = 0;

	/// <summary>
	/// Vehicle record index taken from the current main bus record; -1 means nothing has been shown
	/// yet.
	/// </summary>
	private int curDataNum = -1;
	/// <summary>
	/// Record index shown on the previous playback step; DisplayVehicles returns early when
	/// curDataNum equals it.
	/// </summary>
	private int prevDataNum = -1;

	/// <summary>
	/// Replaced with a new list each LateUpdate and appended to by the recording branch of
	/// FixedUpdate.
	/// </summary>
	private ArrayList curMainDataList; // 메인차량의 녹화를 위한 전역 리스트 변수
	private csVehicleRecordData curData;

	/// <summary>
	/// Index into CarObjList of the car closest to the main bus in the XZ plane, set by
	/// CheckCarsCollision and used by LateUpdate as the centre of the five recorded cars.
	/// </summary>
	private int minNearCarNum = 0; // 메인과 가장 가까운 앞 뒤차의 숫자
	/// <summary>
	/// Same for buses, set by CheckBusesCollision.
	/// </summary>
	private int minNearBusNum = 0; // 메인과 가장 가까운 앞 뒤차의 숫자

	/// <summary>
	/// First object tagged MainBus found by CreateVehicles; the init methods, both spacing passes
	/// and FixedUpdate dereference it.
	/// </summary>
	private GameObject MainBusGO; // 메인버스의 객체

	/// <summary>
	/// Main bus wheel colliders, used only for ground probing during playback.
	/// </summary>
	WheelCollider FL_Wheel;
	WheelCollider FR_Wheel;
	WheelCollider BL_Wheel;
	WheelCollider BR_Wheel;

	/// <summary>
	/// Front wheel collider transforms, yawed to show the recorded steering.
	/// </summary>
	Transform FL_Pos;
	Transform FR_Pos;

	/// <summary>
	/// Wheel meshes spun by the recorded rpm and moved to the ground contact point.
	/// </summary>
	Transform FL_Mesh;
	Transform FR_Mesh;
	Transform BL_Mesh;
	Transform BR_Mesh;

	// 3축 방향을 고려한 Mesh의 정상위치
	Transform FL_Abs_Pos;
	/// <summary>
	/// Rest positions the meshes return to when a wheel has no ground hit.
	/// </summary>
	Transform FR_Abs_Pos;
	Transform BL_Abs_Pos;
	Transform BR_Abs_Pos;

	/// <summary>
	/// Four main bus rear lights, switched together from the recorded back-light flag.
	/// </summary>
	GameObject BackLightL1;
	GameObject BackLightL2;
	GameObject BackLightR1;
	GameObject BackLightR2;

	// Use this for initialization
	void Start () {
		// Caches the sibling components and the vehicle count; CreateVehicles and InitVehicles
		// fetch them again themselves.
		gValue = GetComponent<csGlobal>();
		gSound = GetComponent<csSound>();
		gScore = GetComponent<csScore>();
        vehicleCount = gValue.constMaxVehicleCount;
	}

	// PlayMode
	// 씬5에서 MainBus 만들어진 다음 실행하도록 InitScore()에서 불리워져서 실행되어진다. 
	public void InitVehicles(){
		// Places every car and bus on its assigned spawn waypoint and aims its EndPos child at the
		// following waypoint, then caches the main bus wheel and light parts and rewinds the
		// playback counters. CreateVehicles must have filled the object and position lists and
		// found MainBusGO first; it calls this at its end.
		gValue = GetComponent<csGlobal>();
		gSound = GetComponent<csSound>();
		gScore = GetComponent<csScore>();

		VehiclesInited = false;

		// Declared outside the vehicle loop, so if a vehicle's waypoints are not found it keeps
		// the previous vehicle's height and next-waypoint value; 100 and 0 apply only before any
		// match.
		float ypos = 100f;
		float zpos = 0f;
		GameObject[] CarPosGOs = GameObject.FindGameObjectsWithTag("CarPos");
		GameObject[] BusPosGOs = GameObject.FindGameObjectsWithTag("BusPos");
		// Car i and bus i share list index i, so both object lists and both position-number lists
		// need vehicleCount entries.
		for(int i=0; i<vehicleCount; i++){
			// CarObj
			GameObject tempCarObj = (GameObject)CarObjList[i];
			tempCarObj.GetComponent<csVehicleMove1>().InitStart(i);
			// 차량 초기 시작 위치
			int posnum = (int)CarPosNumList[i];
			// 시작위치를 찾는다.
			foreach(GameObject obj in CarPosGOs){
				// The waypoint number is the truncated localScale.z. The vehicle is set on that
				// waypoint at ground height 0 and turned only about y; the waypoint's own world y
				// is kept in ypos.
				if((int)obj.transform.localScale.z==posnum){
					tempCarObj.transform.position =
						new Vector3(obj.transform.position.x, 0f, obj.transform.position.z);
					tempCarObj.transform.eulerAngles =
						new Vector3(0f, obj.transform.eulerAngles.y, 0f);
					ypos = obj.transform.position.y;
				}
				// The next-numbered waypoint becomes the target: its world position and rotation
				// go into EndPos's local fields, which the rest of the class reads back as world
				// values, and its localScale.y is kept in zpos. For the highest-numbered waypoint
				// there is no match and EndPos keeps its current pose.
				if((int)obj.transform.localScale.z==posnum+1){
					tempCarObj.transform.FindChild("EndPos").localPosition =
						obj.transform.position;
					tempCarObj.transform.FindChild("EndPos").localEulerAngles =
						obj.transform.eulerAngles;
					zpos = obj.transform.localScale.y;
				}
				// EndPos.localScale carries data, not size: x is the spawn waypoint's height here
				// (MoveNext later writes speed in km/h into it), y is the next waypoint's scale.y
				// that the spacing passes turn into stepCount, and z is the next waypoint number.
				// Example: spawn 6 at height 0.3 with waypoint 7 scaled y 2 gives (0.3, 2, 7).
				tempCarObj.transform.FindChild("EndPos").localScale =
					new Vector3(ypos, zpos, (float)(posnum+1));
				// Vehicles start hidden; in playback DisplayVehicles switches on only those named
				// in the current record.
				tempCarObj.transform.FindChild("Graphics").gameObject.SetActive(false);
			}

			// BusObj
			GameObject tempBusObj = (GameObject)BusObjList[i];
			// Buses repeat the car placement against the BusPos waypoints.
			tempBusObj.GetComponent<csVehicleMove1>().InitStart(i);
			// 버스 초기 시작 위치
			posnum = (int)BusPosNumList[i];
			// 시작위치를 찾는다.
			foreach(GameObject obj in BusPosGOs){
				if((int)obj.transform.localScale.z==posnum){
					tempBusObj.transform.position =
						new Vector3(obj.transform.position.x, 0f, obj.transform.position.z);
					tempBusObj.transform.eulerAngles =
						new Vector3(0f, obj.transform.eulerAngles.y, 0f);
					ypos = obj.transform.position.y;
				}
				if((int)obj.transform.localScale.z==(posnum+1)){
					tempBusObj.transform.FindChild("EndPos").localPosition =
						obj.transform.position;
					tempBusObj.transform.FindChild("EndPos").localEulerAngles =
						obj.transform.eulerAngles;
					zpos = obj.transform.localScale.y;
				}
				tempBusObj.transform.FindChild("EndPos").localScale =
					new Vector3(ypos, zpos, (float)(posnum+1));
				tempBusObj.transform.FindChild("Graphics").gameObject.SetActive(false);
			}
		}

		// Each path must exist under MainBusGO: FindChild returns null for a missing child and the
		// member access on it then throws.
		FL_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").collider as WheelCollider;
		FR_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").collider as WheelCollider;
		BL_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").collider as WheelCollider;
		BR_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").collider as WheelCollider;

		// These are the collider transforms themselves, which FixedUpdate yaws for steering.
		FL_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").transform;
		FR_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").transform;

		FL_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Mesh").transform;
		FR_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Mesh").transform;
		BL_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Mesh").transform;
		BR_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Mesh").transform;
		
		// The Wheel_*_Pos children give each mesh's resting position in world space, following the
		// bus's full orientation.
		FL_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Pos").transform;
		FR_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Pos").transform;
		BL_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Pos").transform;
		BR_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Pos").transform;

		BackLightL1 = MainBusGO.transform.FindChild("BackLightL1").gameObject;
		BackLightL2 = MainBusGO.transform.FindChild("BackLightL2").gameObject;
		BackLightR1 = MainBusGO.transform.FindChild("BackLightR1").gameObject;
		BackLightR2 = MainBusGO.transform.FindChild("BackLightR2").gameObject;
		
		// The flag is set only after every vehicle is placed. fCalcOrder false makes the next
		// Update handle cars first, and both record indices at -1 make the first playback step
		// differ from the previous one.
		VehiclesInited = true;
		fCalcOrder = false;
		curDataNum = -1;
		prevDataNum = -1;

		curMainDataNum = 0;
		// A fresh list for main bus records; InitRecordVehicles does not replace it.
		curMainDataList = new ArrayList();
	}

	// RecordMode
	public void InitRecordVehicles(){
		// Same placement as InitVehicles for playback, but also switches each vehicle's
		// BoxCollider off and neither re-fetches the sibling components nor replaces
		// curMainDataList, so Start or CreateVehicles must already have set gValue, vehicleCount
		// and MainBusGO.
		VehiclesInited = false;

		float ypos = 100f;
		float zpos = 0f;
		GameObject[] CarPosGOs = GameObject.FindGameObjectsWithTag("CarPos");
		GameObject[] BusPosGOs = GameObject.FindGameObjectsWithTag("BusPos");
		for(int i=0; i<vehicleCount; i++){
			// CarObj
			GameObject tempCarObj = (GameObject)CarObjList[i];
			tempCarObj.GetComponent<csVehicleMove1>().InitStart(i);
			// 차량 초기 시작 위치
			int posnum = (int)CarPosNumList[i];
			// 시작위치를 찾는다.
			foreach(GameObject obj in CarPosGOs){
				if((int)obj.transform.localScale.z==posnum){
					tempCarObj.transform.position =
						new Vector3(obj.transform.position.x, 0f, obj.transform.position.z);
					tempCarObj.transform.eulerAngles =
						new Vector3(0f, obj.transform.eulerAngles.y, 0f);
					ypos = obj.transform.position.y;
				}
				if((int)obj.transform.localScale.z==posnum+1){
					tempCarObj.transform.FindChild("EndPos").localPosition =
						obj.transform.position;
					tempCarObj.transform.FindChild("EndPos").localEulerAngles =
						obj.transform.eulerAngles;
					zpos = obj.transform.localScale.y;
				}
				tempCarObj.transform.FindChild("EndPos").localScale =
					new Vector3(ypos, zpos, (float)(posnum+1));
				tempCarObj.transform.FindChild("Graphics").gameObject.SetActive(false);
				// Hidden vehicles also lose their collider; DisplayVehicles turns the collider and
				// the graphics back on together.
				tempCarObj.GetComponent<BoxCollider>().enabled = false;
			}
			
			// BusObj
			GameObject tempBusObj = (GameObject)BusObjList[i];
			tempBusObj.GetComponent<csVehicleMove1>().InitStart(i);
			// 버스 초기 시작 위치
			posnum = (int)BusPosNumList[i];
			// 시작위치를 찾는다.
			foreach(GameObject obj in BusPosGOs){
				if((int)obj.transform.localScale.z==posnum){
					tempBusObj.transform.position =
						new Vector3(obj.transform.position.x, 0f, obj.transform.position.z);
					tempBusObj.transform.eulerAngles =
						new Vector3(0f, obj.transform.eulerAngles.y, 0f);
					ypos = obj.transform.position.y;
				}
				if((int)obj.transform.localScale.z==(posnum+1)){
					tempBusObj.transform.FindChild("EndPos").localPosition =
						obj.transform.position;
					tempBusObj.transform.FindChild("EndPos").localEulerAngles =
						obj.transform.eulerAngles;
					zpos = obj.transform.localScale.y;
				}
				tempBusObj.transform.FindChild("EndPos").localScale =
					new Vector3(ypos, zpos, (float)(posnum+1));
				tempBusObj.transform.FindChild("Graphics").gameObject.SetActive(false);
				tempBusObj.GetComponent<BoxCollider>().enabled = false;
			}
		}
		
		FL_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").collider as WheelCollider;
		FR_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").collider as WheelCollider;
		BL_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").collider as WheelCollider;
		BR_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").collider as WheelCollider;
		
		FL_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").transform;
		FR_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").transform;
		
		FL_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Mesh").transform;
		FR_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Mesh").transform;
		BL_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Mesh").transform;
		BR_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Mesh").transform;
		
		FL_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Pos").transform;
		FR_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Pos").transform;
		BL_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Pos").transform;
		BR_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Pos").transform;
		
		BackLightL1 = MainBusGO.transform.FindChild("BackLightL1").gameObject;
		BackLightL2 = MainBusGO.transform.FindChild("BackLightL2").gameObject;
		BackLightR1 = MainBusGO.transform.FindChild("BackLightR1").gameObject;
		BackLightR2 = MainBusGO.transform.FindChild("BackLightR2").gameObject;

		// Same reset as InitVehicles: curMainDataNum 0 replays from the first main bus record.
		VehiclesInited = true;
		fCalcOrder = false;
		curDataNum = -1;
		prevDataNum = -1;

		curMainDataNum = 0;
	}

	// 씬5에서 실행한다.
	public void CreateVehicles(){
		// Builds everything once: it only appends to the lists, so it expects them empty. Unlike
		// InitVehicles it does not fetch gScore.
		gValue = GetComponent<csGlobal>();
		gSound = GetComponent<csSound>();
        vehicleCount = gValue.constMaxVehicleCount;

		// Only the first MainBus-tagged object is used; with none, MainBusGO stays null and
		// InitVehicles at the end fails on it.
		GameObject[] mainBusObjs = GameObject.FindGameObjectsWithTag("MainBus");
		if(mainBusObjs.Length>0){
			MainBusGO = mainBusObjs[0];
		}
		// 로딩 리스트만큼 로딩한다. 

		Object[] BackCarTypes = Resources.LoadAll("BackCars");
		int BackCarTypeCount = BackCarTypes.Length;
		Object[] BackBusTypes = Resources.LoadAll("BackBuses");
		int BackBusTypeCount = BackBusTypes.Length;

		
		for(int i=0; i<vehicleCount; i++){
			// 자동차 로딩
            int RandCarNumber = UnityEngine.Random.Range(0, BackCarTypeCount);
			// Random index shifted by the current clock second and wrapped, then made 1-based.
			// Example: 4 types, Random.Range gives 2, second is 37: (2+37)%4+1 = 4, so
			// BackCars/Car4 is loaded.
			int CarTypeNum = (RandCarNumber + System.DateTime.Now.Second)%BackCarTypeCount + 1;
			CarTypeNumList.Add(CarTypeNum);
			
			// 미리 만들어진 자동차 객체 리스트에 저장해둔다.
			GameObject CarObj = (GameObject)Instantiate(Resources.Load("BackCars/Car"+CarTypeNum), new Vector3(0f, 0f, 0f), Quaternion.identity);
			CarObjList.Add(CarObj);

			// 버스 로딩
            int RandBusNumber = UnityEngine.Random.Range(0, BackBusTypeCount);
			// Bus types are chosen the same way from BackBuses.
			int BusTypeNum = (RandBusNumber + System.DateTime.Now.Second)%BackBusTypeCount + 1;
			BusTypeNumList.Add(BusTypeNum);

			// 미리 만들어진 버스 객체 리스트에 저장해둔다.
			GameObject BusObj = (GameObject)Instantiate(Resources.Load("BackBuses/Bus"+BusTypeNum), new Vector3(0f, 0f, 0f), Quaternion.identity);
			BusObjList.Add(BusObj);
		}
		
		// 자동차 Pos 오브젝트의 태그가 CarPos인 것들을 CarPosList에 올린다.
		GameObject[] CarPosObjs = GameObject.FindGameObjectsWithTag("CarPos");
		
		// Orders waypoints by number: pass i takes the first CarPos whose truncated localScale.z
		// is i. With numbers 0..19 on 20 objects, index equals number; a duplicated number keeps
		// only its first object, a missing one shortens the list, and a number at or above the
		// object count is never added.
		for(int i=0; i<CarPosObjs.Length; i++){
			foreach(GameObject obj in CarPosObjs){
				if((int)obj.transform.localScale.z==i){
					CarPosList.Add(obj);		
					break;
				}
			}
		}
		
		// 버스 Pos 오브젝트의 태그가 BusPos인 것들을 BusPosList에 올린다.
		GameObject[] BusPosObjs = GameObject.FindGameObjectsWithTag("BusPos");
		
		for(int i=0; i<BusPosObjs.Length; i++){
			foreach(GameObject obj in BusPosObjs){
				if((int)obj.transform.localScale.z==i){
					BusPosList.Add(obj);		
					break;
				}
			}
		}
		
		// 자동차 Pos 오브젝트일 중에 색상코드가 1인것을
		// EnableCarSpwanPosNumList에 올린다.
		foreach(GameObject obj in CarPosList){
			// A localEulerAngles.x of exactly 1 marks a waypoint allowed as a spawn point; its
			// number is stored.
			if(obj.transform.localEulerAngles.x==1f){
				EnableCarSpwanPosNumList.Add((int)obj.transform.localScale.z);		
			}
		}
		// 버스 Pos 오브젝트일 중에 색상코드가 1인것을
		// EnableBusSpwanPosNumList에 올린다.
		foreach(GameObject obj in BusPosList){
			if(obj.transform.localEulerAngles.x==1f){
				EnableBusSpwanPosNumList.Add((int)obj.transform.localScale.z);		
			}
		}

		int RandNum;
		for(int i=0; i<vehicleCount; i++){
            // Random candidate slot offset by the clock second and wrapped into range. Example: 12
            // candidates, Range gives 5, second is 30: 35%12 = 11. The candidate list needs at
            // least vehicleCount entries; when it is empty the % divides by zero.
            RandNum = (UnityEngine.Random.Range(0, EnableCarSpwanPosNumList.Count) + System.DateTime.Now.Second)%EnableCarSpwanPosNumList.Count;

			// 자동차 위치정보 저장 엠티에서 해당요소를 얻어서 넣고 해당 값은 삭제한다.
			CarPosNumList.Add((int)EnableCarSpwanPosNumList[RandNum]);	
			// Removing the chosen number means no two cars start on the same waypoint.
			EnableCarSpwanPosNumList.RemoveAt(RandNum);
			// 버스도 동일하게 처리한다.
            RandNum = (UnityEngine.Random.Range(0, EnableBusSpwanPosNumList.Count) + System.DateTime.Now.Second)%EnableBusSpwanPosNumList.Count;
			BusPosNumList.Add((int)EnableBusSpwanPosNumList[RandNum]);	
			EnableBusSpwanPosNumList.RemoveAt(RandNum);
        }
		
		// CarPosNumList를 같은 배열에서 숫자를 정렬시킨다.
		ArrayList tempList = new ArrayList();
		// Selection sort into tempList: each pass takes the smallest remaining number and removes
		// it. Example: [7,2,9] yields 2, then 7, then 9. Ascending order puts car i+1 on a higher
		// waypoint than car i at the start, and the spacing passes treat index (i+1) mod
		// vehicleCount as the vehicle in front of i.
		for(int i=0; i<vehicleCount; i++){
			int minnum = (int)CarPosNumList[0];
			int minpos = 0;
			for(int j=0; j<CarPosNumList.Count; j++){
				if(j==minpos) continue;
				if(minnum > (int)CarPosNumList[j]){
					minnum = (int)CarPosNumList[j];	
					minpos = j;
				}
			}
			tempList.Add(minnum);
			CarPosNumList.RemoveAt(minpos);
		}
		// The sorted numbers replace the list contents; tempList is cleared so the bus sort can
		// reuse it.
		CarPosNumList.Clear();
		for(int i=0; i<vehicleCount; i++){
			CarPosNumList.Add(tempList[i]);
		}
		tempList.Clear();
		
		// BusPosNumList를 같은 배열에서 숫자를 정렬시킨다.
		for(int i=0; i<vehicleCount; i++){
			int minnum = (int)BusPosNumList[0];
			int minpos = 0;
			for(int j=0; j<BusPosNumList.Count; j++){
				if(j==minpos) continue;
				if(minnum > (int)BusPosNumList[j]){
					minnum = (int)BusPosNumList[j];	
					minpos = j;
				}
			}
			tempList.Add(minnum);
			BusPosNumList.RemoveAt(minpos);
		}
		BusPosNumList.Clear();
		for(int i=0; i<vehicleCount; i++){
			BusPosNumList.Add(tempList[i]);
		}
		tempList.Clear();
		
		// 전방차량의 목표지점을 체크하는 탐색 오브젝트를 만든다.
		GameObject tempFRectObj = (GameObject)Instantiate(Resources.Load("CollitionRect/ForwardRect"), new Vector3(0f, 0f, 0f), Quaternion.identity);
		// The probe's Target1..6, RealTarget and CalcTarget children are looked up by name as
		// direct children and kept for every spacing pass.
		tempFRect = tempFRectObj.transform;
		targetpos1 = tempFRect.FindChild("Target1");
		targetpos2 = tempFRect.FindChild("Target2");
		targetpos3 = tempFRect.FindChild("Target3");
		targetpos4 = tempFRect.FindChild("Target4");
		targetpos5 = tempFRect.FindChild("Target5");
		targetpos6 = tempFRect.FindChild("Target6");
		realtargetpos = tempFRect.FindChild("RealTarget");
		calctargetpos = tempFRect.FindChild("CalcTarget");

		// The per-frame passes also wait for VehiclesInited, which InitVehicles sets last.
		VehiclesCreated = true;

		InitVehicles();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Recording pass, run only while live (neither playback flag set) and after creation and
		// init. It appends one record per frame holding the five cars and five buses centred on
		// the ones nearest the main bus.
		if(!VehiclesCreated){
			return;
		}
		if(!VehiclesInited){
			return;
		}
		if(gValue.fRecordView){
			return;
		}
		if(gValue.fRecordViewStarted){
			return;
		}
		
		// The nearest indices come from the spacing passes; out-of-range values skip the frame
		// rather than index outside the lists.
		if(minNearBusNum<0){
			return;
		}
		if(minNearBusNum>vehicleCount-1){
			return;
		}
		if(minNearCarNum<0){
			return;
		}
		if(minNearCarNum>vehicleCount-1){
			return;
		}

		// 5대의 색상버스와 5대의 배경차량의 정보를 리스트에 저장한다.
		csVehicleRecordData curRecordData = new csVehicleRecordData();
		// Appended before its fields are filled; main bus records point at these entries by index.
		gValue.vehicleRecordArray.Add(curRecordData);
		
		// 메인버스 정보를 매프레임 임시저장한다.
		// 자동차 기록 지연 데이터. fixedUpdate에서 보내진다.
		curMainDataList = new ArrayList();

		// 차량 리스트가 다 만들어 진후 	
		int ReadyCount = 0;
		// 자동차
		for(int i=(minNearCarNum-2);i<=(minNearCarNum+2);i++){
			// Wraps the window around the list ends. Example: 10 vehicles, nearest car 1: i runs
			// -1..3, giving indices 9, 0, 1, 2, 3.
			int index = (i+vehicleCount)%vehicleCount;

			GameObject carObj = (GameObject)CarObjList[index];
			csVehicleMove1 vehicle = carObj.GetComponent<csVehicleMove1>();
			// Playback uses this byte as the index into CarObjList, so VehicleNo must equal the
			// car's list index and fit in a byte.
			curRecordData.carNo[ReadyCount] = (byte)vehicle.VehicleNo;			
			curRecordData.carpos[ReadyCount] = carObj.transform.position;
			curRecordData.careulerAngles[ReadyCount] = carObj.transform.eulerAngles;
			curRecordData.carRpm[ReadyCount] = vehicle.curRpm;		
			// EndPos's y angle holds the target waypoint's heading; playback applies it as the
			// front wheels' world yaw.
			curRecordData.carsteer[ReadyCount] = carObj.transform.FindChild("EndPos").localEulerAngles.y;

			// Stored as 1 or 0.
			curRecordData.carfBackLight[ReadyCount] = (byte)(vehicle.fBackLight? 1: 0);

			ReadyCount++;
		}
		
		// 버스
		ReadyCount = 0;
		// Buses get the same five-wide window around minNearBusNum.
		for(int i=(minNearBusNum-2);i<=(minNearBusNum+2);i++){
			int index = (i+vehicleCount)%vehicleCount;
			
			GameObject busObj = (GameObject)BusObjList[index];
			csVehicleMove1 vehicle = busObj.GetComponent<csVehicleMove1>();
			curRecordData.busNo[ReadyCount] = (byte)vehicle.VehicleNo;						
			curRecordData.buspos[ReadyCount] = busObj.transform.position;
			curRecordData.buseulerAngles[ReadyCount] = busObj.transform.eulerAngles;
			curRecordData.busRpm[ReadyCount] = vehicle.curRpm;
			curRecordData.bussteer[ReadyCount] = busObj.transform.FindChild("EndPos").localEulerAngles.y;

			curRecordData.busfBackLight[ReadyCount] = (byte)(vehicle.fBackLight? 1: 0);

			ReadyCount++;
		}
	}
	
	/// <summary>
	/// In playback, replays one main bus record per fixed step; otherwise records one. The end
	/// check runs before the empty check, so with no records it still stops the score and mutes
	/// sound before returning.
	/// </summary>
	void FixedUpdate(){
		if(gValue.fRecordViewStarted || gValue.fRecordView){
			// Past the last record: stop scoring, mute both sound sources and clamp to the last
			// index, so each later step replays that final record. Example: 500 records, index 500
			// becomes 499.
			if(curMainDataNum>(gValue.mainbusRecordArray.Count-1)){
				gValue.StopScore();	
				gSound.fSoundOff = true;
				gScore.fSoundOff = true;
				curMainDataNum = (gValue.mainbusRecordArray.Count-1);
			}
			if(gValue.mainbusRecordArray.Count<=0){
				return;
			}

			// 메인버스 정보를 셋팅한다.
			csMainBusRecordData tempMainBusData = (csMainBusRecordData)gValue.mainbusRecordArray[curMainDataNum];

			// Speed is restored in km/h and converted to m/s, e.g. 72 km/h gives 20.
			gValue.curSpeed_h = tempMainBusData.mainspeed_h;
			gValue.curSpeed_s = gValue.curSpeed_h/3.6f;
			gValue.Motor = tempMainBusData.mainmotor;
			gValue.Brake = tempMainBusData.mainbrake;
			// Pose is set directly on the transform; the recorded values overwrite whatever
			// physics produced.
			MainBusGO.transform.position = tempMainBusData.mainpos;
			MainBusGO.transform.eulerAngles = tempMainBusData.maineularAngles;
			// Recorded steer is scaled by MaxSteer, e.g. 0.5 with a MaxSteer of 30 gives a
			// 15-degree yaw on both front wheels.
			FL_Pos.localEulerAngles = new Vector3(0f, tempMainBusData.mainsteer*gValue.MaxSteer, 0f);
			FR_Pos.localEulerAngles = new Vector3(0f, tempMainBusData.mainsteer*gValue.MaxSteer, 0f);
			
			// Inside FixedUpdate Time.deltaTime is the fixed step, so an rpm field of 360 at 0.02
			// s turns each mesh 7.2 degrees about x per step.
			FL_Mesh.Rotate(tempMainBusData.mainrpm*Time.deltaTime, 0f, 0f);
			FR_Mesh.Rotate(tempMainBusData.mainrpm*Time.deltaTime, 0f, 0f);
			BL_Mesh.Rotate(tempMainBusData.mainrpm*Time.deltaTime, 0f, 0f);
			BR_Mesh.Rotate(tempMainBusData.mainrpm*Time.deltaTime, 0f, 0f);

			// RPM에 의한 바닥면 접촉시 바퀴 이상 회전처리
			WheelHit hit;
			// Each wheel collider is probed for ground: the grounded flag and the ground object's
			// tag go to gValue, and the mesh is lifted to the hit point plus the collider radius
			// while keeping the rest x and z; without a hit the mesh returns to its rest position
			// and the tag is emptied.
			gValue.groundedFL = FL_Wheel.GetGroundHit (out hit);
			if (gValue.groundedFL){
				gValue.groundtypeFL = hit.collider.gameObject.tag;
				FL_Mesh.position = new Vector3(FL_Abs_Pos.position.x, hit.point.y+FL_Wheel.radius, FL_Abs_Pos.position.z);
			}else{
				gValue.groundtypeFL = string.Empty;
				FL_Mesh.position = FL_Abs_Pos.position;
			}
			gValue.groundedFR = FR_Wheel.GetGroundHit (out hit);
			if (gValue.groundedFR){
				gValue.groundtypeFR = hit.collider.gameObject.tag;
				FR_Mesh.position = new Vector3(FR_Abs_Pos.position.x, hit.point.y+FR_Wheel.radius, FR_Abs_Pos.position.z);
			}	else{
				gValue.groundtypeFR = string.Empty;
				FR_Mesh.position = FR_Abs_Pos.position;
			}	
			gValue.groundedBL = BL_Wheel.GetGroundHit (out hit);
			if (gValue.groundedBL){
				gValue.groundtypeBL = hit.collider.gameObject.tag;
				BL_Mesh.position = new Vector3(BL_Abs_Pos.position.x, hit.point.y+BL_Wheel.radius, BL_Abs_Pos.position.z);
			}else{
				gValue.groundtypeBL = string.Empty;
				BL_Mesh.position = BL_Abs_Pos.position;
			}
			
			gValue.groundedBR = BR_Wheel.GetGroundHit (out hit);
			if (gValue.groundedBR){
				gValue.groundtypeBR = hit.collider.gameObject.tag;
				BR_Mesh.position = new Vector3(BR_Abs_Pos.position.x, hit.point.y+BR_Wheel.radius, BR_Abs_Pos.position.z);
			}else{
				gValue.groundtypeBR = string.Empty;
				BR_Mesh.position = BR_Abs_Pos.position;
			}

			// 주행시 후방등
			if(tempMainBusData.mainBackLight==1){
				if(!BackLightL1.activeSelf){
					BackLightL1.SetActive(true);	
					BackLightL2.SetActive(true);
					BackLightR1.SetActive(true);
					BackLightR2.SetActive(true);
				}
			}else{
				if(BackLightL1.activeSelf){
					BackLightL1.SetActive(false);
					BackLightL2.SetActive(false);
					BackLightR1.SetActive(false);
					BackLightR2.SetActive(false);
				}
			}

			// VehicleInfoNo links this main bus step to a vehicle record; the previous index is
			// saved only after DisplayVehicles has compared the two.
			curDataNum = tempMainBusData.VehicleInfoNo;
			DisplayVehicles();
			prevDataNum = curDataNum;
			curMainDataNum++;
		}else{
			// fixedUpdate이고 RecordMode일때 
			csMainBusRecordData curMainRecordData = new csMainBusRecordData();
			// Recording: appended first, then filled.
			gValue.mainbusRecordArray.Add(curMainRecordData);
			// Stores the vehicle record count, which is the index the next LateUpdate record will
			// take; several fixed steps within one frame share it, and playback clamps it if that
			// record was never written.
			curMainRecordData.VehicleInfoNo = gValue.vehicleRecordArray.Count;
			curMainRecordData.mainpos = MainBusGO.transform.position;
			curMainRecordData.maineularAngles = MainBusGO.transform.eulerAngles;
			curMainRecordData.mainsteer = gValue.curWheelSteer;
			curMainRecordData.mainBackLight = (byte)(gValue.curBackLight? 1: 0);
			// MainBus의 회전수는 기록하지만 재생시에는 쓰지 않는다.
			curMainRecordData.mainrpm = gValue.curRpm;
			curMainRecordData.mainmotor = gValue.Motor;
			curMainRecordData.mainbrake = gValue.Brake;
			curMainRecordData.mainspeed_h = gValue.curSpeed_h;
			curMainDataList.Add(curMainRecordData);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Live-only pass: returns while vehicles are not ready or either playback flag is set.
		if(!VehiclesCreated){
			return;
		}
		if(!VehiclesInited){
			return;
		}
		if(gValue.fRecordView){
			return;
		}
		if(gValue.fRecordViewStarted){
			return;
		}

		// 차량들이 메인버스와 부딪히지 않도록 전방차량과의 목표기리를 계산한다.
		// 그러면서 주변 자동차 5대가 그려진다.

		// 인덱스에 따라서 체크를 서로 바꾼다. 인덱스의 끝과 앞쪽의 차량이 찾기에 문제가 생긴다.
		fCalcOrder = !fCalcOrder;
		// Each group is spaced on every other frame; the group not handled keeps last frame's
		// TempPos commands.
		if(fCalcOrder){
			// 차량들이 서로 부딪히지 않도록 처리한다.
			CheckCarsCollision();
		}else{
			// 버스들이 서로 부딪히지 않도록 처리한다.
			CheckBusesCollision();
		}

		// Publishes this frame's delta time and a ready flag through gValue for the code that
		// moves the vehicles.
		gValue.MovedTime = Time.deltaTime;
		gValue.MoveVehicleReady = true;
	}

	// RecordView 모드에서만 
	// 미리 기록된 차량 정보를 꺼내어서 뷰 카메라에 보여지는 차량들을 화면에 출력한다.
	private void DisplayVehicles(){
		// Runs only once playback has started; FixedUpdate also calls it while just fRecordView is
		// set, and then it returns here.
		if(!gValue.fRecordViewStarted){
			return;
		}
		// Clamps an index past the stored records, then skips when it matches the last shown
		// record. With no records the clamp gives -1, which equals the initial prevDataNum, and
		// the empty check after it covers the rest.
		if(curDataNum>(gValue.vehicleRecordArray.Count-1)){			
			curDataNum = (gValue.vehicleRecordArray.Count-1);
		}
		if(curDataNum==prevDataNum){
			return;
		}
		if(gValue.vehicleRecordArray.Count<=0){
			return;
		}

		curData = (csVehicleRecordData)gValue.vehicleRecordArray[curDataNum];

		// 10대의 자동차의 위치와 회전을 등록한다.
		ArrayList carids = new ArrayList();
		// carids and busids collect the numbers shown now, so vehicles from the previous record
		// that are absent can be hidden below.
		ArrayList busids = new ArrayList();

		// Five matches the window LateUpdate records.
		for(int i=0;i<5;i++){
			GameObject carObj = (GameObject)CarObjList[curData.carNo[i]];
			carids.Add(curData.carNo[i]);
			// Graphics and collider are enabled together only when hidden; the pose is then copied
			// directly from the record.
			if(!carObj.transform.FindChild("Graphics").gameObject.activeSelf){
				carObj.GetComponent<BoxCollider>().enabled = true;
				carObj.transform.FindChild("Graphics").gameObject.SetActive(true);
			}
			carObj.transform.position = curData.carpos[i];
			carObj.transform.eulerAngles = curData.careulerAngles[i];

			// Front wheel pivots take the recorded heading as an absolute world yaw; front meshes
			// sit under those pivots while rear meshes are direct children of Graphics.
			carObj.transform.FindChild("Graphics/Wheel_FL").eulerAngles = new Vector3(0, curData.carsteer[i], 0f);
			carObj.transform.FindChild("Graphics/Wheel_FR").eulerAngles = new Vector3(0, curData.carsteer[i], 0f);
			carObj.transform.FindChild("Graphics/Wheel_FL/Wheel_FL_Mesh").Rotate((curData.carRpm[i])*Time.deltaTime, 0, 0);	
			carObj.transform.FindChild("Graphics/Wheel_FR/Wheel_FR_Mesh").Rotate((curData.carRpm[i])*Time.deltaTime, 0, 0);
			carObj.transform.FindChild("Graphics/Wheel_BL_Mesh").Rotate((curData.carRpm[i])*Time.deltaTime, 0, 0);
			carObj.transform.FindChild("Graphics/Wheel_BR_Mesh").Rotate((curData.carRpm[i])*Time.deltaTime, 0, 0);

			GameObject busObj = (GameObject)BusObjList[curData.busNo[i]];
			busids.Add(curData.busNo[i]);
			if(!busObj.transform.FindChild("Graphics").gameObject.activeSelf){
				busObj.GetComponent<BoxCollider>().enabled = true;
				busObj.transform.FindChild("Graphics").gameObject.SetActive(true);
			}
			busObj.transform.position = curData.buspos[i];
			busObj.transform.eulerAngles = curData.buseulerAngles[i];

			busObj.transform.FindChild("Graphics/Wheel_FL").eulerAngles = new Vector3(0, curData.bussteer[i], 0f);
			busObj.transform.FindChild("Graphics/Wheel_FR").eulerAngles = new Vector3(0, curData.bussteer[i], 0f);
			busObj.transform.FindChild("Graphics/Wheel_FL/Wheel_FL_Mesh").Rotate((curData.busRpm[i])*Time.deltaTime, 0, 0);	
			busObj.transform.FindChild("Graphics/Wheel_FR/Wheel_FR_Mesh").Rotate((curData.busRpm[i])*Time.deltaTime, 0, 0);
			busObj.transform.FindChild("Graphics/Wheel_BL_Mesh").Rotate((curData.busRpm[i])*Time.deltaTime, 0, 0);
			busObj.transform.FindChild("Graphics/Wheel_BR_Mesh").Rotate((curData.busRpm[i])*Time.deltaTime, 0, 0);
		}
		// 따라서 이전에 저장된 자동차 중 현재 차량리스트에 없는 차량은 꺼야 한다.
		if(curDataNum>0){
			// Compares with the record at curDataNum-1: any car or bus listed there but not in the
			// current record is hidden and its collider switched off. With curDataNum 0 nothing is
			// hidden.
			csVehicleRecordData prevData = (csVehicleRecordData)gValue.vehicleRecordArray[curDataNum-1];
			for(int i=0; i<5; i++){
				if(!ExistInArray(carids, prevData.carNo[i])){
					GameObject carObj = (GameObject)CarObjList[prevData.carNo[i]];
					carObj.transform.FindChild("Graphics").gameObject.SetActive(false);	
					carObj.GetComponent<BoxCollider>().enabled = false;
				}
				if(!ExistInArray(busids, prevData.busNo[i])){
					GameObject busObj = (GameObject)BusObjList[prevData.busNo[i]];
					busObj.transform.FindChild("Graphics").gameObject.SetActive(false);	
					busObj.GetComponent<BoxCollider>().enabled = false;
				}
			}
		}
	}

	// 배열에 해당 값이 존재하는지 체크
	private bool ExistInArray(ArrayList arr, byte num){
		// Linear search of boxed values; null or empty lists give false. Entries must be boxed
		// bytes, because the (byte) unbox throws for any other boxed type.
		if(arr==null){
			return false;
		}
		if(arr.Count==0){
			return false;
		}
		for(int i=0; i<arr.Count; i++){
			if((byte)arr[i]==num){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Spacing pass for buses. It flags buses within 15 m of the next bus, finds the bus nearest
	/// the main bus, and then, for the five buses around that one, works out a command from the
	/// nearest leader ahead (the next bus or the main bus) and writes it into TempPos.
	/// TempPos.localPosition is the zero vector when nothing limits the bus, the bus's own x and z
	/// for the stop cases named in the comments, or a world follow point with the leader's speed in
	/// y; TempPos.localScale.x is 1 only inside the five-bus window.
	/// </summary>
	private void CheckBusesCollision(){
		// 전방차량의 목표지점을 체크하는 탐색 오브젝트와 각 차량들을 충돌체크하여 
		// 차간 거리를 유지하면서 도로의 시작과 끝을 이어주는 Rective 충돌박스를 만들어 활주하도록 한다.
		
		Transform aheadFL;
		Transform aheadFR;
		Transform aheadBL;
		Transform aheadBR;
		Transform aheadCF;
		Transform aheadCB;
		
		// 본인 주차량의 corner 충돌 시뮬레이션 오브젝트
		Transform tempFL = MainBusGO.transform.FindChild("FLPos");
		// Main bus corner and centre markers, used when the main bus is tested as the leader.
		Transform tempFR = MainBusGO.transform.FindChild("FRPos");
		Transform tempBL = MainBusGO.transform.FindChild("BLPos");
		Transform tempBR = MainBusGO.transform.FindChild("BRPos");
		Transform tempCF = MainBusGO.transform.FindChild("CFPos");
		Transform tempCB = MainBusGO.transform.FindChild("CBPos");
		
		
		// 차차간 거리가 너무 가까워지는 문제가 발생하여 무조건 한 차라도 4대만 움직이도록...
		ArrayList AvailableBuses = new ArrayList();
		
		// The nearest search starts at 1000 m, so index 0 is kept if nothing is closer.
		int MinNum = 0;
		float MinDist = 1000f;
		float RealDist = 0f;
		
		Transform tempanimObj = null;
		
		// Stop mode only refreshes the nearest index and the window flags; TempPos positions keep
		// their previous commands.
		if(gValue.fStopMode){
			// 스톱모드일때는 차량이 멈추어 있어야 한다.
			for(int i=0; i<vehicleCount; i++){
				
				Vector3 tempPos = new Vector3(0f, 0f, 0f);
				
				GameObject BusObj = (GameObject)BusObjList[i];
				Transform TempPosObj = BusObj.transform.FindChild("TempPos");
				
				int BackBusNext = (i+1+vehicleCount)%vehicleCount;
				GameObject BackBusObj = (GameObject)BusObjList[BackBusNext];
				
				bool fToMove = false;
				
				Vector3 BusOriginPos = BusObj.transform.position;
				
				// 메인버스와의 거리가 제일 가까운 버스의 응덱스를 알아낸다.
				RealDist = GetDistance(BusOriginPos, MainBusGO.transform.position);
				if(RealDist<MinDist){
					MinDist = RealDist;
					MinNum = i;
				}
				
				// Every bus's window flag is cleared first, so only the five set below end with x
				// = 1.
				TempPosObj.localScale = new Vector3(0f, TempPosObj.localScale.y, TempPosObj.localScale.z);
			}
			
			minNearBusNum = MinNum;
			// 버스의 전체 숫자가 5보다 작으면 충돌을 체크하지 않는다.
			if(vehicleCount<5) return;
			// Window of five around the nearest bus, wrapped as in LateUpdate. With fewer than
			// five buses the early return leaves every flag at 0.
			for(int i=MinNum-2;i<=MinNum+2;i++){
				int index = (i+vehicleCount)%vehicleCount;
				GameObject tempBusObj = (GameObject)BusObjList[index];
				tempanimObj = tempBusObj.transform.FindChild("TempPos");
				// 조건에 맞지 않는 버스를 제외한 버스만이 움직인다. 나머지는 이전 위치에 있는다.
				tempanimObj.localScale = new Vector3(1f, tempanimObj.localScale.y, tempanimObj.localScale.z);
			}
			return;
		}
		
		for(int i=0; i<vehicleCount; i++){
			bool fComeIn = false;
			Vector3 tempPos = new Vector3(0f, 0f, 0f);
			
			GameObject BusObj = (GameObject)BusObjList[i];
			Transform TempPosObj = BusObj.transform.FindChild("TempPos");
			
			int BackBusNext = (i+1+vehicleCount)%vehicleCount;
			GameObject BackBusObj = (GameObject)BusObjList[BackBusNext];
			
			bool fToMove = false;
			
			Vector3 BusOriginPos = BusObj.transform.position;
			Vector3 BackBusOriginPos = BackBusObj.transform.position;
			
			// 충돌 판단
			if(InBackNear(BusOriginPos, BackBusOriginPos)){
				// Bus i within 15 m of bus i+1 (wrapping) gets its own x and z as its command and
				// is flagged 1, so the window loop below leaves that command untouched; otherwise
				// the command is reset to zero. Example: buses 12 m apart are flagged.
				TempPosObj.localPosition = new Vector3(BusOriginPos.x, 0f, BusOriginPos.z);
				fToMove = true;
			}else{
				TempPosObj.localPosition = new Vector3(0f, 0f, 0f);
			}
		
			// Nearest-to-main-bus search in the XZ plane; ties keep the lower index.
			RealDist = GetDistance(BusOriginPos, MainBusGO.transform.position);
			if(RealDist<MinDist){
				MinDist = RealDist;
				MinNum = i;
			}
		
			if(fToMove){
				AvailableBuses.Add(1);
			}else{
				AvailableBuses.Add(0);
			}
		
			// Clears the window flag; the loop after this pass sets it again for the five window
			// buses.
			TempPosObj.localScale = new Vector3(0f, TempPosObj.localScale.y, TempPosObj.localScale.z);
		}
		
		minNearBusNum = MinNum;
		// 버스의 전체 숫자가 5보다 작으면 충돌을 체크하지 않는다.
		if(vehicleCount<5) return;
		// Window buses get x = 1 before the flag check, so flagged buses are marked as in the
		// window too.
		for(int i=MinNum-2;i<=MinNum+2;i++){
			int index = (i+vehicleCount)%vehicleCount;
			GameObject tempBusObj = (GameObject)BusObjList[index];
			tempanimObj = tempBusObj.transform.FindChild("TempPos");
			// 조건에 맞지 않는 버스를 제외한 버스만이 움직인다. 나머지는 이전 위치에 있는다.
			tempanimObj.localScale = new Vector3(1f, tempanimObj.localScale.y, tempanimObj.localScale.z);
			// 전방차량이 없으면 1이 설정되어 있고 검색없이 원래의 자리에서 움직인다.
			if((int)AvailableBuses[index]==1) continue;
			
			// EndPos supplies stepCount (its scale.y minus 1), the bus's own speed (scale.x, in
			// km/h after MoveNext) and, through GetToEndDistance, the distance to the current
			// target.
			Transform tempzone = tempBusObj.transform.FindChild("EndPos");
			
			// The next bus in list order, wrapped, is the one tested as the leader.
			int NextBusNum = (i+1+vehicleCount)%vehicleCount;
			GameObject tempNextBusObj = (GameObject)BusObjList[NextBusNum];
			
			Vector3 tempbusPos = tempBusObj.transform.position;
			Vector3 tempnextPos = tempNextBusObj.transform.position;
			Vector3 tempPos = new Vector3(0f, 0f, 0f);
			
			GameObject nextObj = null;
			float tempdist = 0f;
			// Only leaders nearer than 30 m can replace this start value; if none qualifies it
			// stays 30 and fAvailableNext stays false.
			float tempNextdist = 30f; // 최대 프리퀀시 30미터
			float tempNextX = 0f;
			bool fAvailableNext = false;
			
			// 두 차량간의 최단 거리를 계산
			int stepCount = (int)tempzone.localScale.y-1;
			// 제일 가까운차와 나의 차이
			float ownSpeed_h = tempzone.localScale.x;
			// 제일 가까운차의 높이 보간값 CarPosList 변수의 Element 숫자를 나타낸다.
			// 해당위치를 가지고 간다.
			int mainBusClear = (int)tempanimObj.localScale.y;
			
			// 충돌 시뮬레이션 오브젝트 리포지션
			tempFRect.position = tempBusObj.transform.FindChild("CollFLPos").position;
			// The probe is placed at the bus's CollFLPos with only its yaw, so the box
			// PosInForwardRect tests is in the bus's own level frame.
			tempFRect.eulerAngles = new Vector3(0f, tempBusObj.transform.eulerAngles.y, 0f);
			
			// 뒤쪽의 차량을 체크하는 것이 아니라 본 차량의 앞부분을 검색하여 다음차량의
			// 모서리 중 어느 하나라도에 닿아 앞이 막혔다는 것을 알려주는 충돌체크
			if(InForwardNear(tempBusObj.transform, tempNextBusObj.transform)){
				// Markers on the candidate leader; they are copied onto the probe's children while
				// the probe sits at CollFLPos.
				aheadFL = tempNextBusObj.transform.FindChild("FLPos");
				aheadFR = tempNextBusObj.transform.FindChild("FRPos");
				aheadBL = tempNextBusObj.transform.FindChild("BLPos");
				aheadBR = tempNextBusObj.transform.FindChild("BRPos");
				aheadCF = tempNextBusObj.transform.FindChild("CFPos");
				aheadCB = tempNextBusObj.transform.FindChild("CBPos");
				
				targetpos1.position = aheadFL.position;
				targetpos2.position = aheadFR.position;
				targetpos3.position = aheadBL.position;
				targetpos4.position = aheadBR.position;
				targetpos5.position = aheadCF.position;
				targetpos6.position = aheadCB.position;
				realtargetpos.position = tempNextBusObj.transform.position;
				
				// Moving the probe to the origin with no rotation carries its children along, so
				// each target's world position now equals its offset from CollFLPos in the bus's
				// yaw frame: x to the side, z ahead.
				tempFRect.eulerAngles = new Vector3(0f, 0f, 0f);
				tempFRect.position = new Vector3(0f, 0f, 0f);
				
				// Accepted when any of the seven points lies in the strip checked by
				// PosInForwardRect.
				if(PosInForwardRect(targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)){
					// 이전 차량 우선 선정이 떨어진 거리를 갱신시킨 새로운 차량을 우선시한다.
					tempdist = GetDistance(tempbusPos, tempnextPos);
					// First candidate, so it wins whenever it is under 30 m; tempNextX keeps the
					// leader pivot's forward offset.
					if(tempNextdist>tempdist){
						nextObj = tempNextBusObj;
						tempNextdist = tempdist;
						// 현재차량의 위치 (5)에서 앞쪽에서 체크한 차량까지의 위치
						tempNextX = realtargetpos.position.z;
						fAvailableNext = true;
					}
				}
			}
			
			// 앞차와 가까우면 메인버스 판단보다 먼저 우선적으로 멈추도록 한다.
			if(tempNextdist<15f){
				// A next bus closer than 15 m stops this bus at its current spot before the main
				// bus is considered. Example: 12 m gives a stop.
				tempPos = new Vector3(tempBusObj.transform.position.x, 0f, tempBusObj.transform.position.z);
				tempanimObj.localPosition = tempPos;
				continue;
			}
			
			// 충돌판단의 오브젝트를 메인버스쪽 체크로 만든다.
			if(InForwardNear(tempBusObj.transform, MainBusGO.transform)){
				// The main bus is tested the same way and replaces the bus leader only when
				// closer. Here tempNextdist is 30 or between 15 and 30, so a qualifying main bus
				// inside 15 m always wins.
				aheadFL = tempFL;
				aheadFR = tempFR;
				aheadBL = tempBL;
				aheadBR = tempBR;
				aheadCF = tempCF;
				aheadCB = tempCB;
				
				targetpos1.position = aheadFL.position;
				targetpos2.position = aheadFR.position;
				targetpos3.position = aheadBL.position;
				targetpos4.position = aheadBR.position;
				targetpos5.position = aheadCF.position;
				targetpos6.position = aheadCB.position;
				realtargetpos.position = MainBusGO.transform.position;
				
				tempFRect.eulerAngles = new Vector3(0f, 0f, 0f);
				tempFRect.position = new Vector3(0f, 0f, 0f);
				
				if(PosInForwardRect(targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)){
					// 이전 차량 우선 선정이 떨어진 거리를 갱신시킨 새로운 차량을 우선시한다.
					tempdist = GetDistance(tempbusPos, MainBusGO.transform.position);
					if(tempNextdist>tempdist){
						nextObj = MainBusGO;
						tempNextdist = tempdist;
						// 현재차량의 위치 (5)에서 앞쪽에서 체크한 차량까지의 위치
						tempNextX = realtargetpos.position.z;
						fAvailableNext = true;
					}
				}
			}else{
				// TempPos scale y 1 marks that the main bus is not ahead. It is read back as
				// mainBusClear on a later frame.
				tempanimObj.localScale = new Vector3(tempanimObj.localScale.x, 1f, tempanimObj.localScale.z);
			}
			
			// Reaching this with tempNextdist under 15 means the main bus was chosen and is within
			// 15 m.
			if(tempNextdist<15f){
				
				// With stepCount 0 the outcome depends on the mainBusClear flag set in an earlier
				// pass: 0 stops the bus, 1 leaves the command zero. Any other stepCount stops it.
				if(stepCount==0){
					// 앞의 차량이 1개 웨이포인트에 있는 경우
					if(mainBusClear==0){
						tempPos = new Vector3(tempBusObj.transform.position.x, 0f, tempBusObj.transform.position.z);
						tempanimObj.localPosition = tempPos;
					}else{
						tempanimObj.localPosition = new Vector3(0f, 0f, 0f);
					}
				}else{
					// 앞쪽 차량의 웨이포인트 순번이 2개 이상인 경우
					// 앞쪽 포인트에 차량이 있고 너무 가까히 붙었다. 일단 멈추도록 한다.
					tempPos = new Vector3(tempBusObj.transform.position.x, 0f, tempBusObj.transform.position.z);
					tempanimObj.localPosition = tempPos;
				}
			}else{
				// Leader strictly between 15 and 30 m. With no leader, or a leader at exactly 15
				// m, the else branch writes tempPos, which is still zero.
				if(tempNextdist>15f && fAvailableNext){
					// tempNextX is the leader's forward offset; at 15 m or less ahead the bus is
					// stopped in place.
					if(tempNextX>15f){
						// 앞쪽 웨이포인트에 차량이 있지만 아직 멀어서 멈출 필요가 없음
						if(stepCount==0){
							// If the current target waypoint is closer than the point 15 m short
							// of the leader, nothing limits the bus yet. Example: tempNextX 25 and
							// 8 m to EndPos: 8 < 10, so the command stays zero; with 12 m it goes
							// on to build a follow point.
							if(GetToEndDistance(tempBusObj)<(tempNextX-15f)){
								tempPos = new Vector3(0f, 0f, 0f);
							}else{
								// The follow point is written in the probe's level frame at the
								// origin: 2 m to the side and 15 m short of the leader. Re-placing
								// the probe on CollFLPos with the bus's rotation then turns it
								// into a world position.
								calctargetpos.position = new Vector3(2f, 0f, tempNextX-15f);
								
								tempFRect.position = tempBusObj.transform.FindChild("CollFLPos").position;
								tempFRect.eulerAngles = tempBusObj.transform.eulerAngles;
								if(nextObj){
									// 보간할 차량의 속도 산정
									float tempSpeed;
									// The main bus's speed comes from its own csGlobal, and
									// choosing it clears the mainBusClear flag; a bus leader's
									// speed is its EndPos scale.x.
									if(nextObj.tag=="MainBus"){
										tempSpeed = nextObj.GetComponent<csGlobal>().curSpeed_h;
										tempanimObj.localScale = new Vector3(tempanimObj.localScale.x, 0f, tempanimObj.localScale.z);
									}else{
										tempSpeed = nextObj.transform.FindChild("EndPos").localScale.x;
									}
									// A bus slower than its leader gets zero; otherwise the follow
									// point is sent with the leader's speed in y. Example: own 50,
									// leader 40 km/h gives (x, 40, z).
									if(ownSpeed_h<tempSpeed){
										tempPos = new Vector3(0f, 0f, 0f);
									}else{
										tempPos = new Vector3(calctargetpos.position.x, tempSpeed, calctargetpos.position.z);
									}
								}
							}
						}else{
							// When stepCount is not 0 a distant leader sets no limit.
							tempPos = new Vector3(0f, 0f, 0f);
						}
					}else{
						// 앞의 차량이 가까우면 서라는 판단
						tempPos = new Vector3(tempBusObj.transform.position.x, 0f, tempBusObj.transform.position.z);
					}
					// Writes the chosen command; tempPos holds the bus's own position for the
					// too-close case.
					tempanimObj.localPosition = tempPos;
				}else{
					tempanimObj.localPosition = tempPos;
				}
			}

		}
	}

	/// <summary>
	/// Car counterpart of CheckBusesCollision on CarObjList, with the same 15 m and 30 m
	/// thresholds, five-car window and TempPos encoding.
	/// </summary>
	private void CheckCarsCollision(){
		// 전방차량의 목표지점을 체크하는 탐색 오브젝트와 각 차량들을 충돌체크하여 
		// 차간 거리를 유지하면서 도로의 시작과 끝을 이어주는 Rective 충돌박스를 만들어 활주하도록 한다.
		
		Transform aheadFL;
		Transform aheadFR;
		Transform aheadBL;
		Transform aheadBR;
		Transform aheadCF;
		Transform aheadCB;
		
		// 본인 주차량의 corner 충돌 시뮬레이션 오브젝트
		Transform tempFL = MainBusGO.transform.FindChild("FLPos");
		Transform tempFR = MainBusGO.transform.FindChild("FRPos");
		Transform tempBL = MainBusGO.transform.FindChild("BLPos");
		Transform tempBR = MainBusGO.transform.FindChild("BRPos");
		Transform tempCF = MainBusGO.transform.FindChild("CFPos");
		Transform tempCB = MainBusGO.transform.FindChild("CBPos");


		// 차차간 거리가 너무 가까워지는 문제가 발생하여 무조건 한 차라도 4대만 움직이도록...
		ArrayList AvailableCars = new ArrayList();

		int MinNum = 0;
		float MinDist = 1000f;
		float RealDist = 0f;

		Transform tempanimObj = null;
		
		// In stop mode cars keep their last TempPos command; only the nearest car and the five-car
		// window flags are refreshed.
		if(gValue.fStopMode){
			for(int i=0; i<vehicleCount; i++){
				
				Vector3 tempPos = new Vector3(0f, 0f, 0f);
				
				GameObject CarObj = (GameObject)CarObjList[i];
				Transform TempPosObj = CarObj.transform.FindChild("TempPos");
				
				int BackCarNext = (i+1+vehicleCount)%vehicleCount;
				GameObject BackCarObj = (GameObject)CarObjList[BackCarNext];
				
				bool fToMove = false;
				
				Vector3 CarOriginPos = CarObj.transform.position;
				
				// 메인버스와의 거리가 제일 가까운 차량의 응덱스를 알아낸다.
				RealDist = GetDistance(CarOriginPos, MainBusGO.transform.position);
				if(RealDist<MinDist){
					MinDist = RealDist;
					MinNum = i;
				}

				TempPosObj.localScale = new Vector3(0f, TempPosObj.localScale.y, TempPosObj.localScale.z);
				
			}
			
			minNearCarNum = MinNum;
			// 차량의 전체 숫자가 5보다 작으면 충돌을 체크하지 않는다.
			if(vehicleCount<5) return;
			// Example: 8 cars with car 7 nearest: i runs 5..9, marking cars 5, 6, 7, 0 and 1.
			for(int i=MinNum-2;i<=MinNum+2;i++){
				int index = (i+vehicleCount)%vehicleCount;
				GameObject tempCarObj = (GameObject)CarObjList[index];
				tempanimObj = tempCarObj.transform.FindChild("TempPos");
				tempanimObj.localScale = new Vector3(1f, tempanimObj.localScale.y, tempanimObj.localScale.z);
			}
			return;
		}


		for(int i=0; i<vehicleCount; i++){
			bool fComeIn = false;
			Vector3 tempPos = new Vector3(0f, 0f, 0f);

			GameObject CarObj = (GameObject)CarObjList[i];
			Transform TempPosObj = CarObj.transform.FindChild("TempPos");

			int BackCarNext = (i+1+vehicleCount)%vehicleCount;
			GameObject BackCarObj = (GameObject)CarObjList[BackCarNext];

			bool fToMove = false;

			Vector3 CarOriginPos = CarObj.transform.position;
			Vector3 BackCarOriginPos = BackCarObj.transform.position;

			// 충돌 판단
			if(InBackNear(CarOriginPos, BackCarOriginPos)){
				// A car within 15 m of car i+1 keeps its own position as command and is skipped by
				// the window loop; the last car is compared with car 0 because of the wrap.
				TempPosObj.localPosition = new Vector3(CarOriginPos.x, 0f, CarOriginPos.z);
				fToMove = true;
			}else{
				TempPosObj.localPosition = new Vector3(0f, 0f, 0f);
			}

			RealDist = GetDistance(CarOriginPos, MainBusGO.transform.position);
			if(RealDist<MinDist){
				MinDist = RealDist;
				MinNum = i;
			}

			if(fToMove){
				AvailableCars.Add(1);
			}else{
				AvailableCars.Add(0);
			}				

			TempPosObj.localScale = new Vector3(0f, TempPosObj.localScale.y, TempPosObj.localScale.z);
				
		}
		
		// Set before the vehicleCount check, so LateUpdate gets a centre index even with fewer
		// than five cars.
		minNearCarNum = MinNum;
		// 차량의 전체 숫자가 5보다 작으면 충돌을 체크하지 않는다.
		if(vehicleCount<5) return;
		for(int i=MinNum-2;i<=MinNum+2;i++){
			int index = (i+vehicleCount)%vehicleCount;
			GameObject tempCarObj = (GameObject)CarObjList[index];
			tempanimObj = tempCarObj.transform.FindChild("TempPos");
			tempanimObj.localScale = new Vector3(1f, tempanimObj.localScale.y, tempanimObj.localScale.z);
			// 전방차량이 없으면 1이 설정되어 있고 검색없이 원래의 자리에서 움직인다.
			if((int)AvailableCars[index]==1) continue;

			Transform tempzone = tempCarObj.transform.FindChild("EndPos");
			
			int NextCarNum = (i+1+vehicleCount)%vehicleCount;
			GameObject tempNextCarObj = (GameObject)CarObjList[NextCarNum];
			
			Vector3 tempcarPos = tempCarObj.transform.position;
			Vector3 tempnextPos = tempNextCarObj.transform.position;
			Vector3 tempPos = new Vector3(0f, 0f, 0f);
			
			GameObject nextObj = null;
			float tempdist = 0f;
			float tempNextdist = 30f; // 최대 프리퀀시 30미터
			float tempNextX = 0f;
			bool fAvailableNext = false;
			
			// 두 차량간의 최단 거리를 계산
			int stepCount = (int)tempzone.localScale.y-1;
			// 제일 가까운차와 나의 차이
			float ownSpeed_h = tempzone.localScale.x;
			// 제일 가까운차의 높이 보간값 CarPosList 변수의 Element 숫자를 나타낸다.
			// 해당위치를 가지고 간다.
			int mainBusClear = (int)tempanimObj.localScale.y;
			
			// 충돌 시뮬레이션 오브젝트 리포지션
			tempFRect.position = tempCarObj.transform.FindChild("CollFLPos").position;
			// Yaw only, so a car pitched on a slope still gets a level test box.
			tempFRect.eulerAngles = new Vector3(0f, tempCarObj.transform.eulerAngles.y, 0f);

			// 뒤쪽의 차량을 체크하는 것이 아니라 본 차량의 앞부분을 검색하여 다음차량의
			// 모서리 중 어느 하나라도에 닿아 앞이 막혔다는 것을 알려주는 충돌체크
			if(InForwardNear(tempCarObj.transform, tempNextCarObj.transform)){
				aheadFL = tempNextCarObj.transform.FindChild("FLPos");
				aheadFR = tempNextCarObj.transform.FindChild("FRPos");
				aheadBL = tempNextCarObj.transform.FindChild("BLPos");
				aheadBR = tempNextCarObj.transform.FindChild("BRPos");
				aheadCF = tempNextCarObj.transform.FindChild("CFPos");
				aheadCB = tempNextCarObj.transform.FindChild("CBPos");
				
				targetpos1.position = aheadFL.position;
				targetpos2.position = aheadFR.position;
				targetpos3.position = aheadBL.position;
				targetpos4.position = aheadBR.position;
				targetpos5.position = aheadCF.position;
				targetpos6.position = aheadCB.position;
				realtargetpos.position = tempNextCarObj.transform.position;
				
				tempFRect.eulerAngles = new Vector3(0f, 0f, 0f);
				tempFRect.position = new Vector3(0f, 0f, 0f);
				
				// Example: a leader corner at offset (1.5, 0, 20) from CollFLPos is inside the
				// 0..4 by 0..30 strip and makes the leader count.
				if(PosInForwardRect(targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)){
					// 이전 차량 우선 선정이 떨어진 거리를 갱신시킨 새로운 차량을 우선시한다.
					tempdist = GetDistance(tempcarPos, tempnextPos);
					if(tempNextdist>tempdist){
						nextObj = tempNextCarObj;
						tempNextdist = tempdist;
						// 현재차량의 위치 (5)에서 앞쪽에서 체크한 차량까지의 위치
						tempNextX = realtargetpos.position.z;
						fAvailableNext = true;
					}
				}
			}
			
			// 앞차와 가까우면 메인버스 판단보다 먼저 우선적으로 멈추도록 한다.
			if(tempNextdist<15f){
				// Leader car under 15 m: hold in place and skip the main bus test.
				tempPos = new Vector3(tempCarObj.transform.position.x, 0f, tempCarObj.transform.position.z);
				tempanimObj.localPosition = tempPos;
				continue;
			}
			
			// 충돌판단의 오브젝트를 메인버스쪽 체크로 만든다.
			if(InForwardNear(tempCarObj.transform, MainBusGO.transform)){
				aheadFL = tempFL;
				aheadFR = tempFR;
				aheadBL = tempBL;
				aheadBR = tempBR;
				aheadCF = tempCF;
				aheadCB = tempCB;
				
				targetpos1.position = aheadFL.position;
				targetpos2.position = aheadFR.position;
				targetpos3.position = aheadBL.position;
				targetpos4.position = aheadBR.position;
				targetpos5.position = aheadCF.position;
				targetpos6.position = aheadCB.position;
				realtargetpos.position = MainBusGO.transform.position;
				
				tempFRect.eulerAngles = new Vector3(0f, 0f, 0f);
				tempFRect.position = new Vector3(0f, 0f, 0f);
				
				if(PosInForwardRect(targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)){
					// 이전 차량 우선 선정이 떨어진 거리를 갱신시킨 새로운 차량을 우선시한다.
					tempdist = GetDistance(tempcarPos, MainBusGO.transform.position);
					if(tempNextdist>tempdist){
						nextObj = MainBusGO;
						tempNextdist = tempdist;
						// 현재차량의 위치 (5)에서 앞쪽에서 체크한 차량까지의 위치
						tempNextX = realtargetpos.position.z;
						fAvailableNext = true;
					}
				}
			}else{
				tempanimObj.localScale = new Vector3(tempanimObj.localScale.x, 1f, tempanimObj.localScale.z);
			}
			
			if(tempNextdist<15f){
				// 앞의 차량과 Safe 하지 못하면 
				if(stepCount==0){
					// 앞의 차량이 1개 웨이포인트에 있는 경우
					if(mainBusClear==0){
						tempPos = new Vector3(tempCarObj.transform.position.x, 0f, tempCarObj.transform.position.z);
						tempanimObj.localPosition = tempPos;
					}else{
						tempanimObj.localPosition = new Vector3(0f, 0f, 0f);
					}
				}else{
					// 앞쪽 차량의 웨이포인트 순번이 2개 이상인 경우
					// 앞쪽 포인트에 차량이 있고 너무 가까히 붙었다. 일단 멈추도록 한다.
					tempPos = new Vector3(tempCarObj.transform.position.x, 0f, tempCarObj.transform.position.z);
					tempanimObj.localPosition = tempPos;
				}
			}else{
				if(tempNextdist>15f && fAvailableNext){
					if(tempNextX>15f){
						// 앞쪽 웨이포인트에 차량이 있지만 아직 멀어서 멈출 필요가 없음
						if(stepCount==0){
							// Distance is measured in XZ from the car's pivot to the world point
							// stored in EndPos.localPosition.
							if(GetToEndDistance(tempCarObj)<(tempNextX-15f)){
								tempPos = new Vector3(0f, 0f, 0f);
							}else{
								calctargetpos.position = new Vector3(2f, 0f, tempNextX-15f);
								
								tempFRect.position = tempCarObj.transform.FindChild("CollFLPos").position;
								tempFRect.eulerAngles = tempCarObj.transform.eulerAngles;
								if(nextObj){
									// 보간할 차량의 속도 산정
									float tempSpeed;
									if(nextObj.tag=="MainBus"){
										tempSpeed = nextObj.GetComponent<csGlobal>().curSpeed_h;
										tempanimObj.localScale = new Vector3(tempanimObj.localScale.x, 0f, tempanimObj.localScale.z);
									}else{
										tempSpeed = nextObj.transform.FindChild("EndPos").localScale.x;
									}
									// Example: own 30 km/h, main bus at 45: the car is slower, so
									// the command stays zero.
									if(ownSpeed_h<tempSpeed){
										tempPos = new Vector3(0f, 0f, 0f);
									}else{
										tempPos = new Vector3(calctargetpos.position.x, tempSpeed, calctargetpos.position.z);
									}
								}
							}
						}else{
							tempPos = new Vector3(0f, 0f, 0f);
						}
					}else{
						// 앞의 차량이 가까우면 서라는 판단
						tempPos = new Vector3(tempCarObj.transform.position.x, 0f, tempCarObj.transform.position.z);
					}
					tempanimObj.localPosition = tempPos;
				}else{
					tempanimObj.localPosition = tempPos;
				}
			}
		}
	}
	
	
	// 계산을 줄이기 위해서 본 차량의 30미터 부근까지만 체크한다.
	private bool InForwardNear(Transform origin, Transform target){
		// Beyond 30 m in XZ gives false and under 0.1 m gives true; otherwise true only when the
		// target lies within 90 degrees of the origin's forward vector, 90 included. Example: a
		// target 10 m straight behind gives 180 degrees and false.
		float dist = GetDistance(origin.position, target.position);
		if(dist > 30f){
			return false;
		}else if(dist < 0.1f){
			return true;
		}else if(Vector3.Angle(origin.forward, (target.position - origin.position))>90f){
			return false;
		}else{
			return true;
		}
	}
	
	// 후차의 브레이크 판단을 위해서 본 차량의 15미터 부근까지만 체크한다.
	// 계산 메모리를 줄이기 위해서
	private bool InBackNear(Vector3 origin, Vector3 target){
		// Distance only, no direction: anything within 15 m in XZ, 15 included, counts.
		float dist = GetDistance(origin, target);
		if(dist > 15f){
			return false;
		}else{
			return true;
		}
	}
	
	// 두 점사이의 거리를 구한다.
	private float GetDistance(Vector3 start, Vector3 end){
		// Horizontal distance, height ignored. Example: (0,5,0) to (3,0,4) gives 5.
		return Mathf.Sqrt((start.x - end.x) * (start.x - end.x)+ (start.z - end.z) * (start.z - end.z));
	}
	
	// 브레이크 검출을 위해 본 차량 앞쪽 30미터를 검출한다.
	private bool PosInForwardRect(Vector3 pos1, Vector3 pos2, Vector3 pos3, Vector3 pos4, Vector3 pos5, Vector3 pos6, Vector3 pos7){
		// Each point is an offset in the probe's frame; it hits when x is strictly between 0 and 4
		// and z strictly between 0 and 30, y ignored. Any one of the seven points is enough; a
		// point exactly on an edge misses.
		if(pos1.x>0f && pos1.x<4f && pos1.z>0f && pos1.z<30f){
			return true;
		}
		if(pos2.x>0f && pos2.x<4f && pos2.z>0f && pos2.z<30f){
			return true;
		}
		if(pos3.x>0f && pos3.x<4f && pos3.z>0f && pos3.z<30f){
			return true;
		}
		if(pos4.x>0f && pos4.x<4f && pos4.z>0f && pos4.z<30f){
			return true;
		}
		if(pos5.x>0f && pos5.x<4f && pos5.z>0f && pos5.z<30f){
			return true;
		}
		if(pos6.x>0f && pos6.x<4f && pos6.z>0f && pos6.z<30f){
			return true;
		}
		if(pos7.x>0f && pos7.x<4f && pos7.z>0f && pos7.z<30f){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Revolutions per minute for speed v_s in m/s on a wheel of the given radius: v/(2πr)·60.
	/// Example: 10 m/s on radius 0.5 gives about 191.
	/// </summary>
	public float GetRPM_s(float radius, float v_s){
		return v_s*60f/2f/Mathf.PI/radius;		
	}
	
	/// <summary>
	/// m/s to km/h: 10 gives 36.
	/// </summary>
	private float GetHourSpeed(float secondspeed){
		return secondspeed*3.6f;
	}

	/// <summary>
	/// km/h to m/s: 36 gives 10.
	/// </summary>
	private float GetSecondSpeed(float hourspeed){
		return hourspeed/3.6f;
	}
	
	/// <summary>
	/// Advances a vehicle past waypoint endposnum: the body takes the reached target's heading,
	/// then EndPos is retargeted to waypoint endposnum+1 with scale (current speed in km/h,
	/// waypoint scale.y, waypoint number). Vehicles tagged BackCar use CarPosList and any other tag
	/// BusPosList; the list index is taken as the waypoint number.
	/// </summary>
	public void MoveNext(GameObject go, int endposnum, float curV_s, int VehicleNo){
		int index = endposnum;
		go.transform.eulerAngles = new Vector3(0f, go.transform.FindChild("EndPos").localEulerAngles.y, 0f);
		index++;
		if(go.tag=="BackCar"){
			// Past the end the vehicle jumps to waypoint 0 at ground height with its heading and
			// targets waypoint 1, so the list needs at least two entries; as in the init methods,
			// scale.x then holds waypoint 0's height rather than a speed. Example: 20 waypoints,
			// endposnum 19 wraps; endposnum 7 targets waypoint 8.
			if(index>=CarPosList.Count){
				// 이동
				go.transform.position = new Vector3((((GameObject)CarPosList[0])).transform.position.x, 0f, (((GameObject)CarPosList[0])).transform.position.z);
				go.transform.eulerAngles = new Vector3(0f, (((GameObject)CarPosList[0])).transform.eulerAngles.y, 0f);
				Transform tempTrans = go.transform.FindChild("EndPos");
				tempTrans.localPosition = (((GameObject)CarPosList[1])).transform.position;
				tempTrans.localEulerAngles = (((GameObject)CarPosList[1])).transform.eulerAngles;
				tempTrans.localScale = new Vector3((((GameObject)CarPosList[0])).transform.position.y, (((GameObject)CarPosList[1])).transform.localScale.y, (((GameObject)CarPosList[1])).transform.localScale.z);
			}else{
				// 이동
				Transform tempTrans = go.transform.FindChild("EndPos");
				tempTrans.localPosition = (((GameObject)CarPosList[index])).transform.position;
				tempTrans.localEulerAngles = (((GameObject)CarPosList[index])).transform.eulerAngles;
				// 실시간 값 적용
				tempTrans.localScale = new Vector3(GetHourSpeed(curV_s), (((GameObject)CarPosList[index])).transform.localScale.y, (((GameObject)CarPosList[index])).transform.localScale.z);
			}
		}else{
			// Buses follow the same rules on BusPosList.
			if(index>=BusPosList.Count){
				// 이동
				go.transform.position = new Vector3((((GameObject)BusPosList[0])).transform.position.x, 0f, (((GameObject)BusPosList[0])).transform.position.z);
				go.transform.eulerAngles = new Vector3(0f, (((GameObject)BusPosList[0])).transform.eulerAngles.y, 0f);
				Transform tempTrans = go.transform.FindChild("EndPos");
				tempTrans.localPosition = (((GameObject)BusPosList[1])).transform.position;
				tempTrans.localEulerAngles = (((GameObject)BusPosList[1])).transform.eulerAngles;
				tempTrans.localScale = new Vector3((((GameObject)BusPosList[0])).transform.position.y, (((GameObject)BusPosList[1])).transform.localScale.y, (((GameObject)BusPosList[1])).transform.localScale.z);
			}else{
				// 이동
				Transform tempTrans = go.transform.FindChild("EndPos");
				tempTrans.localPosition = (((GameObject)BusPosList[index])).transform.position;
				tempTrans.localEulerAngles = (((GameObject)BusPosList[index])).transform.eulerAngles;
				// 실시간 값 적용
				tempTrans.localScale = new Vector3(GetHourSpeed(curV_s), (((GameObject)BusPosList[index])).transform.localScale.y, (((GameObject)BusPosList[index])).transform.localScale.z);
			}
		}
	}

	// 최대 전방 회전반경 10 미터까지의 거리를 구함
	private float GetToEndDistance(GameObject go){
		// XZ distance from the vehicle to the world point stored in EndPos.localPosition, its
		// current target waypoint.
		Transform tempTrans = go.transform.FindChild("EndPos");
		Vector3 oriPos = go.transform.position;
		Vector3 endPos = tempTrans.localPosition;
		endPos.y = 0f;
		
		return Mathf.Sqrt((oriPos.x-endPos.x)*(oriPos.x-endPos.x) + (oriPos.z-endPos.z)*(oriPos.z-endPos.z));
	}

	/// <summary>
	/// Shows or hides the Graphics child, calling SetActive only when the state changes.
	/// </summary>
	private void vehicleSetVisible(GameObject go, bool visible){
		GameObject obj = go.transform.FindChild("Graphics").gameObject;
		if(visible){
			if(!obj.activeSelf){
				obj.SetActive(true);	
			}
		}else{
			if(obj.activeSelf){
				obj.SetActive(false);
			}
		}
	}
	
}
