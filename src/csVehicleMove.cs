/*
 * Drives one background vehicle toward its EndPos target each frame. After the manager calls
 * InitStart, Update does nothing while either csGlobal record-view flag is set. Otherwise, once
 * ReachTarget reports arrival, it asks csVehicleManager1 on the MainBus object for the next
 * waypoint. CalcCollition then casts three forward rays and writes an obstacle-following target
 * into TempPos, where zero means none. CalcPhysics chases TempPos or EndPos with a
 * constant-acceleration fit, moving and turning the vehicle, spinning its wheels and switching its
 * brake lights. Speeds are stored in km/h in transform fields: EndPos scale.x is the current
 * speed, and a target's Y is the speed wanted there.
 */
using System.Collections;
using UnityEngine;
using System.Timers;

public class csVehicleMove : MonoBehaviour {
    /// <summary>
    /// Current speed in m/s; other vehicles read it in CalcCollition to match it.
    /// </summary>
    public float curSpeed_s;
    /// <summary>
    /// Duration in seconds of the leg fitted by the latest CalcPhysics call.
    /// </summary>
    public float T;
    public float distance;

    /// <summary>
    /// Acceleration in m/s² and start speed in m/s of that leg, so the speed after t seconds is
    /// linerA * t + linerB.
    /// </summary>
    public float linerA;
    public float linerB;
    /// <summary>
    /// Yaw rate in degrees per second, applied while the lane value is non-zero.
    /// </summary>
    public float stepAngle;
    public float movetime;

    public Transform tCollLPos;
    public Transform tCollCPos;
    public Transform tCollRPos;
    /// <summary>
    /// EndPos's local transform is a record written by csVehicleManager1. localPosition is the
    /// target's world position with Y as the target speed in km/h. Scale x is the current speed in
    /// km/h, y the lane value plus one, and z the target index.
    /// </summary>
    public Transform tEndPos;
    /// <summary>
    /// TempPos.localPosition holds the obstacle-following target from CalcCollition, or the zero
    /// vector when the vehicle should follow EndPos.
    /// </summary>
    public Transform tTempPos;
    public Transform tStartPos;

    public Transform Wheel_FL;
    public Transform Wheel_FR;
    public Transform Wheel_FL_Mesh;
    public Transform Wheel_FR_Mesh;
    public Transform Wheel_BL_Mesh;
    public Transform Wheel_BR_Mesh;

    public float wheelRadius;

    public Vector3 vecCurPos = new Vector3();
    /// <summary>
    /// vecEndPos keeps the last target chased, with Y zeroed, so ReachTarget can test it in the
    /// next frame.
    /// </summary>
    public Vector3 vecEndPos = new Vector3();
    public string VehicleName;
    public string PosName;

    public Transform BackLightL1;
    public Transform BackLightR1;
    public Transform BackLightL2;
    public Transform BackLightR2;

    ArrayList cosList = new ArrayList();

    public bool Inited = false;

    public GameObject mainBus;
    public csGlobal gValue;

    void Start () {
        
	}

    /// <summary>
    /// Must run before Update does anything, since it sets Inited. Children are found by name: the
    /// front wheel pivots Wheel_FL and Wheel_FR hold the spinning meshes, while the back meshes sit
    /// directly under the vehicle.
    /// </summary>
    public void InitStart()
    {
        BackLightL1 = transform.FindChild("BackLightL1");
        BackLightR1 = transform.FindChild("BackLightR1");
        BackLightL2 = transform.FindChild("BackLightL2");
        BackLightR2 = transform.FindChild("BackLightR2");

        BackLightL1.gameObject.SetActive(false);
        BackLightR1.gameObject.SetActive(false);
        BackLightL2.gameObject.SetActive(false);
        BackLightR2.gameObject.SetActive(false);

        VehicleName = transform.gameObject.tag;
        tCollLPos = transform.FindChild("CollFLPos");
        tCollCPos = transform.FindChild("CollFCPos");
        tCollRPos = transform.FindChild("CollFRPos");
        tEndPos = transform.FindChild("EndPos");
        tTempPos = transform.FindChild("TempPos");
        tStartPos = transform.FindChild("StartPos");

        Wheel_FL = transform.FindChild("Wheel_FL");
        Wheel_FR = transform.FindChild("Wheel_FR");
        Wheel_FL_Mesh = transform.FindChild("Wheel_FL/Wheel_FL_Mesh");
        Wheel_FR_Mesh = transform.FindChild("Wheel_FR/Wheel_FR_Mesh");
        Wheel_BL_Mesh = transform.FindChild("Wheel_BL_Mesh");
        Wheel_BR_Mesh = transform.FindChild("Wheel_BR_Mesh");


        // If nothing is tagged MainBus, mainBus keeps its previous value. That object must carry
        // csGlobal, used here, and csVehicleManager1, used by MoveNext.
        GameObject[] mainBusGO = GameObject.FindGameObjectsWithTag("MainBus");

        if (mainBusGO.Length > 0)
        {
            mainBus = mainBusGO[0];
        }
        gValue = mainBus.GetComponent<csGlobal>();
        wheelRadius = 0.5f;

        Inited = true;
    }

    /// <summary>
    /// True when pos lies in the 200 by 200 square centred on (x*200, z*200), edges included; e.g.
    /// x 1 and z 2 accept X from 100 to 300 and Z from 300 to 500.
    /// </summary>
    bool PosInRect(int x, int z, Vector3 pos)
    {
        if (pos.x < (x * (200) - (100)))
        {
            return false;
        }
        if (pos.x > (x * (200) + 100))
        {
            return false;
        }
        if (pos.z < (z * (200) - (100)))
        {
            return false;
        }
        if (pos.z > (z * (200) + 100))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True if any of the seven points has X strictly between 0 and 4 and Z strictly between 0 and
    /// 30; e.g. (2, 0, 10) passes, (4, 0, 10) does not.
    /// </summary>
    bool PosInForwardRect(Vector3 pos1, Vector3 pos2, Vector3 pos3, Vector3 pos4, Vector3 pos5, Vector3 pos6, Vector3 pos7)
    {
        if (pos1.x > 0f && pos1.x < 4f && pos1.z > 0f && pos1.z < 30f)
        {
            return true;
        }
        if (pos2.x > 0f && pos2.x < 4f && pos2.z > 0f && pos2.z < 30f)
        {
            return true;
        }
        if (pos3.x > 0f && pos3.x < 4f && pos3.z > 0f && pos3.z < 30f)
        {
            return true;
        }
        if (pos4.x > 0f && pos4.x < 4f && pos4.z > 0f && pos4.z < 30f)
        {
            return true;
        }
        if (pos5.x > 0f && pos5.x < 4f && pos5.z > 0f && pos5.z < 30f)
        {
            return true;
        }
        if (pos6.x > 0f && pos6.x < 4f && pos6.z > 0f && pos6.z < 30f)
        {
            return true;
        }
        if (pos7.x > 0f && pos7.x < 4f && pos7.z > 0f && pos7.z < 30f)
        {
            return true;
        }
        return false;
    }

    bool CalcCollition()
    {
        Vector3 tempPos = new Vector3(0f, 0f, 0f);
        int EndLane = 0;
        float distance = 30f;
        float tempD = distance;
        float tempT = 0f;
        GameObject collobj = null;
        bool objRedden = false;
        EndLane = (int)(tEndPos.localScale.y - 1);

        RaycastHit hitinfo;

        Vector3 hitpoint;
        hitpoint = new Vector3();
        // Probes are checked left, centre, then right, each out to 30 units. A later hit on a
        // vehicle replaces an earlier one, so the right probe wins when several see a vehicle.
        // Hits on other tags are ignored.
        if (Physics.Raycast(tCollLPos.position, tCollLPos.forward, out hitinfo, distance))
        {
            if (hitinfo.collider.gameObject.tag == "MainBus" ||
                hitinfo.collider.gameObject.tag == "BackCar" ||
                hitinfo.collider.gameObject.tag == "BackBus")
            {
                collobj = hitinfo.collider.gameObject;
                hitpoint = hitinfo.point;
            }
        }
        if (Physics.Raycast(tCollCPos.position, tCollCPos.forward, out hitinfo, distance))
        {
            if (hitinfo.collider.gameObject.tag == "MainBus" ||
                hitinfo.collider.gameObject.tag == "BackCar" ||
                hitinfo.collider.gameObject.tag == "BackBus")
            {
                collobj = hitinfo.collider.gameObject;
                hitpoint = hitinfo.point;
            }
        }
        if (Physics.Raycast(tCollRPos.position, tCollRPos.forward, out hitinfo, distance))
        {
            if (hitinfo.collider.gameObject.tag == "MainBus" ||
                hitinfo.collider.gameObject.tag == "BackCar" ||
                hitinfo.collider.gameObject.tag == "BackBus")
            {
                collobj = hitinfo.collider.gameObject;
                hitpoint = hitinfo.point;
            }
        }

        // With no vehicle hit, tempPos stays zero and CalcPhysics follows EndPos.
        if (collobj)
        {
            Vector3 endwithoutY = new Vector3(tEndPos.localPosition.x, 0f, tEndPos.localPosition.z);

            tempD = GetDistance(transform.position, hitpoint);
            // Beyond 15 units the vehicle aims at a point 15 units short of the obstacle and
            // adopts its speed in km/h (stored in y). If EndPos is nearer than that point, it keeps
            // following EndPos.
            if (tempD > (15f))
            {
                if (EndLane != 0)
                {
                    tempPos = new Vector3(0f, 0f, 0f);
                }
                if (GetDistance(transform.position, endwithoutY) < (tempD - (15f)))
                {
                    tempPos = new Vector3(0f, 0f, 0f);
                }
                else
                {
                    // e.g. an obstacle 25 units away gives an aim point 10 units ahead of the
                    // centre probe; had EndPos been 8 units away, the vehicle would have kept
                    // following EndPos instead.
                    tempPos = tCollCPos.position + (tCollCPos.forward * (tempD - (15)));
                    if (collobj.tag == "MainBus")
                    {
                        tempPos.y = GetHourSpeed(collobj.GetComponent<csGlobal>().curSpeed_s);
                    }
                    else
                    {
                        tempPos.y = GetHourSpeed(collobj.GetComponent<csVehicleMove>().curSpeed_s);
                    }
                }
            }
            else
            {
                // Within 15 units the target is the vehicle's own position with speed 0.
                // CalcPhysics then measures zero distance and sets the speed to zero, stopping the
                // vehicle in that frame.
                tempPos = transform.position;
                tempPos.y = 0f;
            }
        }
        // Written on every call, so the obstacle target is cleared as soon as no ray hits a
        // vehicle.
        tTempPos.localPosition = tempPos;
        return true;
    }

    /// <summary>
    /// Distance in the XZ plane only, because the Y of targets carries speeds; e.g. (0,5,0) to
    /// (3,9,4) gives 5.
    /// </summary>
    float GetDistance(Vector3 start, Vector3 end)
    {
        return Mathf.Sqrt(((start.x - end.x) * (start.x - end.x)) + ((start.z - end.z) * (start.z - end.z)));
    }

    /// <summary>
    /// Fits a constant-acceleration leg: speed goes from the stored speed to the target speed over
    /// distance d. For a uniform change T = 2d / (v0 + v1), a = Δv / T; e.g. d = 20 m and 36 to 0
    /// km/h gives T = 4 s and a = -2.5 m/s².
    /// </summary>
    void CalcPhysics(float movetime)
    {
        linerA = 0f;
        linerB = 0f;
        stepAngle = 0f;

        Vector3 tempPos = tTempPos.localPosition;
        float endSpeed = 0f;

        // Current speed in km/h, carried between frames in EndPos scale.x.
        float startSpeed = tEndPos.localScale.x;

        int EndLane = (int)(tEndPos.localScale.y - (1f));

        // A non-zero TempPos means an obstacle target, and its Y is the obstacle's speed in km/h.
        if (tempPos != new Vector3(0f, 0f, 0f))
        {
            vecCurPos = transform.position;
            vecEndPos = tempPos;
            float tempSpeed = tempPos.y;
            vecEndPos.y = 0f;

            distance = GetDistance(vecCurPos, vecEndPos);

            // Equal speeds mean a constant-speed leg with T = distance / v. A stored speed of 0
            // gives an infinite or NaN T rather than an exception, since these are floats.
            if (Mathf.Abs(startSpeed - tempSpeed) < 0.001f)
            {
                linerA = 0f;
                linerB = GetSecondSpeed(startSpeed);
                T = distance / GetSecondSpeed(startSpeed);
            }
            else
            {
                T = 2 * distance / GetSecondSpeed(tempSpeed + startSpeed);
                if (T == 0f)
                {
                    linerA = 0f;
                    linerB = 0f;
                }
                else
                {
                    linerA = GetSecondSpeed(tempSpeed - startSpeed) / T;
                    linerB = GetSecondSpeed(startSpeed);
                }
            }
        }
        else
        {
            vecCurPos = transform.position;
            vecCurPos.y = 0f;
            // Otherwise the target is EndPos, whose Y is the target speed in km/h.
            vecEndPos = tEndPos.localPosition;
            endSpeed = vecEndPos.y;
            vecEndPos.y = 0f;

            distance = GetDistance(vecCurPos, vecEndPos);
            Debug.Log("distance get" + vecCurPos.ToString());
            Debug.Log(vecEndPos.ToString());
            Debug.Log("distance:" + distance.ToString());
            if (Mathf.Abs(startSpeed - endSpeed) < 0.001f)
            {
                linerA = 0f;
                linerB = GetSecondSpeed(startSpeed);
                T = distance / GetSecondSpeed(startSpeed);
                // While the lane value is non-zero the vehicle also yaws. StartPos is moved to the
                // target with EndPos's world yaw, and the unsigned angle between the two forwards
                // is spread over T and scaled by the lane value. e.g. 30 degrees, T of 3 s and
                // lane value 1 give 10 degrees per second; a lane value of -1 turns the other way.
                if (EndLane != 0)
                {
                    tStartPos.position = new Vector3(tEndPos.localPosition.x, 0f, tEndPos.localPosition.z);
                    tStartPos.eulerAngles = new Vector3(0f, tEndPos.eulerAngles.y, 0f);

                    float targetAngle = Vector3.Angle(transform.forward, tStartPos.forward);
                    if (targetAngle > 180)
                    {
                        stepAngle = 0f;
                    }
                    else
                    {
                        stepAngle = targetAngle / T * EndLane;
                    }
                }
                else
                {
                    stepAngle = 0f;
                }

            }
            else
            {
                T = 2 * distance / GetSecondSpeed(endSpeed + startSpeed);
                if (T == 0f)
                {
                    linerA = 0f;
                    linerB = 0f;
                    stepAngle = 0f;
                }
                else
                {
                    linerA = GetSecondSpeed(endSpeed - startSpeed) / T;
                    linerB = GetSecondSpeed(startSpeed);
                    if (EndLane != 0)
                    {
                        tStartPos.position = new Vector3(tEndPos.localPosition.x, 0f, tEndPos.localPosition.z);
                        tStartPos.eulerAngles = new Vector3(0f, tEndPos.eulerAngles.y, 0f);

                        float targetAngle = Vector3.Angle(transform.forward, tStartPos.forward);
                        if (targetAngle > 180)
                        {
                            stepAngle = 0f;
                        }
                        else
                        {
                            stepAngle = targetAngle / T * EndLane;
                        }
                    }
                    else
                    {
                        stepAngle = 0f;
                    }
                }
            }
        }

        movetime = Time.deltaTime;

        // Speed after one frame of the fitted leg. The leg is refitted from the new position every
        // frame, so this steps the speed along; e.g. linerA -2.5, linerB 10 and deltaTime 0.02
        // give 9.95 m/s.
        curSpeed_s = linerA * movetime + (linerB);

        Debug.Log("startV:" + startSpeed.ToString());
        Debug.Log("endV:" + endSpeed.ToString());
        Debug.Log("linerA:" + linerA.ToString());
        Debug.Log("linerB:" + linerB.ToString());
        Debug.Log("CurSpeed_s:" + curSpeed_s.ToString());
        Debug.Log("T:" + T.ToString());
        Debug.Log("distance:" + distance.ToString());
        // Stored back in km/h (9.95 m/s becomes 35.82) as the start speed for the next frame.
        tEndPos.localScale = new Vector3(GetHourSpeed(curSpeed_s), tEndPos.localScale.y, tEndPos.localScale.z);
        float endAngle = tEndPos.eulerAngles.y;
        // The step toward the target is V * deltaTime and is not clamped to the remaining
        // distance; passing the point is picked up by ReachTarget. Y is pinned to 0.
        if (GetDistance(vecCurPos, vecEndPos) > 0.001f)
        {
            Vector3 retmove = moveOffset(vecCurPos, vecEndPos, curSpeed_s, Time.deltaTime);
            transform.position = new Vector3(transform.position.x + retmove.x, 0f, transform.position.z + retmove.z);
            float stepangle = stepAngle * Time.deltaTime;
            transform.eulerAngles = new Vector3(0, GetNormalAngle(transform.eulerAngles.y + stepangle), 0f);
        }
        // Front wheel pivots take EndPos's world yaw.
        Wheel_FL.eulerAngles = new Vector3(0f, endAngle, 0f);
        Wheel_FR.eulerAngles = new Vector3(0f, endAngle, 0f);

        Debug.Log("LinerA:" + linerA.ToString());
        Debug.Log("speed:" + curSpeed_s.ToString());
        Debug.Log("RPM:" + GetRPM_s(wheelRadius, curSpeed_s).ToString());
        // Each wheel mesh turns about its local X axis by GetRPM_s times deltaTime.
        Wheel_FL_Mesh.Rotate(GetRPM_s(wheelRadius, curSpeed_s) * Time.deltaTime, 0f, 0f);
        Wheel_FR_Mesh.Rotate(GetRPM_s(wheelRadius, curSpeed_s) * Time.deltaTime, 0f, 0f);
        Wheel_BL_Mesh.Rotate(GetRPM_s(wheelRadius, curSpeed_s) * Time.deltaTime, 0f, 0f);
        Wheel_BR_Mesh.Rotate(GetRPM_s(wheelRadius, curSpeed_s) * Time.deltaTime, 0f, 0f);

        // Brake lights come on when the vehicle is stopped or still faster than the target's
        // speed; e.g. a target Y of 30 km/h is 8.33 m/s, so 10 m/s turns them on.
        if (curSpeed_s < 0.0001 || curSpeed_s > GetSecondSpeed(tEndPos.localPosition.y))
        {
            BackLightL1.gameObject.SetActive(true);
            BackLightR1.gameObject.SetActive(true);
            BackLightL2.gameObject.SetActive(true);
            BackLightR2.gameObject.SetActive(true);
        }
        else
        {
            BackLightL1.gameObject.SetActive(false);
            BackLightR1.gameObject.SetActive(false);
            BackLightL2.gameObject.SetActive(false);
            BackLightR2.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing until InitStart has run, or while either csGlobal record-view flag is set,
        // which holds the vehicle still.
        if (!Inited)
        {
            return;
        }
        if (gValue.fRecordView)
        {
            return;
        }
        if (gValue.fRecordViewStarted)
        {
            return;
        }
        // The arrival check and waypoint advance come first so the new EndPos is used this frame.
        // CalcCollition must run before CalcPhysics, which reads the TempPos it writes.
        if (ReachTarget())
        {
            MoveNext();
        }
        CalcCollition();
        CalcPhysics(Time.deltaTime);
    }

    void ThreadUpdate()
    {

    }

    /// <summary>
    /// Revolutions per minute for a wheel of the given radius; 10 m/s on radius 0.5 gives 600 / π ≈
    /// 191.
    /// </summary>
    public float GetRPM_s(float radius, float v_s)
    {
        return ((v_s * 60) / (2 * Mathf.PI * radius));
    }

    /// <summary>
    /// Wraps once into range: 370 gives 10 and -5 gives 355. 360 itself stays 360, and values
    /// beyond one extra turn are shifted only once.
    /// </summary>
    public float GetNormalAngle(float angle)
    {
        if (angle > 360f)
        {
            return angle - 360f;
        }
        else if (angle < 0f)
        {
            return angle + 360f;
        }
        else
        {
            return angle;
        }
    }

    /// <summary>
    /// Only checked while following EndPos. Returns true when the directions to vecEndPos from one
    /// metre behind the vehicle and from the vehicle point opposite ways, once it has passed the point,
    /// or when it stands on the point.
    /// </summary>
    public bool ReachTarget()
    {
        if (tTempPos.localPosition != new Vector3(0f, 0f, 0f))
        {
            return false;
        }

        Vector3 u1dir;
        u1dir = new Vector3();
        u1dir = vecEndPos - (transform.position - transform.forward);
        u1dir.Normalize();
        Vector3 u2dir;
        u2dir = new Vector3();
        u2dir = vecEndPos - transform.position;
        u2dir.Normalize();

        // Uses vecEndPos from the previous CalcPhysics. e.g. with the target 5 units ahead both
        // directions agree and the dot is 1. Once the vehicle is 0.5 units past it, the point one
        // metre behind still sees the target ahead while the vehicle sees it behind, so the dot is
        // -1.
        if (Vector3.Dot(u1dir, u2dir) <= 0f)
        {
            return true;
        }
        return false;
    }

    float GetHourSpeed(float secondspeed)
    {
        return secondspeed * 3.6f;
    }

    float GetSecondSpeed(float hourspeed)
    {
        return hourspeed / 3.6f;
    }

    /// <summary>
    /// Hands the vehicle to csVehicleManager1 on mainBus, which advances EndPos to the next
    /// waypoint or wraps the route; always returns true.
    /// </summary>
    public bool MoveNext()
    {
        mainBus.GetComponent<csVehicleManager1>().MoveVehiclePos(gameObject);
        return true;
    }

    /// <summary>
    /// Offset of length V * deltatime from start toward target; e.g. V 10 and deltatime 0.02 give
    /// 0.2 units. Equal points normalize to zero, giving no movement.
    /// </summary>
    Vector3 moveOffset(Vector3 start, Vector3 target, float V, float deltatime)
    {
        Vector3 normalTV = new Vector3(0f, 0f, 0f);
        float distance = V * deltatime;
        normalTV = target - start;
        normalTV.Normalize();
        normalTV *= distance;
        return normalTV;
    }

    void OnApplicationQuit () {
        
    }
}
