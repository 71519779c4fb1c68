/*
 * Spawns background cars and buses and keeps handing them waypoints. InitVehicles loads the
 * BackCars and BackBuses resource folders and instantiates one car and one bus per slot. It sorts
 * the CarPos and BusPos tagged scene markers by their index, draws distinct spawn markers from the
 * enabled ones, and places each vehicle there with its EndPos child aimed at the next marker. When
 * a csVehicleMove reaches its target it calls MoveVehiclePos, which moves that vehicle's EndPos to
 * the next marker or wraps it back to marker 0. Markers carry data in their transforms: world Y is
 * a speed in km/h, localScale.y a lane value and localScale.z the index.
 */
using System.Collections;
using System;
using UnityEngine;

public class csVehicleManager1 : MonoBehaviour {

    csGlobal gValue;
    int vehicleCount = 0;
    private bool VehiclesInited = false;
    private GameObject MainBusGO;
    /// <summary>
    /// Markers ordered by index, so list position n holds the marker whose localScale.z truncates
    /// to n, as long as indices run 0, 1, 2 without gaps.
    /// </summary>
    ArrayList CarPosList = new ArrayList();
    ArrayList BusPosList = new ArrayList();

    /// <summary>
    /// Marker indices chosen as spawn points; entry n belongs to CarObjList[n], and BusPosNumList
    /// entry n belongs to BusObjList[n].
    /// </summary>
    ArrayList CarPosNumList = new ArrayList();
    ArrayList BusPosNumList = new ArrayList();

    /// <summary>
    /// Pool of spawn-enabled marker indices; InitVehicles removes each one it hands out, so no two
    /// vehicles of one kind share a spawn marker.
    /// </summary>
    ArrayList EnableCarSpwanPosNumList = new ArrayList();
    ArrayList EnableBusSpwanPosNumList = new ArrayList();

    /// <summary>
    /// Prefab numbers drawn for each spawned car or bus, parallel to the object lists.
    /// </summary>
    ArrayList CarTypeNumList = new ArrayList();
    ArrayList BusTypeNumList = new ArrayList();

    ArrayList CarObjList = new ArrayList();
    ArrayList BusObjList = new ArrayList();

    float wheelRadius = 0.5f;
    private Transform tempFRect;

    private Transform usedTempT;

    private float movetimes = 0;

    private float gMoveTimes = 0f;

    private bool CalcEnded = true;

    void Start()
    {
        gValue = GetComponent<csGlobal>();
    }

    public void InitVehicles()
    {
        // Fetched again here so the component is set even if InitVehicles runs before Start.
        gValue = GetComponent<csGlobal>();
        vehicleCount = gValue.VehicleCount;
        // The count read from csGlobal is replaced here, so ten cars and ten buses are always
        // spawned.
        vehicleCount = 10;

        GameObject[] MainBusGOs = GameObject.FindGameObjectsWithTag("MainBus");
        if (MainBusGOs.Length > 0)
        {
            MainBusGO = MainBusGOs[0];
        }
        // Load BackCars
        UnityEngine.Object[] backCarObjs = Resources.LoadAll("BackCars");
        int carCount = backCarObjs.Length;
        // load BackBuses
        UnityEngine.Object[] backBusObjs = Resources.LoadAll("BackBuses");
        int busCount = backBusObjs.Length;

        for (int n = 0; n < vehicleCount; n++)
        {
            int randN1 = UnityEngine.Random.Range(0, carCount);

            // Picks a prefab number in 1..carCount by mixing the random draw with the current
            // second; e.g. carCount 4, draw 2, second 37 gives (2 + 37) % 4 + 1 = 4, which loads
            // BackCars/Car4. An empty folder makes carCount 0, and the modulo then throws.
            int carN = ((randN1 + DateTime.Now.Second) % carCount) + 1;

            CarTypeNumList.Add(carN);

            Debug.Log("CarName:BackCars/Car" + carN);
            GameObject carGO = Instantiate(Resources.Load("BackCars/Car" + carN), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
            CarObjList.Add(carGO);

            int randN2 = UnityEngine.Random.Range(0, busCount);

            int busN = ((randN2 + DateTime.Now.Second) % busCount) + 1;
            Debug.Log("BusName:BackBuses/Bus" + busN);
            BusTypeNumList.Add(busN);

            GameObject busGO = Instantiate(Resources.Load("BackBuses/Bus" + busN), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
            BusObjList.Add(busGO);
        }

        GameObject[] tCarPos = GameObject.FindGameObjectsWithTag("CarPos");

        // Orders markers by index: pass m keeps the first marker whose localScale.z truncates to
        // m. A duplicated index keeps only one marker, and a missing index is skipped, which
        // shifts later list positions down.
        for (int m = 0; m < tCarPos.Length; m++)
        {
            foreach (GameObject t in tCarPos)
            {
                if ((int)t.transform.localScale.z == m)
                {
                    CarPosList.Add(t);
                    break;
                }
            }
        }

        GameObject[] tBusPos = GameObject.FindGameObjectsWithTag("BusPos");

        for (int m = 0; m < tBusPos.Length; m++)
        {
            foreach (GameObject t in tBusPos)
            {
                if ((int)t.transform.localScale.z == m)
                {
                    BusPosList.Add(t);
                    break;
                }
            }
        }

        foreach (GameObject t in CarPosList)
        {
            // Only markers whose X rotation reads exactly 1 may be spawn points.
            if (t.transform.localEulerAngles.x == 1)
            {
                EnableCarSpwanPosNumList.Add((int)t.transform.localScale.z);
            }
        }
        foreach (GameObject t in BusPosList)
        {
            if (t.transform.localEulerAngles.x == 1)
            {
                EnableBusSpwanPosNumList.Add((int)t.transform.localScale.z);
            }
        }

        // Draws without replacement, so each enabled list needs at least vehicleCount entries;
        // once a list is empty, Count is 0 and the modulo divides by zero.
        for (int n = 0; n < vehicleCount; n++)
        {
            // e.g. with 5 enabled markers, draw 1 and second 12 give (1 + 12) % 5 = 3.
            int temp1 = (UnityEngine.Random.Range(0, EnableCarSpwanPosNumList.Count) + DateTime.Now.Second) % EnableCarSpwanPosNumList.Count;
            CarPosNumList.Add(EnableCarSpwanPosNumList[temp1]);
            EnableCarSpwanPosNumList.RemoveAt(temp1);

            int temp2 = (UnityEngine.Random.Range(0, EnableBusSpwanPosNumList.Count) + DateTime.Now.Second) % EnableBusSpwanPosNumList.Count;
            BusPosNumList.Add(EnableBusSpwanPosNumList[temp2]);
            EnableBusSpwanPosNumList.RemoveAt(temp2);

            // random choose one number to map CarPosNumlist and BusPosNumList
        }
        for (int n = 0; n < vehicleCount; n++)
        {
            GameObject carGO = (GameObject)CarObjList[n];
            int posnum = (int)CarPosNumList[n];
            float yAxis = 0f;
            // Scans the unsorted marker array. The spawn marker sets the position (Y dropped) and
            // yaw and supplies yAxis. The marker with the next index is copied into EndPos's local
            // transform, which csVehicleMove reads as a data record rather than as an offset.
            foreach (GameObject t in tCarPos)
            {
                if ((int)t.transform.localScale.z == posnum)
                {
                    carGO.transform.position = new Vector3(t.transform.position.x, 0f, t.transform.position.z);
                    carGO.transform.eulerAngles = new Vector3(0f, t.transform.eulerAngles.y, 0f);
                    yAxis = t.transform.position.y;
                }
                if ((int)t.transform.localScale.z == posnum + 1)
                {
                    carGO.transform.FindChild("EndPos").localPosition = t.transform.position;
                    carGO.transform.FindChild("EndPos").localEulerAngles = t.transform.eulerAngles;
                    carGO.transform.FindChild("EndPos").localScale = t.transform.localScale;
                }
                // Overwrites EndPos scale.x with the spawn marker's Y, the starting speed in km/h.
                // Because this runs on every pass, EndPos ends with scale (spawn Y, next marker's
                // lane value, next marker's index). If the spawn marker has the last index,
                // nothing matches posnum + 1 and EndPos keeps its prefab position and rotation.
                carGO.transform.FindChild("EndPos").localScale = new Vector3(yAxis, carGO.transform.FindChild("EndPos").localScale.y, carGO.transform.FindChild("EndPos").localScale.z);
                carGO.GetComponent<csVehicleMove>().InitStart();
            }

            GameObject busGO = (GameObject)BusObjList[n];
            int posnum1 = (int)BusPosNumList[n];
            // Same placement for the bus, against the BusPos markers.
            foreach (GameObject t in tBusPos)
            {
                if ((int)t.transform.localScale.z == posnum1)
                {
                    busGO.transform.position = new Vector3(t.transform.position.x, 0f, t.transform.position.z);
                    busGO.transform.eulerAngles = new Vector3(0f, t.transform.eulerAngles.y, 0f);
                    yAxis = t.transform.position.y;
                }
                if ((int)t.transform.localScale.z == posnum1 + 1)
                {
                    busGO.transform.FindChild("EndPos").localPosition = t.transform.position;
                    busGO.transform.FindChild("EndPos").localEulerAngles = t.transform.eulerAngles;
                    busGO.transform.FindChild("EndPos").localScale = t.transform.localScale;
                }
                busGO.transform.FindChild("EndPos").localScale = new Vector3(yAxis, busGO.transform.FindChild("EndPos").localScale.y, busGO.transform.FindChild("EndPos").localScale.z);
                busGO.GetComponent<csVehicleMove>().InitStart();
            }
        }
        VehiclesInited = true;
    }
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Called from csVehicleMove.MoveNext when the vehicle reaches EndPos. EndPos scale.z holds the
    /// current target's index, so the next target is that index plus one. BackCar-tagged vehicles
    /// use the car markers; every other tag uses the bus markers.
    /// </summary>
    public void MoveVehiclePos(GameObject vehicleGO)
    {
        Transform tEndPosT = vehicleGO.transform.FindChild("EndPos");
        int cnterN = (int)tEndPosT.localScale.z;
        cnterN++;
        if (vehicleGO.tag == "BackCar")
        {
            // Past the last marker the vehicle jumps back to marker 0 and aims at marker 1, so a
            // route needs at least two markers; e.g. with 6 markers a target index of 5 becomes 6
            // and wraps.
            if (cnterN >= CarPosList.Count)
            {
                float yAxis = ((GameObject)CarPosList[0]).transform.position.y;
                vehicleGO.transform.position = new Vector3(((GameObject)CarPosList[0]).transform.position.x, 0f, ((GameObject)CarPosList[0]).transform.position.z);
                vehicleGO.transform.eulerAngles = new Vector3(0f, ((GameObject)CarPosList[0]).transform.eulerAngles.y, 0f);
                tEndPosT.localPosition = ((GameObject)CarPosList[1]).transform.position;
                tEndPosT.localEulerAngles = ((GameObject)CarPosList[1]).transform.eulerAngles;
                // On wrap-around waypoint 0's Y is stored as the speed in km/h, as on spawn.
                tEndPosT.localScale = new Vector3(yAxis, ((GameObject)CarPosList[1]).transform.localScale.y, ((GameObject)CarPosList[1]).transform.localScale.z);
            }
            else
            {
                // Otherwise the current speed in scale.x is kept and only the target advances;
                // e.g. target 3 becomes CarPosList[4], whose scale.z of 4 is stored for the next
                // call.
                float tempV = tEndPosT.localScale.x;
                tEndPosT.localPosition = ((GameObject)CarPosList[cnterN]).transform.position;
                tEndPosT.localEulerAngles = ((GameObject)CarPosList[cnterN]).transform.eulerAngles;
                tEndPosT.localScale = new Vector3(tempV, ((GameObject)CarPosList[cnterN]).transform.localScale.y, ((GameObject)CarPosList[cnterN]).transform.localScale.z);
            }
        }
        else
        {
            if (cnterN >= BusPosList.Count)
            {
                // Bus wrap-around: teleport to marker 0, aim at marker 1, and take the speed from
                // marker 0's Y.
                float yAxis = ((GameObject)BusPosList[0]).transform.position.y;
                vehicleGO.transform.position = new Vector3(((GameObject)BusPosList[0]).transform.position.x, 0f, ((GameObject)BusPosList[0]).transform.position.z);
                vehicleGO.transform.eulerAngles = new Vector3(0f, ((GameObject)BusPosList[0]).transform.eulerAngles.y, 0f);
                tEndPosT.localPosition = ((GameObject)BusPosList[1]).transform.position;
                tEndPosT.localEulerAngles = ((GameObject)BusPosList[1]).transform.eulerAngles;
                tEndPosT.localScale = new Vector3(yAxis, ((GameObject)BusPosList[1]).transform.localScale.y, ((GameObject)BusPosList[1]).transform.localScale.z);
            }
            else
            {
                float tempV = tEndPosT.localScale.x;
                tEndPosT.localPosition = ((GameObject)BusPosList[cnterN]).transform.position;
                tEndPosT.localEulerAngles = ((GameObject)BusPosList[cnterN]).transform.eulerAngles;
                tEndPosT.localScale = ((GameObject)BusPosList[cnterN]).transform.localScale;
                tEndPosT.localScale = new Vector3(tempV, ((GameObject)BusPosList[cnterN]).transform.localScale.y, ((GameObject)BusPosList[cnterN]).transform.localScale.z);

            }
        }
    }

    /// <summary>
    /// Converts m/s to km/h; 10 m/s gives 36 km/h. GetSecondSpeed below is the inverse.
    /// </summary>
    float GetHourSpeed(float secondspeed)
    {
        return secondspeed * 3.6f;
    }

    float GetSecondSpeed(float hourspeed)
    {
        return hourspeed / 3.6f;
    }

}
