/*
 * Spawns background traffic along two waypoint routes. InitVehicles loads car and bus prefabs from
 * the Resources folders "BackCars" and "BackBuses" and orders the waypoints tagged "CarPos" and
 * "BusPos" by the index stored in localScale.z. It picks a distinct spawn waypoint for each
 * vehicle, places the vehicle there and aims its child "EndPos" at the next waypoint before
 * calling csVehicleMove.InitStart. MoveVehiclePos later moves that target along the ordered lists
 * and wraps the vehicle back to waypoint 0 at the end. Waypoint transforms carry data:
 * localScale.z is the index, localEulerAngles.x == 1 marks a spawn point, and position.y is copied
 * into EndPos.localScale.x.
 */
using System;
using System.Collections;
using UnityEngine;

public class csTempBackBusMove : MonoBehaviour
{
    private csGlobal gValue;
    private int vehicleCount;
    /// <summary>
    /// Waypoints in index order; a list position matches the waypoint index only if the indices
    /// have no gaps.
    /// </summary>
    private ArrayList CarPosList = new ArrayList();
    private ArrayList BusPosList = new ArrayList();
    private bool VehiclesInited;
    private ArrayList CarPosNumList = new ArrayList();
    private ArrayList BusPosNumList = new ArrayList();
    /// <summary>
    /// Indices still free for spawning; entries are removed as they are taken, so no two vehicles
    /// share a start.
    /// </summary>
    private ArrayList EnableCarSpwanPosNumList = new ArrayList();
    private ArrayList EnableBusSpwanPosNumList = new ArrayList();
    private ArrayList CarTypeNumList = new ArrayList();
    private ArrayList BusTypeNumList = new ArrayList();
    private ArrayList CarObjList = new ArrayList();
    private ArrayList BusObjList = new ArrayList();
    private GameObject MainBusGO;
    private Transform tempFRect;
    private float wheelRadius = 0.5f;
    private Transform usedTempT;
    private float movetimes;
    private bool CalcEnded = true;
    private float gMoveTimes;
    private void Start()
    {
        this.gValue = base.GetComponent<csGlobal>();
    }
    public void InitVehicles()
    {
        this.gValue = base.GetComponent<csGlobal>();
        this.vehicleCount = this.gValue.VehicleCount;
        // The count from csGlobal is overwritten, so exactly 10 cars and 10 buses are always made.
        this.vehicleCount = 10;
        GameObject[] MainBusGOs = GameObject.FindGameObjectsWithTag("MainBus");
        if (MainBusGOs.Length > 0)
        {
            this.MainBusGO = MainBusGOs[0];
        }
        UnityEngine.Object[] backCarObjs = Resources.LoadAll("BackCars");
        int carCount = backCarObjs.Length;
        UnityEngine.Object[] backBusObjs = Resources.LoadAll("BackBuses");
        int busCount = backBusObjs.Length;
        for (int i = 0; i < this.vehicleCount; i++)
        {
            int randN1 = UnityEngine.Random.Range(0, carCount);
            // The result is in 1..carCount, so the prefabs must be named Car1 to CarN. Example: 4
            // prefabs, random 2, second 37 gives 39 % 4 + 1 = 4, loading "BackCars/Car4". An empty
            // folder makes the modulo divide by zero.
            int typeNum = (randN1 + DateTime.Now.Second) % carCount + 1;
            this.CarTypeNumList.Add(typeNum);
            GameObject carGO = UnityEngine.Object.Instantiate(Resources.Load("BackCars/Car" + typeNum.ToString()), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
            this.CarObjList.Add(carGO);
            int randN2 = UnityEngine.Random.Range(0, busCount);
            typeNum = (randN2 + DateTime.Now.Second) % busCount + 1;
            this.BusTypeNumList.Add(typeNum);
            GameObject busGO = UnityEngine.Object.Instantiate(Resources.Load("BackBuses/Bus" + typeNum.ToString()), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
            this.BusObjList.Add(busGO);
        }
        GameObject[] carPosGOs = GameObject.FindGameObjectsWithTag("CarPos");
        // For each index j the first waypoint with that index is appended; missing indices are
        // skipped and duplicate ones are ignored.
        for (int j = 0; j < carPosGOs.Length; j++)
        {
            for (int i = 0; i < carPosGOs.Length; i++)
            {
                GameObject waypoint = carPosGOs[i];
                if ((int)waypoint.transform.localScale.z == j)
                {
                    this.CarPosList.Add(waypoint);
                    break;
                }
            }
        }
        GameObject[] busPosGOs = GameObject.FindGameObjectsWithTag("BusPos");
        for (int j = 0; j < busPosGOs.Length; j++)
        {
            for (int i = 0; i < busPosGOs.Length; i++)
            {
                GameObject waypoint = busPosGOs[i];
                if ((int)waypoint.transform.localScale.z == j)
                {
                    this.BusPosList.Add(waypoint);
                    break;
                }
            }
        }
        foreach (GameObject waypoint in this.CarPosList)
        {
            // Exact float compare: only an x angle of exactly 1 marks a spawn point.
            if (waypoint.transform.localEulerAngles.x == 1f)
            {
                this.EnableCarSpwanPosNumList.Add((int)waypoint.transform.localScale.z);
            }
        }
        foreach (GameObject waypoint in this.BusPosList)
        {
            if (waypoint.transform.localEulerAngles.x == 1f)
            {
                this.EnableBusSpwanPosNumList.Add((int)waypoint.transform.localScale.z);
            }
        }
        for (int k = 0; k < this.vehicleCount; k++)
        {
            // Each pass removes the chosen entry, so each route needs at least 10 spawn points;
            // once a list is empty, Count is 0 and the modulo divides by zero.
            int spawnIndex = (UnityEngine.Random.Range(0, this.EnableCarSpwanPosNumList.Count) + DateTime.Now.Second) % this.EnableCarSpwanPosNumList.Count;
            this.CarPosNumList.Add(this.EnableCarSpwanPosNumList[spawnIndex]);
            this.EnableCarSpwanPosNumList.RemoveAt(spawnIndex);
            spawnIndex = (UnityEngine.Random.Range(0, this.EnableBusSpwanPosNumList.Count) + DateTime.Now.Second) % this.EnableBusSpwanPosNumList.Count;
            this.BusPosNumList.Add(this.EnableBusSpwanPosNumList[spawnIndex]);
            this.EnableBusSpwanPosNumList.RemoveAt(spawnIndex);
        }
        for (int k = 0; k < this.vehicleCount; k++)
        {
            GameObject carGO = (GameObject)this.CarObjList[k];
            int posNum = (int)this.CarPosNumList[k];
            float y = 0f;
            for (int i = 0; i < carPosGOs.Length; i++)
            {
                GameObject waypoint = carPosGOs[i];
                if ((int)waypoint.transform.localScale.z == posNum)
                {
                    // The vehicle sits at ground height with only the waypoint's yaw, since the
                    // waypoint's y holds data and not a height.
                    carGO.transform.position = new Vector3(waypoint.transform.position.x, 0f, waypoint.transform.position.z);
                    carGO.transform.eulerAngles = new Vector3(0f, waypoint.transform.eulerAngles.y, 0f);
                    y = waypoint.transform.position.y;
                }
                if ((int)waypoint.transform.localScale.z == posNum + 1)
                {
                    // The next waypoint's world position and angles are written as EndPos's local
                    // values, and its full scale is copied, so EndPos.localScale.z holds the
                    // target index that MoveVehiclePos reads.
                    carGO.transform.FindChild("EndPos").localPosition = waypoint.transform.position;
                    carGO.transform.FindChild("EndPos").localEulerAngles = waypoint.transform.eulerAngles;
                    carGO.transform.FindChild("EndPos").localScale = waypoint.transform.localScale;
                }
                // These two statements run on every pass over the waypoints, so InitStart is
                // called once per waypoint, and EndPos.localScale.x ends up holding the last y
                // seen, which is the spawn waypoint's height once that waypoint has been passed.
                carGO.transform.FindChild("EndPos").localScale = new Vector3(y, carGO.transform.FindChild("EndPos").localScale.y, carGO.transform.FindChild("EndPos").localScale.z);
                carGO.GetComponent<csVehicleMove>().InitStart();
            }
            GameObject busGO = (GameObject)this.BusObjList[k];
            posNum = (int)this.BusPosNumList[k];
            for (int i = 0; i < busPosGOs.Length; i++)
            {
                GameObject waypoint = busPosGOs[i];
                if ((int)waypoint.transform.localScale.z == posNum)
                {
                    busGO.transform.position = new Vector3(waypoint.transform.position.x, 0f, waypoint.transform.position.z);
                    busGO.transform.eulerAngles = new Vector3(0f, waypoint.transform.eulerAngles.y, 0f);
                    // y is not reset before the bus loop, so until the bus's spawn waypoint is
                    // reached it still holds the car's value.
                    y = waypoint.transform.position.y;
                }
                if ((int)waypoint.transform.localScale.z == posNum + 1)
                {
                    busGO.transform.FindChild("EndPos").localPosition = waypoint.transform.position;
                    busGO.transform.FindChild("EndPos").localEulerAngles = waypoint.transform.eulerAngles;
                    busGO.transform.FindChild("EndPos").localScale = waypoint.transform.localScale;
                }
                busGO.transform.FindChild("EndPos").localScale = new Vector3(y, busGO.transform.FindChild("EndPos").localScale.y, busGO.transform.FindChild("EndPos").localScale.z);
                busGO.GetComponent<csVehicleMove>().InitStart();
            }
        }
        this.VehiclesInited = true;
    }
    private void Update()
    {
    }
    public void MoveVehiclePos(GameObject vehicleGO)
    {
        Transform endPosT = vehicleGO.transform.FindChild("EndPos");
        // The current target index is read from EndPos.localScale.z and stepped by one; the tag
        // "BackCar" selects the car route and any other tag the bus route.
        int nextPosNum = (int)endPosT.localScale.z;
        nextPosNum++;
        if (vehicleGO.tag == "BackCar")
        {
            // Past the last waypoint the vehicle jumps back to waypoint 0 and heads for waypoint
            // 1; waypoint 0's height is its speed in km/h, as on spawn.
            if (nextPosNum >= this.CarPosList.Count)
            {
                float y = ((GameObject)this.CarPosList[0]).transform.position.y;
                vehicleGO.transform.position = new Vector3(((GameObject)this.CarPosList[0]).transform.position.x, 0f, ((GameObject)this.CarPosList[0]).transform.position.z);
                vehicleGO.transform.eulerAngles = new Vector3(0f, ((GameObject)this.CarPosList[0]).transform.eulerAngles.y, 0f);
                endPosT.localPosition = ((GameObject)this.CarPosList[1]).transform.position;
                endPosT.localEulerAngles = ((GameObject)this.CarPosList[1]).transform.eulerAngles;
                endPosT.localScale = new Vector3(y, ((GameObject)this.CarPosList[1]).transform.localScale.y, ((GameObject)this.CarPosList[1]).transform.localScale.z);
                return;
            }
            // EndPos keeps its own speed in x and takes the next waypoint's y and z. Example:
            // target 4 moves to CarPosList[5], whose z is 5 if the indices have no gaps.
            float x = endPosT.localScale.x;
            endPosT.localPosition = ((GameObject)this.CarPosList[nextPosNum]).transform.position;
            endPosT.localEulerAngles = ((GameObject)this.CarPosList[nextPosNum]).transform.eulerAngles;
            endPosT.localScale = new Vector3(x, ((GameObject)this.CarPosList[nextPosNum]).transform.localScale.y, ((GameObject)this.CarPosList[nextPosNum]).transform.localScale.z);
        }
        else
        {
            // Wrapping reads entries 0 and 1, so each route needs at least two waypoints.
            if (nextPosNum >= this.BusPosList.Count)
            {
                float y2 = ((GameObject)this.BusPosList[0]).transform.position.y;
                vehicleGO.transform.position = new Vector3(((GameObject)this.BusPosList[0]).transform.position.x, 0f, ((GameObject)this.BusPosList[0]).transform.position.z);
                vehicleGO.transform.eulerAngles = new Vector3(0f, ((GameObject)this.BusPosList[0]).transform.eulerAngles.y, 0f);
                endPosT.localPosition = ((GameObject)this.BusPosList[1]).transform.position;
                endPosT.localEulerAngles = ((GameObject)this.BusPosList[1]).transform.eulerAngles;
                endPosT.localScale = new Vector3(y2, ((GameObject)this.BusPosList[1]).transform.localScale.y, ((GameObject)this.BusPosList[1]).transform.localScale.z);
                return;
            }
            float x2 = endPosT.localScale.x;
            endPosT.localPosition = ((GameObject)this.BusPosList[nextPosNum]).transform.position;
            endPosT.localEulerAngles = ((GameObject)this.BusPosList[nextPosNum]).transform.eulerAngles;
            // The full copy is overwritten on the next line, leaving x as the kept speed.
            endPosT.localScale = ((GameObject)this.BusPosList[nextPosNum]).transform.localScale;
            endPosT.localScale = new Vector3(x2, ((GameObject)this.BusPosList[nextPosNum]).transform.localScale.y, ((GameObject)this.BusPosList[nextPosNum]).transform.localScale.z);
        }
    }
    /// <summary>
    /// Multiplies by 3.6 to turn per-second speed into per-hour: 10 m/s gives 36 km/h.
    /// </summary>
    private float GetHourSpeed(float secondspeed)
    {
        return secondspeed * 3.6f;
    }
    private float GetSecondSpeed(float hourspeed)
    {
        return hourspeed / 3.6f;
    }
}
