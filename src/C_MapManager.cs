/*
 * Generates a whole course and keeps only the part near the player's vehicle active. mapList holds
 * a start parking tile at index 0, mapCount road tiles, and an end parking tile at the last index.
 * InitStart runs the stages in a fixed order: it counts the building prefabs available for each
 * road shape, lays out the tiles one after another from each tile's exit side, picks a random
 * building set for each, and instantiates everything inactive. It then activates the first four
 * tiles, places this object on the start parking marker, and numbers the vehicle slots. Each frame
 * Update finds the tile under this object and moves the window of active tiles when the tile index
 * changes.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Name of one Resources building folder and how many assets it holds; the count bounds the random
/// numbered pick in CreateAllBuildInfo.
/// </summary>
public class csBuildSetInfo
{
	public string buildsetname;
	public int count;
}


/// <summary>
/// Indices 0 and mapList.Count-1 are always cast to CParkMapInfo and those in between to CMapInfo,
/// which matches how InitMapInfo fills the list.
/// </summary>
public class csMapManager : MonoBehaviour {
	//-----public vars-----
	public ArrayList mapList = new ArrayList();
	public bool fMapMoving = false;
	/// <summary>
	/// Index into mapList of the tile this object was on at the last frame that found one; Update
	/// compares it with curMapNum to decide which way the window of active tiles moves.
	/// </summary>
	public int prevMapNum = 0;
	public int curMapNum = 0;
	public Transform SNroad;
	
	//-----private vars-----
	ArrayList backbusRoutList = new ArrayList();	
	ArrayList backcarRoutList = new ArrayList();
	ArrayList backBuses = new ArrayList();
	ArrayList backCars = new ArrayList();
	
	/// <summary>
	/// Number of road tiles between the two parking tiles; taken from csGlobal in InitStart.
	/// </summary>
	int mapCount = 0;						//기능스테이지의 총갯수
	int cosCount = 0;						//경로의 중앙에 불필요한 파츠들 사용갯수
	int level = 0;
	/// <summary>
	/// Remaining number of turning tiles, starting at cosCount * (level + 1); for example 5 per
	/// level at level 2 gives 15.
	/// </summary>
	int curRemainCos = 0;
	public bool fPleaseInit;
	
	int prevMapIndex  = 0;
	int curMapIndex  = 0;
	/// <summary>
	/// Loop flag for CreateAllMapInfo; set to true once the last road tile is placed.
	/// </summary>
	public bool mapCreated = false;
	
	ArrayList BuildSetInfoList = new ArrayList();
	ArrayList StartBuildSetInfoList = new ArrayList();
	ArrayList EndBuildSetInfoList = new ArrayList();
	
	public float estimatedtime = 0;
	
	
	//11//////////////////////////////////////////////////////////////////////////
	//컴포넌트 설정
	//
	void Start () 
	{
	}
	
	//10/////////////////////////////////////////////////////////////////////////
	//컴포넌트 시작
	//
	public csGlobal gValue;
	public void InitStart()
	{
		// Reads the level and counts before anything else, because curRemainCos and InitMapInfo
		// depend on them.
		gValue = GetComponent<csGlobal>();
		level = gValue.GameLevel;
		mapCount = gValue.constMapCount1;
		cosCount = gValue.constPerCosCount1;

		// The building counts must be loaded before CreateAllBuildInfo, which divides by them.
		InitBuildSetInfoList();
		InitStartBuildSetInfoList();
		InitEndBuildSetInfoList();
	
		estimatedtime = 0;
		curRemainCos = cosCount * (level + 1);
		// Order matters: the logical layout supplies the start and end letters that building names
		// need, and both are needed before prefabs are instantiated.
		CreateAllMapInfo();
		CreateAllBuildInfo();
		CreateAllRealMap();
		// The end parking tile's parkset must already exist, so this runs after CreateAllRealMap.
		gValue.MainParkPos = ((CParkMapInfo)mapList[mapList.Count-1]).parkset.transform.FindChild("MainParkRect");
		// Tiles are created inactive, so the first tiles are switched on here before the bus is
		// placed.
		InitStateMap();
		InitMainBus();
		InitBackBusAndCarRout();
		
		// Main vehicle slots are numbered before csVehicleManager creates vehicles.
		InitMainVehiclePoses();
		GetComponent<csVehicleManager>().CreateVehicles();
		
		GetComponent<csScore>().InitTargetCosList();
		// Frees assets loaded by Resources.LoadAll while counting building sets, which are not
		// otherwise referenced.
		Resources.UnloadUnusedAssets();
	}
	
	//12/////////////////////////////////////////////////////////////////////////
	//전체맵을 실맵컴포넌트로 만듦
	//
	public void CreateAllRealMap()
	{
		//로직정보 상태로된 맵을 실제 맵으로 생성
		((CParkMapInfo)mapList[0]).CreateRealMap();
		((CParkMapInfo)mapList[0]).SetInActiveMap();
		// Road tiles only; the two parking tiles are handled separately because they are a
		// different type.
		for (int i=1; i<mapList.Count-1; i++) 
		{
			((CMapInfo)mapList[i]).CreateRealMap();
			((CMapInfo)mapList[i]).SetInActiveMap();			
		}
		((CParkMapInfo)mapList[mapList.Count-1]).CreateRealMap();
		((CParkMapInfo)mapList[mapList.Count-1]).SetInActiveMap();
	}

	//09/////////////////////////////////////////////////////////////////////////
	//메인 차량들의 위치를 만들고 순번을 배정함
	public void InitMainVehiclePoses()
	{
		// Starting from -1 gives the first slot of the first road tile number 0; the parking tiles
		// get no main vehicle slots.
		int startnum = -1;
		
		for (int i=1; i<mapList.Count-1; i++) 
		{			
			((CMapInfo)mapList[i]).CreateMainVehiclePos();
			// Each tile returns its last number, so numbering runs on unbroken along the course in
			// tile order.
			startnum = ((CMapInfo)mapList[i]).AssignMainPosNumber(startnum);
		}
		
	}

	
	//08/////////////////////////////////////////////////////////////////////////
	//건물배치정보를 만듦
	//
	public void InitBuildSetInfoList()
	{
		// One folder for each of the twelve entry and exit pairs a road tile can have.
		string[] typeList = {
			"BuildingSN", "BuildingSE", "BuildingSW",
			"BuildingWE", "BuildingWS", "BuildingWN",
			"BuildingNS", "BuildingNW", "BuildingNE", 
			"BuildingEW", "BuildingEN", "BuildingES" 	};
		
		for (int i=0; i<typeList.Length; i++) 
		{
			csBuildSetInfo tempbsi = new csBuildSetInfo();	
			// The array length is the number of prefabs in the folder; a missing or empty folder
			// gives a count of 0.
			Object[] arr = Resources.LoadAll("Buildings/" + typeList[i]); 		//배치셋리스트를 알아냄
			
			tempbsi.buildsetname = typeList[i];
			tempbsi.count = arr.Length;
			BuildSetInfoList.Add(tempbsi);
		}
	}

	
	//07/////////////////////////////////////////////////////////////////////////
	//건물배치정보를 만듦
	//
	public void InitStartBuildSetInfoList()
	{
		// Only the four straight pairs are listed, so GetStartBuildSetCount returns 0 for any
		// other pair.
		string[] typeList = {
			"StartBuildingSN",
			"StartBuildingWE",
			"StartBuildingNS",
			"StartBuildingEW"			
		};
		for (int i=0; i<typeList.Length; i++) 
		{
			csBuildSetInfo tempbsi = new csBuildSetInfo();	
			Object[] arr = Resources.LoadAll("ParkBuildings/Start/" + typeList[i]); 		//배치셋리스트를 알아냄
			
			tempbsi.buildsetname = typeList[i];
			tempbsi.count = arr.Length;
			StartBuildSetInfoList.Add(tempbsi);
		}
	}

	
	//07/////////////////////////////////////////////////////////////////////////
	//건물배치정보를 만듦
	//
	public void InitEndBuildSetInfoList()
	{
		// End parking building folders, again only the four straight pairs.
		string[] typeList = {
			"EndBuildingSN",
			"EndBuildingWE",
			"EndBuildingNS",
			"EndBuildingEW"			
		};
		for (int i=0; i<typeList.Length; i++) 
		{
			csBuildSetInfo tempbsi = new csBuildSetInfo();	
			Object[] arr = Resources.LoadAll("ParkBuildings/End/" + typeList[i]); 		//배치셋리스트를 알아냄
			
			tempbsi.buildsetname = typeList[i];
			tempbsi.count = arr.Length;
			EndBuildSetInfoList.Add(tempbsi);
		}
	}
	
	//06/////////////////////////////////////////////////////////////////////////
	//배경 버스경로표 만들기
	public void InitBackBusAndCarRout()
	{
		CParkMapInfo startpark = ((CParkMapInfo)mapList[0]);
		CParkMapInfo endpark = ((CParkMapInfo)mapList[mapList.Count-1]);
		
		//배경용 버스노선을 배치
		startpark.CreateVehiclePos();
		// Every tile creates its background slot prefab before any numbering, because
		// AssignPosNumber reads from those objects.
		for (int i=1; i<mapList.Count-1; i++) 
		{
			((CMapInfo)mapList[i]).CreateVehiclePos();
		}
		endpark.CreateVehiclePos();
		//--------------------------------------------
		int curcarnum = -1;
		// Cars are numbered along the whole course, start park to end park, starting at 0.
		curcarnum = ((CParkMapInfo)mapList[0]).AssignPosNumber(curcarnum, true);
		for (int i=1; i<mapList.Count-1; i++) 
		{
			curcarnum = ((CMapInfo)mapList[i]).AssignPosNumber(curcarnum, true);
		}
		curcarnum = ((CParkMapInfo)mapList[mapList.Count-1]).AssignPosNumber(curcarnum, true);

		//--------------------------------------------
		int curbusnum = -1;
		// Buses are numbered separately, in the same course order, also starting at 0.
		curbusnum = ((CParkMapInfo)mapList[0]).AssignPosNumber(curbusnum, false);
		for (int i=1; i<mapList.Count-1; i++) 
		{
			curbusnum = ((CMapInfo)mapList[i]).AssignPosNumber(curbusnum, false);
		}
		curbusnum = ((CParkMapInfo)mapList[mapList.Count-1]).AssignPosNumber(curbusnum, false);
	}
	
	//05/////////////////////////////////////////////////////////////////////////
	//메인버스의 초기위치를 지정함
	
	public void InitMainBus()
	{
		// Searches every object tagged MainParkPos in the scene and uses the first one inside the
		// start parking tile.
		GameObject[] mains = GameObject.FindGameObjectsWithTag("MainParkPos");
		foreach(GameObject obj in mains)
		{
			if (((CParkMapInfo)mapList[0]).PosInMap(obj.transform.position))
			{
				// Moves the GameObject carrying this manager, the player's vehicle, onto the
				// marker and turns it to match.
				gameObject.transform.position   = obj.transform.position;
				gameObject.transform.eulerAngles = obj.transform.eulerAngles;
				break;
			}
		}
	}
	
	//04/////////////////////////////////////////////////////////////////////////
	//전체맵중에 첫번째 추가분 3개의 맵과 실제세개 맵을 활성화함을 설정
	//
	public void InitStateMap()
	{
		((CParkMapInfo)mapList[0]).SetActiveMap();
		((CMapInfo)mapList[1]).SetActiveMap();
		((CMapInfo)mapList[2]).SetActiveMap();
		((CMapInfo)mapList[3]).SetActiveMap();
		// With both numbers 0, Update shifts no tiles until the vehicle leaves the start tile.
		prevMapNum = 0;
		curMapNum = 0;
	}
	
	//03/////////////////////////////////////////////////////////////////////////
	//전체 목적지까지 맵들의 정보를 생성함
	//
	void CreateAllMapInfo()
	{
		InitMapInfo();
		// InitMapInfo always adds the two parking tiles, so this return does not trigger after it.
		if (mapList.Count <= 0) return;
		mapCreated = false;
		((CParkMapInfo)mapList[0]).CreateLogicalMap(0, 0, string.Empty, level);
		
		// Each new tile is placed from the previous tile's exit side and cell coordinates.
		string nextdirec = ((CParkMapInfo)mapList[0]).end;
		int prevX = ((CParkMapInfo)mapList[0]).x;
		int prevZ = ((CParkMapInfo)mapList[0]).z;
		int count = 0;
		
		while(!mapCreated)
		{
			count++;
			// count runs from 1 to mapCount, so every road tile between the parking tiles is laid
			// out once.
			if (count > mapCount) { mapCreated = true; break; }
			bool nomorecos = curRemainCos == 0;
			// Turns become compulsory once the remaining budget reaches 51 - count; for example 3
			// turns left at count 48 gives 3 >= 3.
			bool MustCos = curRemainCos >= (50 - count + 1);
			// A true return means a turning tile was placed, which uses up one from the budget.
			if (((CMapInfo)mapList[count]).CreateLogicalMap(prevX, prevZ, nextdirec, nomorecos, MustCos))
			{
				curRemainCos--;
			}
			//블록설치 방향을 바꿈
			nextdirec = ((CMapInfo)mapList[count]).end;
			prevX = ((CMapInfo)mapList[count]).x;
			prevZ = ((CMapInfo)mapList[count]).z;
		}
		((CParkMapInfo)mapList[mapList.Count-1]).CreateLogicalMap(prevX, prevZ, nextdirec, level);
	}	

	
	//07/////////////////////////////////////////////////////////////////////////
	//건물배치정보를 만듦
	//
	public void CreateAllBuildInfo()
	{
		int count, randnum = 0;
		string name;
		
		count = GetStartBuildSetCount(((CParkMapInfo)mapList[0]).start, ((CParkMapInfo)mapList[0]).end);
		
		name = "StartBuilding" + ((CParkMapInfo)mapList[0]).start + ((CParkMapInfo)mapList[0]).end;
		((CParkMapInfo)mapList[0]).buildsetname = name;
		// Picks a set number from 1 to count, for example count 4, draw 2 and second 30 give 32 %
		// 4 + 1 = 1; a count of 0 makes the modulo throw DivideByZeroException.
		randnum = ((Random.Range(0, count) + System.DateTime.Now.Second) % count) + 1;
		name = name + randnum;
		((CParkMapInfo)mapList[0]).buildname = name;
	
		for (int i=1; i<=mapList.Count-2; i++) 
		{
			count = GetBuildSetCount(((CMapInfo)mapList[i]).start, ((CMapInfo)mapList[i]).end);
			// The folder name and numbered prefab name come from the tile's start and end letters,
			// which CreateAllMapInfo must already have set.
			name = "Building" + ((CMapInfo)mapList[i]).start + ((CMapInfo)mapList[i]).end;
			((CMapInfo)mapList[i]).buildsetname = name;
			randnum = ((Random.Range(0, count) + System.DateTime.Now.Second) % count) + 1;
			name = name + randnum;
			((CMapInfo)mapList[i]).buildname = name;
		}
			
		// The end parking tile uses the EndBuilding folders in the same way.
		int idx = mapList.Count - 1;
		count = GetEndBuildSetCount(((CParkMapInfo)mapList[idx]).start, ((CParkMapInfo)mapList[idx]).end);
		name = "EndBuilding" + ((CParkMapInfo)mapList[idx]).start + ((CParkMapInfo)mapList[idx]).end;
		((CParkMapInfo)mapList[idx]).buildsetname = name;				
		randnum = ((Random.Range(0, count) + System.DateTime.Now.Second) % count) + 1;
		name = name + randnum;
		((CParkMapInfo)mapList[idx]).buildname = name;			
	}
	
	//07/////////////////////////////////////////////////////////////////////////
	//건물배치정보를 만듦
	//
	private int GetBuildSetCount(string start, string end)
	{
		string name;
		
		name =  "Building" + start + end;
		
		// Linear search by folder name; returns 0 when no entry matches.
		for (int m=0; m<BuildSetInfoList.Count; m++) 
		{
			if (name == ((csBuildSetInfo)BuildSetInfoList[m]).buildsetname)
			{
				return ((csBuildSetInfo)BuildSetInfoList[m]).count;
			}
		}
		return 0;	
	}

	//07/////////////////////////////////////////////////////////////////////////
	//건물배치정보를 만듦
	//
	private int GetStartBuildSetCount(string start, string end)
	{
		string name;
		
		name =  "StartBuilding"+ start + end;
		
		for (int m=0; m<StartBuildSetInfoList.Count; m++) 
		{
			if (name == ((csBuildSetInfo)StartBuildSetInfoList[m]).buildsetname)
			{
				return ((csBuildSetInfo)StartBuildSetInfoList[m]).count;
			}
		}
		return 0;	
	}

	//07/////////////////////////////////////////////////////////////////////////
	//건물배치정보를 만듦
	//
	private int GetEndBuildSetCount(string start, string end)
	{
		string name;
		
		name =  "EndBuilding"+ start + end;
		
		for (int m=0; m<EndBuildSetInfoList.Count; m++) 
		{
			if (name == ((csBuildSetInfo)EndBuildSetInfoList[m]).buildsetname)
			{
				return ((csBuildSetInfo)EndBuildSetInfoList[m]).count;
			}
		}
		return 0;	
	}


	//11/////////////////////////////////////////////////////////////////////////////////////
	//맵리스트를 초기화시킴
	//
	private void InitMapInfo()
	{
		// The list always ends up with mapCount + 2 entries: start park, road tiles, end park.
		mapList.Clear();
		mapList.Add(new CParkMapInfo());
		for (int i=0; i<mapCount; i++) 
		{
			mapList.Add(new CMapInfo());
		}
		mapList.Add(new CParkMapInfo());
	}



	//08/////////////////////////////////////////////////////////////////
	//맵위에서의 매인버스의 위치에 따라 활성화할 맵을 갱신함
	//
	void Update()
	{
		// The tile is looked up again every frame from this object's position.
		curMapNum = GetCurMapNumber(gameObject.transform.position);
		// Off every tile, prevMapNum is kept so the window moves once the vehicle returns to a
		// tile.
		if (curMapNum == -1) return;
		
		// A change of index is handled as a single one-tile step in that direction, so jumping
		// several tiles in one frame moves the window only once.
		if (prevMapNum != curMapNum)
		{
			if (prevMapNum < curMapNum)
			{
				CreateForwardMap(prevMapNum);
			}
			else 
			{
				CreateBackMap(prevMapNum);
			}
		}
		prevMapNum = curMapNum;		
	}
	
	/// <summary>
	/// Checks tiles in list order and returns the first match, so a point on an edge shared by two
	/// tiles belongs to the lower index.
	/// </summary>
	private int GetCurMapNumber(Vector3 pos)
	{
		if (((CParkMapInfo)mapList[0]).PosInMap(pos))
		{
			return 0;
		}
		for (int i=1; i<mapList.Count-1; i++) 
		{
			if (((CMapInfo)mapList[i]).PosInMap(pos))
			{
				return i;
			}
		}
		if (((CParkMapInfo)mapList[mapList.Count-1]).PosInMap(pos))
		{
			return mapList.Count-1;
		}
		return -1;
	}
	
	//20/////////////////////////////////////////////////////////////////
	//4칸 뒤의 맵을 비활성화시키고 4칸 앞의 맵을 활성화 시킴
	//
	private void CreateForwardMap(int prevNum)
	{
		// Moving forward from tile p switches off tile p-4 and switches on tile p+4; leaving tile
		// 4 for tile 5 switches off 0 and switches on 8.
		if (prevNum-4 >= 0)
		{
			// Index 0 is the start parking tile and is cast to its own type.
			if (prevNum-4 == 0)
			{
				((CParkMapInfo)mapList[0]).SetInActiveMap();
			}
			else 
			{
				((CMapInfo)mapList[prevNum-4]).SetInActiveMap();
			}
		}
		if (prevNum+4 <= mapList.Count-1)
		{
			if (prevNum+4 == mapList.Count-1)
			{
				((CParkMapInfo)mapList[mapList.Count-1]).SetActiveMap();
			}
			else 
			{
				((CMapInfo)mapList[prevNum+4]).SetActiveMap();
			}
		}
	}
	
	//21/////////////////////////////////////////////////////////////////
	//4칸 앞의 맵을 비활성화시키고 4칸 뒤의 맵을 활성화시킴
	//
	private void CreateBackMap(int prevNum)
	{
		// Moving back from tile p switches off tile p+4 and switches on tile p-4, when those
		// indices exist.
		if (prevNum+4 <= mapList.Count-1)
		{
			if (prevNum+4 == mapList.Count-1)
			{
				((CParkMapInfo)mapList[mapList.Count-1]).SetInActiveMap();
			}
			else
			{
				((CMapInfo)mapList[prevNum+4]).SetInActiveMap();
			}
		}
		if (prevNum-4 >= 0)
		{
			if (prevNum-4 == 0)
			{
				((CParkMapInfo)mapList[0]).SetActiveMap();
			}
			else 
			{
				((CMapInfo)mapList[prevNum-4]).SetActiveMap();
			}
		}
	}
	
	
	//02////////////////////////////////////////////////////////////////////////
	//StartParkingPlace를 만듦
	//
	private void CreateStartParkingPlace()
	{
		((CParkMapInfo)mapList[0]).CreateRealMap();
	}
	

	//03////////////////////////////////////////////////////////////////////////
	//EndParkinegPlace를 만듦
	//
	private void CreateEndParkingPlace()
	{
		((CParkMapInfo)mapList[mapList.Count-1]).CreateRealMap();
	}
	

	//04////////////////////////////////////////////////////////////////////////
	//StartParkingPlace를 제거함
	//
	private void DeleteStartParkingPlace()
	{
		((CParkMapInfo)mapList[0]).DeleteRealMap();
	}
	

	//05////////////////////////////////////////////////////////////////////////
	//EndParkinegPlace를 제거함
	//
	private void DeleteEndParkingPlace()
	{
		((CParkMapInfo)mapList[mapList.Count-1]).DeleteRealMap();
	}
	

	//06///////////////////////////////////////////////////////////////////////////////////
	//모든 실제맵정보를 제거함
	//
	public void DeleteAllRealMap()
	{
		// Destroys the road and building objects of every tile, parking tiles included; the
		// logical layout in mapList is kept.
		DeleteStartParkingPlace();
		for (int i=1; i<mapList.Count-1; i++) 
		{
			((CMapInfo)mapList[i]).DeleteRealMap();
		}
		DeleteEndParkingPlace();
	}
	
	
	//09////////////////////////////////////////////////////////////////////////////////////
	//현재 차량의 위치에 대한 녹화용 화면의 중심좌표를 돌려줌
	//
	public Vector3 GetRecordCameraPosition()
	{
		Vector3 cameraPos = new Vector3(0, 0, 0);
		int curMapNum = GetCurMapNumber(gameObject.transform.position);
		// Outside every tile the camera stays over the last tile the bus was on.
		if (curMapNum == -1) curMapNum = prevMapNum;
		// Parking tiles are cast to their own type because they are a separate class.
		if (curMapNum == 0)
		{
			cameraPos = ((CParkMapInfo)mapList[0]).GetRecordCameraPos();
		}
		else if (curMapNum == mapList.Count-1)
		{
			cameraPos = ((CParkMapInfo)mapList[curMapNum]).GetRecordCameraPos();
		}
		else 
		{
			cameraPos = ((CMapInfo)mapList[curMapNum]).GetRecordCameraPos();
		}		
		
		return cameraPos;
	}
	

	//파라메터 위치가 맵의 스테이지에 있는지를 판단함
	//
	public bool PosInScene(Vector3 pos)
	{
		bool ret = false;
		// Only the current tile and the two on each side are tested; at tile 0 that means tiles 0,
		// 1 and 2.
		for (int i=curMapNum-2; i<=curMapNum+2; i++) 
		{
			if (i>=0 && i<=mapList.Count-1)
			{
				if (i==0 || i == mapList.Count-1)
				{
					// Returns at the first tile that contains the point; indices outside the list
					// are skipped.
					ret = ((CParkMapInfo)mapList[i]).PosInMap(pos);
					if (ret)
					{
						return ret;
					}
				}
				else 
				{
					ret = ((CMapInfo)mapList[i]).PosInMap(pos);
					if (ret)
					{
						return ret;
					}
				}
			}
		}
		return false;
	}
    public bool PosInParkingPlace(Vector3 pos)
    {
        // Tests only the end parking tile, the last entry in mapList.
        return ((CParkMapInfo)mapList[mapList.Count - 1]).PosInMap(pos);
    }

}
