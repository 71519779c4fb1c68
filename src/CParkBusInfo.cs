/*
 * Holds a parked bus's spawn pose and the number of its bus prefab.
 */
using UnityEngine;

public class CParkBusInfo {

    public Vector3 pos;
    public Vector3 eulerAngles;
    public int type;
}
