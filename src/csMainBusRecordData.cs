using UnityEngine;

/// <summary>
/// One recorded physics step of the main bus; VehicleInfoNo is the vehicle frame it goes with.
/// </summary>
public class csMainBusRecordData {

	public int VehicleInfoNo;
	public Vector3 mainpos;
	public Vector3 maineularAngles;
	public float mainsteer;
	public byte mainBackLight;
	public float mainrpm;
	public float mainmotor;
	public float mainbrake;
	public float mainspeed_h;
}
