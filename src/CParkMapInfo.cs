/*
 * Describes one 200-unit cell of a parking map and builds the scene content for it.
 * CreateLogicalMap sets the cell's coordinates, entry and exit sides and prefab names from the
 * previous cell. It also samples parking spots from a temporary copy of the level set.
 * CreateRealMap then spawns the map, the building, the level set and the sampled buses at that
 * cell. DeleteRealMap destroys them, and the SetActive pair hides or shows them. CreateVehiclePos
 * must run before AssignPosNumber, which numbers the spawned start positions.
 */
using UnityEngine;
using System.Collections;

public class CParkMapInfo
{    

    /// <summary>
    /// Set true only for the origin cell, which an empty direction creates; CreateRealMap uses it
    /// to pick the Start building folder.
    /// </summary>
    public bool fStart;

    public string start;
    public string end;

    /// <summary>
    /// Cell coordinates on the map grid, where each step is 200 world units, so cell (1, -1) is
    /// centred at world (200, 0, -200).
    /// </summary>
    public int x; public int z;
    public GameObject map;
    public GameObject building;
    public GameObject parkset;
    public GameObject vehiclepos;

    public string mapname;
    public string buildname;
    public string buildsetname;
    public string parksetname;
    public string vehicleposname;

    public int BackBusAllCount;
    public int BusInParkCount;
    /// <summary>
    /// CParkBusInfo records sampled by CreateLogicalMap; CreateRealMap turns each one into a
    /// GameObject stored in ParkBusArray.
    /// </summary>
    public ArrayList BusObjNumArr;
    /// <summary>
    /// Live bus GameObjects. The list is created in CreateLogicalMap, so the show, hide and delete
    /// methods need that call to have run first.
    /// </summary>
    public ArrayList ParkBusArray;

    //지도를 위한 카메라위치를 만든다.
    public Vector3 GetRecordCameraPos()
    {
        // Centres the camera over the cell at height 25, so cell (2, 1) gives (400, 25, 200).
        Vector3 pos = new Vector3(0, 0, 0);

        pos.x = x * 200;
        pos.z = z * 200;

        pos.y = 25;

        return pos;
    }

    /// <summary>
    /// An empty DirectType makes the origin start cell. Otherwise the cell moves one step from
    /// (prevx, prevz) in that compass direction and start becomes the opposite side, so "E" from
    /// (0, 0) gives (1, 0) entered from W. An unknown direction leaves the position and names
    /// unchanged.
    /// </summary>
    public void CreateLogicalMap(int prevx, int prevz, string DirectType, int level) //주차장 로직(위치 및 가져갈 주차장 이름 정하기)
    {
        if (DirectType == string.Empty)
        {
            fStart = true;
            start = "S"; end = "N";
            x = 0; z = 0;
            mapname = "ParkingStartSN";
            vehicleposname = "VehicleStartPosSN";
        }
        else
        {
            switch (DirectType)
            {
                case "E":                    
                    start = "W";
                    end = "E";
                    x = prevx + 1;
                    z = prevz;
                    mapname = "ParkingEndWE";
                    vehicleposname = "VehicleEndPosWE";
                    break;
                case "W":
                    mapname = "ParkingEndEW";
                    buildname = "EndBuildingEW1";
                    start = "E";
                    end = "W";
                    x = prevx - 1;
                    z = prevz;
                    vehicleposname = "VehicleEndPosEW";
                    break;
                case "S":
                    mapname = "ParkingEndNS";
                    start = "N";
                    end = "S";
                    x = prevx;
                    z = prevz - 1;
                    vehicleposname = "VehicleEndPosNS";
                    break;
                case "N":
                    mapname = "ParkingEndSN";
                    start = "S"; end = "N";
                    x = prevx;
                    z = prevz + 1;
                    vehicleposname = "VehicleEndPosSN";
                    break;
            }
        }

        // level counts from zero while set names count from one, so level 0 loads Level1.
        parksetname = "Level" + (level + 1);


        //주차장에 버스 캐릭터 배정
        Object[] listobjs =  Resources.LoadAll("ParkBuses"); //백버스 전체 개수        


        // Number of bus prefabs under ParkBuses. The type formula below uses it as the modulus, so
        // at least one prefab must exist.
        BackBusAllCount = listobjs.Length;

        Resources.UnloadUnusedAssets();

        // A throwaway copy of the level set is spawned only so its ParkPos markers can be read; it
        // is destroyed at the end of this method.
        GameObject setobj = Object.Instantiate(Resources.Load("ParkSet/Levels/" + parksetname)
                                                , new Vector3(x * 200, 0, z * 200), Quaternion.identity) as GameObject;

        // The tag search covers the whole scene, so it also finds markers from other loaded sets;
        // PosInMap keeps only the markers inside this cell.
        GameObject[] placeobjs = GameObject.FindGameObjectsWithTag("ParkPos");
        BusInParkCount = placeobjs.Length;

        BusObjNumArr = new ArrayList();
        ParkBusArray = new ArrayList();

        // The current clock second is added to each random roll as an extra offset.
        int RandomVal = System.DateTime.Now.Second;
        foreach (GameObject  parkplacebus in placeobjs)
        {
            if (PosInMap(parkplacebus.transform.position))
            {
                CParkBusInfo busobjinfo = new CParkBusInfo();
                busobjinfo.pos = parkplacebus.transform.position;
                busobjinfo.eulerAngles = parkplacebus.transform.eulerAngles;
                // Gives a type from 1 to BackBusAllCount to match the prefab names Bus1 and on.
                // With 5 prefabs, a roll of 3 at second 42 gives (3 + 42) % 5 + 1 = 1, so Bus1.
                busobjinfo.type = (Random.Range(0, BackBusAllCount) + RandomVal) % BackBusAllCount + 1;

                BusObjNumArr.Add(busobjinfo);
            }
        }

        // Unity removes the object only at the end of the frame, after the marker poses have been
        // copied.
        Object.Destroy(setobj);
    }


    /// <summary>
    /// Replaces any earlier start-position object with the prefab named by vehicleposname, placed
    /// at the cell origin.
    /// </summary>
    public void CreateVehiclePos(){ //주차출발 위치 생성하기
        if (vehicleposname == string.Empty)
            return;
        if (vehiclepos) Object.Destroy(vehiclepos);
        vehiclepos = Object.Instantiate(Resources.Load("BackVehiclePos/"+vehicleposname)
            , new Vector3(x * 200, 0, z * 200), Quaternion.identity) as GameObject;
        
    }
    /// <summary>
    /// Numbers the CarPos or BusPos children of vehiclepos one after another from startnum and
    /// stores each number in that child's localScale.z. The child "Count" holds the car count in
    /// localPosition.x and the bus count in localPosition.y. With startnum 4 and 2 cars, CarPos0
    /// gets 5, CarPos1 gets 6, and 6 is returned so a following call can continue the sequence. A
    /// count of zero returns startnum unchanged.
    /// </summary>
    public int AssignPosNumber(int startnum,bool fCar){
        int assigndnumber = startnum;

        if (fCar)
        {
            int carcount = (int)vehiclepos.transform.FindChild("Count").transform.localPosition.x;
            for (int i = 0; i < carcount; i++)
            {
                ++assigndnumber;

                Transform trans = vehiclepos.transform.FindChild("CarPos" + i).transform;                
                trans.localScale = new Vector3(trans.localScale.x, trans.localScale.y, assigndnumber);

            }



        }
        else {
            int buscount = (int)vehiclepos.transform.FindChild("Count").transform.localPosition.y;
            Debug.Log(vehicleposname);
            Debug.Log(buscount);
            for (int i = 0; i < buscount; i++)
            {
                ++assigndnumber;

                Debug.Log("BusPos" + i);

                Transform trans = vehiclepos.transform.FindChild("BusPos" + i).transform;
                trans.localScale = new Vector3(trans.localScale.x, trans.localScale.y, assigndnumber);
            }


        }



        return assigndnumber;
    }

    /// <summary>
    /// Needs the map, building and parkset that CreateRealMap builds; shows them together with
    /// every spawned bus.
    /// </summary>
    public void SetActiveMap()
    {
        map.SetActive(true);
        building.SetActive(true);
        parkset.SetActive(true);

        for (int i = 0; i < ParkBusArray.Count; i++)
        {
            ((GameObject)ParkBusArray[i]).SetActive(true);
        }
    }
    /// <summary>
    /// Hides the objects without destroying them, so SetActiveMap can bring the same objects back.
    /// </summary>
    public void SetInActiveMap()
    {
        map.SetActive(false);
        building.SetActive(false);
        parkset.SetActive(false);

        for (int i = 0; i < ParkBusArray.Count; i++)
        {
            ((GameObject)ParkBusArray[i]).SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the cell in the order map, building, level set, buses. Each stage first destroys
    /// its earlier object, and an empty name stops the build at that stage, leaving the later
    /// stages as they were.
    /// </summary>
    public void CreateRealMap()     //게임 맵 생성
    {
        if (map) { Object.Destroy(map); map = null; } //맵 지우기
        if (mapname == string.Empty) return;

        map = Object.Instantiate(Resources.Load("ParkSet/" + mapname)
                , new Vector3(x * 200, 0, z * 200), Quaternion.identity) as GameObject; //게임맵 생성


        if (building) { Object.Destroy(building); building = null; } //건물 지우기
        if (buildname == string.Empty) return;

        // Start and End buildings live under different resource folders, and fStart picks between
        // them.
        if (fStart)
        {

            building = Object.Instantiate(Resources.Load("ParkBuildings/Start/" + buildsetname + "/" + buildname)
                , new Vector3(x * 200, 0, z * 200), Quaternion.identity) as GameObject; //건물 생성
        }
        else
        {
            building = Object.Instantiate(Resources.Load("ParkBuildings/End/" + buildsetname + "/" + buildname)
                , new Vector3(x * 200, 0, z * 200), Quaternion.identity) as GameObject; //건물 생성
        }

        if (parkset) { Object.Destroy(parkset); parkset = null; }
        if (parksetname == string.Empty) return;
        parkset = Object.Instantiate(Resources.Load("ParkSet/Levels/" + parksetname)
            , new Vector3(x * 200, 0, z * 200), Quaternion.identity) as GameObject;



        // With no samples the method returns here, and any buses already in ParkBusArray are kept.
        if (BusObjNumArr.Count <= 0)
        {
         return;}

        if (ParkBusArray.Count > 0)
        {
            for (int i = 0; i < ParkBusArray.Count; i++)
                if (((GameObject)ParkBusArray[i])) Object.Destroy(((GameObject)ParkBusArray[i]));

            ParkBusArray.Clear();
        }

        for (int i = 0; i < BusObjNumArr.Count; i++)
        {
            // The prefab name comes from the sampled type, so type 3 loads ParkBuses/Bus3. The
            // stored euler angles are applied after the spawn.
            string name = "Bus" + ((CParkBusInfo)BusObjNumArr[i]).type;
            GameObject newbusobj = Object.Instantiate(Resources.Load("ParkBuses/" + name), ((CParkBusInfo)BusObjNumArr[i]).pos, Quaternion.identity) as GameObject;
            newbusobj.transform.eulerAngles = ((CParkBusInfo)BusObjNumArr[i]).eulerAngles;
            ParkBusArray.Add(newbusobj);

        }


        
    }

    /// <summary>
    /// Destroys every spawned object and clears the references, while the CParkBusInfo samples stay
    /// in BusObjNumArr for a later CreateRealMap.
    /// </summary>
    public void DeleteRealMap()//게임 맵 지우기
    {
        if (map)  Object.Destroy(map);
        map = null;

        if (building) Object.Destroy(building);
        building = null;

        if (parkset) Object.Destroy(parkset);
        parkset = null;

        for (int i = 0; i < ParkBusArray.Count; i++)
            if (((GameObject)ParkBusArray[i])) Object.Destroy(((GameObject)ParkBusArray[i]));
        ParkBusArray.Clear();
    }

    /// <summary>
    /// Tests an inclusive square of ±100 units around the cell centre. For cell (1, 0), x must lie
    /// in 100..300 and z in -100..100, so a point on a shared edge counts for both neighbouring
    /// cells.
    /// </summary>
    public bool PosInMap(Vector3 pos)
    {
        if (pos.x < (x * 200) - 100)
            return false;
        if (pos.x > (x * 200) + 100)
            return false;
        if (pos.z < (z * 200) - 100)
            return false;
        if (pos.z > (z * 200) + 100)
            return false;

            return true;
    }
}
