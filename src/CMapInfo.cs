/*
 * Holds one square tile of a generated road course: its grid cell, the sides where the road enters
 * and leaves, the prefab names chosen for it, and the scene objects made from those prefabs.
 * CreateLogicalMap picks the tile's shape and cell from the previous tile's exit side and
 * coordinates. CreateRealMap, CreateVehiclePos and CreateMainVehiclePos then instantiate prefabs
 * from Resources at the cell's world origin (x*200, 0, z*200). The Assign methods number the
 * vehicle slots inside those prefabs and return the last number, so numbering can run on across
 * tiles. PosInMap and GetRecordCameraPos answer position queries against the same 200-unit cell.
 */
using UnityEngine;
using System.Collections;



/// <summary>
/// Tile state is filled in stages: the logical fields first, then the build names from the manager,
/// then the GameObjects, which this tile destroys and replaces itself.
/// </summary>
public class CMapInfo {
	/// <summary>
	/// Grid cell of the tile; each cell is 200 world units wide, with its centre at (x*200, z*200),
	/// so cell (2, 3) is centred at world (400, 600).
	/// </summary>
	public int x = 0;
	public int z = 0;
	/// <summary>
	/// Side letters (E, W, S or N) where the road enters and leaves this tile; the manager uses end
	/// as the direction for placing the next tile.
	/// </summary>
	public string start;
	public string end;
	/// <summary>
	/// "Road" plus the start and end letters; it names the road prefab under Roads/ and selects the
	/// camera offset case.
	/// </summary>
	public string mapname;
	/// <summary>
	/// buildname is the building prefab name; buildsetname is the Resources subfolder under
	/// Buildings/ that holds it.
	/// </summary>
	public string buildname;
	public string buildsetname;
	public string vehicleposname;
	public string mainvehicleposname;
	
	/// <summary>
	/// Scene objects created from the prefab names above; each is null until its Create method
	/// runs.
	/// </summary>
	public GameObject map = null;
	public GameObject building = null;
	public GameObject vehiclepos = null;
	public GameObject mainvehiclepos = null;

	//0/////////////////////////////////////////////////////////////////////////
	//맵의 도로종류에 따라 녹화용 카메라 위치를 결정함
	//
	public Vector3 GetRecordCameraPos()
	{
		// Cell coordinates stay 0 for a map name that matches no case, so the camera then sits
		// near the world origin.
		Vector3 pos = new Vector3(0,0,0);
		// Each case moves the point off the tile centre by 10 units on one or both axes, depending
		// on the road shape; for example RoadES at cell (2, 3) gives (410, 7, 590).
		switch(mapname)
		{
		case "RoadEW":
			pos.x = x * 200;
			pos.z = z * 200 - 10;
			break;
		case "RoadES":
			pos.x = x * 200 + 10;
			pos.z = z * 200 - 10;
			break;
		case "RoadEN":
			pos.x = x * 200 + 10;
			pos.z = z * 200 + 10;
			break;
		case "RoadWE":
			pos.x = x * 200;
			pos.z = z * 200 + 10;
			break;
		case "RoadWS":
			pos.x = x * 200 - 10;
			pos.z = z * 200 - 10;
			break;
		case "RoadWN":
			pos.x = x * 200 - 10;
			pos.z = z * 200 + 10;
			break;
		case "RoadSN":
			pos.x = x * 200 - 10;
			pos.z = z * 200;
			break;
		case "RoadSE":
			pos.x = x * 200 + 10;
			pos.z = z * 200 - 10;
			break;
		case "RoadSW":
			pos.x = x * 200 - 10;
			pos.z = z * 200 - 10;
			break;
		case "RoadNS":
			pos.x = x * 200 + 10;
			pos.z = z * 200;
			break;
		case "RoadNE":
			pos.x = x * 200 - 10;
			pos.z = z * 200 + 10;
			break;
		case "RoadNW":
			pos.x = x * 200 + 10;
			pos.z = z * 200 + 10;
			break;
		}
		// Every case uses the same camera height of 7.
		pos.y = 7;
		
		return pos;
	}

	//1/////////////////////////////////////////////////////////////////////////
	//각맵의 전역좌표에 배경용 차들을 배치하기 위한 위치정보를 생성함
	//
	public void CreateVehiclePos()
	{
		//배경용 버스노선도 만들 필요가 없는 경우
		if (vehicleposname == string.Empty) return;
		
		//이전에 만들었있었던 비히클포지션은 제거
		if (vehiclepos) Object.Destroy(vehiclepos);
		
		//버히클 포지션 위치생성
		vehiclepos = Object.Instantiate(Resources.Load("BackVehiclePos/" + vehicleposname), new Vector3(x*200, 0, z*200), Quaternion.identity) as GameObject;
	}

	//8/////////////////////////////////////////////////////////////////////////
	//각맵의 전역좌표에 차들이 배치될 위치를 만듦
	//
	public void CreateMainVehiclePos()
	{
		//메인 차량위치를 만들 필요가 없는 경우
		if (mainvehicleposname == string.Empty) return;
		
		//이전에 만들어있었던 비히클포지션은 제거
		if (mainvehiclepos) Object.Destroy(mainvehiclepos);
		
		//차들의 위치를 표시함
		mainvehiclepos = Object.Instantiate(Resources.Load("MainVehiclePoses/" + mainvehicleposname), new Vector3(x*200, 0, z*200), Quaternion.identity) as GameObject;
	}

	//9/////////////////////////////////////////////////////////////////////////
	//출발점에서 끝점까지의 차들이 배치되어있는 순번을 배정함. Z값이 작을수록 먼저 배치됨
	public int AssignMainPosNumber(int startnum)
	{
		// Numbers continue from the caller's value, so the first slot gets startnum+1.
		int retnum = startnum;
		// The slot count is stored as the x scale of the "Count" child of the instantiated prefab;
		// CreateMainVehiclePos must run first, or mainvehiclepos is null.
		int cnt = (int)mainvehiclepos.transform.FindChild("Count").transform.localScale.x;
		// With startnum -1 and a count of 3, slots Pos0, Pos1 and Pos2 get 0, 1 and 2, and 2 is
		// returned for the next tile to continue from.
		for (int i=0; i<cnt; i++) 
		{
			retnum++;
			
			Transform pos = mainvehiclepos.transform.FindChild("Pos"+i).transform;
			// The order number is written into the slot's z scale; its x and y scale are kept.
			pos.localScale = new Vector3(pos.localScale.x, pos.localScale.y, retnum);
		}
		return retnum;
	}
	
	//2/////////////////////////////////////////////////////////////////////////
	//출발점에서 끝점까지의 차들이 배치되어있는 순번을 배정함. Z값이 작을수록 먼저 배치됨
	public int AssignPosNumber(int startnum, bool fCar)
	{
		// Same numbering scheme as AssignMainPosNumber, but on the background positions from
		// CreateVehiclePos, with separate slot sets for cars and buses.
		int retnum = startnum;
		if (fCar) {
			//자차
			int cnt = (int)vehiclepos.transform.FindChild("Count").transform.localPosition.x;
			
			// For cars the slot count is the x of the Count child's local position, and slots are
			// named CarPos0, CarPos1 and so on.
			for (int i=0; i<cnt; i++) 
			{
				retnum++;
				
				Transform pos = vehiclepos.transform.FindChild("CarPos"+i).transform;
				pos.localScale = new Vector3(pos.localScale.x, pos.localScale.y, retnum);
			}	
			
		} else {
			//버스
			int cnt = (int)vehiclepos.transform.FindChild("Count").transform.localPosition.y;
			
			// For buses the count comes from the y of the same local position, and slots are named
			// BusPos0, BusPos1 and so on.
			for (int i=0; i<cnt; i++) 
			{
				retnum++;
				
				Transform pos = vehiclepos.transform.FindChild("BusPos"+i).transform;
				pos.localScale = new Vector3(pos.localScale.x, pos.localScale.y, retnum);
			}	
		}
		// Returns the last number used, or startnum unchanged when the count is 0.
		return retnum;
	}

	//3/////////////////////////////////////////////////////////////////////////
	//맵박스의 흐름을 결정해줌
	//
	public bool CreateLogicalMap(int prevx, int prevz, string DirecType, bool nomorecos, bool mustcos)
	{
		// True only when a turning tile (entry and exit on adjacent sides) is chosen; the manager
		// counts these against its remaining budget.
		bool fCreateCorner = false;
		// With no incoming direction the tile is a straight south-to-north road one cell north of
		// the given cell; this path sets no vehicle position names.
		if (DirecType == string.Empty) 
		{
			start = "S";
			end = "N";
			mapname = "RoadSN";
			x = prevx;
			z = prevz + 1;
			
			return fCreateCorner;
		}
		
		// Candidate shapes are stored without the "Road" prefix, as entry letter plus exit letter;
		// the entry side is opposite the previous tile's exit side.
		ArrayList directionList = new ArrayList();
		int index;
		
		directionList.Clear();
		switch (DirecType) 
		{
		case "E":
			// mustcos limits the choice to turning shapes.
			if (mustcos) 
			{
				directionList.Add("WN");
			}
			else 
			{
				directionList.Add("WE");
				directionList.Add("WN");
			}
			
			// Random draw plus the current clock second, wrapped by the list size: with three
			// candidates, a draw of 1 and second 59 give 60 % 3 = 0, the first candidate.
			index = (Random.Range(0, directionList.Count) + System.DateTime.Now.Second) % directionList.Count;
			mapname = "Road" + directionList[index];
			// The same shape suffix selects the background and main vehicle position prefabs, so
			// they match the road.
			vehicleposname = "VehiclePos" + directionList[index];
			mainvehicleposname = "MainVehiclePos"+ directionList[index];
			
			switch (mapname) 
			{
			case "RoadWE":
				start = "W";
				end = "E";
				// A previous exit to the east puts this tile one cell further along x.
				x = prevx + 1;
				z = prevz;
				break;
			case "RoadWN":
				start = "W";
				end = "N";
				x = prevx + 1;
				z = prevz;
				fCreateCorner = true;
				break;
			}			
			break;
			
		//-----------------------------------------------------------------	
		case "W":
			if (mustcos) 
			{
				directionList.Add("EN");
			}
			else 
			{
				directionList.Add("EW");
				directionList.Add("EN"); 
			}

			index = (Random.Range(0, directionList.Count) + System.DateTime.Now.Second) % directionList.Count;
			mapname = "Road" + directionList[index];
			vehicleposname = "VehiclePos" + directionList[index];
			mainvehicleposname = "MainVehiclePos"+ directionList[index];
	
			switch (mapname) 
			{
			case "RoadEW":
				start = "E";
				end = "W";
				// A previous exit to the west puts this tile one cell back along x.
				x = prevx - 1;
				z = prevz; 
				break;
			case "RoadEN":
				start = "E";
				end = "N";
				x = prevx - 1;
				z = prevz;
				fCreateCorner = true;
				break;
			}
			break;
			
		//-------------------------------------------------------------------	
		case "N":
			if (mustcos) 
			{
				directionList.Add("SW");
				directionList.Add("SE");
			} 
			else 
			{
				directionList.Add("SW");
				directionList.Add("SN");
				directionList.Add("SE");
			}
			index = (Random.Range(0, directionList.Count) + System.DateTime.Now.Second) % directionList.Count;
			mapname = "Road" + directionList[index];
			vehicleposname = "VehiclePos" + directionList[index];
			mainvehicleposname = "MainVehiclePos"+ directionList[index];
			switch (mapname) 
			{
			case "RoadSW":
				start = "S";
				end = "W";
				// A previous exit to the north puts this tile one cell further along z, whichever
				// of the three shapes is chosen.
				x = prevx;
				z = prevz + 1;
				fCreateCorner = true;
				break;
			case "RoadSN":
				start = "S";
				end = "N";
				x = prevx;
				z = prevz + 1;
				break;
			case "RoadSE":
				start = "S";
				end = "E";
				x = prevx;
				z = prevz + 1;
				fCreateCorner = true;
				break;
			}
			break;
		
		//--------------------------------------------------------	
		case "S":
			// An incoming "S" leaves every field as it was and returns false.
			break;
		}

		//코스의 위치가 코스센터를 쌓두면 않되는 코스범위내이면 재설정함
		if (nomorecos) 
		{
			// When no more turns are allowed, a turning pick is thrown away and the whole choice
			// is redone with a new draw.
			if (fCreateCorner) 
			{
				// With nomorecos set, every nested call returns false, because a nested turning
				// pick recurses again and a straight pick returns false, so this loop body does
				// not run and the last nested call's straight shape is the one kept.
				while (CreateLogicalMap(prevx, prevz, DirecType, nomorecos, mustcos))
				{
					fCreateCorner = true;
				}
				return false;
			}
			else 
			{
				return fCreateCorner;
			}
		}
		else 
		{
			return fCreateCorner;
		}
	}
	
	//4////////////////////////////////////////////////////////////////////////////
	//로직적으로 설정된 맵박스를 활성화 시킴
	//
	public void SetActiveMap()
	{
		// Requires CreateRealMap to have created both objects first.
		map.SetActive(true);
		building.SetActive(true);
	}


	//5////////////////////////////////////////////////////////////////////////////
	//로직적으로 설정된 맵박스를 비활성화 시킴
	//
	public void SetInActiveMap()
	{
		map.SetActive(false);
		building.SetActive(false);
	}


	//7//////////////////////////////////////////////////////////////////////////////////////////
	//실제 맵정보를 제거함
	//
	public void DeleteRealMap()
	{
		// Object.Destroy takes effect at the end of the frame, so the objects can still be found
		// during the current frame.
		if (map) Object.Destroy(map);
		if (building) Object.Destroy(building);
		map = null;
	}
	
	//6/////////////////////////////////////////////////////////////////////////
	//로직에서 설정한 맵박스 위치에 도로와 건물을 생성함
	//
	public void CreateRealMap()
	{
		// The previous road is removed before the name checks, so an empty name leaves the tile
		// with no road object.
		if (map)
		{
			Object.Destroy(map);
			map = null;
		}
		// An empty road or building name stops before any prefab is loaded; a building already
		// present stays.
		if (mapname == string.Empty) return;
		if (buildname == string.Empty) return;
		
		if (building) 
		{
			Object.Destroy(building);
			building = null;
		}
		// Road and buildings are placed at the cell's world origin with no rotation, so the
		// prefabs carry their own orientation.
		map = Object.Instantiate(Resources.Load("Roads/" + mapname), new Vector3(x*200, 0, z*200), Quaternion.identity) as GameObject;
		Debug.Log("Buildings/" + buildsetname + "/" + buildname);
		// The building prefab path is the set folder plus the numbered name from the manager, for
		// example Buildings/BuildingSN/BuildingSN2.
		building = Object.Instantiate(Resources.Load("Buildings/" + buildsetname + "/" + buildname), new Vector3(x*200, 0, z*200), Quaternion.identity) as GameObject;
	}



	//10/////////////////////////////////////////////////////////////////////////
	//스테이지 경계면을 벗어났는지 검사함
	public bool PosInMap(Vector3 pos)
	{
		// A half-width of 100 covers the whole 200-unit cell, with the edges included, so a point
		// exactly on a shared edge is inside both neighbouring tiles.
		if (pos.x < x*200 - 100) return false;
		if (pos.x > x*200 + 100) return false;
		if (pos.z < z*200 - 100) return false;
		if (pos.z > z*200 + 100) return false;
		return true;
	}
}
