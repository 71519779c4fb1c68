/*
 * Holds public per-vehicle data for movement between two points: start and end positions and
 * angles, speeds, a duration, line coefficients, target and wheel transforms and a vehicle list.
 * Its only method, Start, is empty, so no value here is computed or read by this class itself;
 * they are set from the Inspector or by other code.
 */
using System.Collections;
using UnityEngine;

public class csTempVehicleMove : MonoBehaviour
{
    public Vector3 startEularAngle;
    public Vector3 endEularAngle;
    public float rotDirect;
    public Vector3 startpos;
    public Vector3 endpos;
    public float movedtime;
    public float CurVelocity_s;
    public Vector3 curpos;
    public int curCospos;
    public float tempEndV_h;
    public float tempRot;
    public Vector3 tempEndPos;
    public float startAngle;
    public float endAngle;
    public float stepAngle;
    public float deltaStepAngle;
    public float curAngle;
    public float startV_h;
    public float endV_h;
    public float T;
    public float distance;
    public float linerA;
    public float linerB;
    public Transform LPos;
    public Transform FRect;
    public Transform tempFRect;
    public bool fTempPosSet;
    public Transform Wheel_FL;
    public Transform Wheel_FR;
    public Transform Wheel_FL_Mesh;
    public Transform Wheel_FR_Mesh;
    public Transform Wheel_BL_Mesh;
    public Transform Wheel_BR_Mesh;
    public float wheelRadius;
    public string VehicleName;
    public string PosName;
    private ArrayList cosList = new ArrayList();
    public ArrayList vehicleList = new ArrayList();
    private void Start()
    {
    }
}
