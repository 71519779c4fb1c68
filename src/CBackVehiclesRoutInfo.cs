/*
 * Holds one back vehicle route point: a pose and a speed value.
 */
using UnityEngine;

public class CBackVehiclesRoutInfo {

    public Vector3 pos;
    public Vector3 eulerAngles;
    public float Speed_h;
}
