using UnityEngine;

/// <summary>
/// One recorded frame of the five cars and five buses nearest the main bus.
/// </summary>
public class csVehicleRecordData {

	public byte[] carNo = new byte[5];
	public Vector3[] carpos = new Vector3[5];
	public Vector3[] careulerAngles = new Vector3[5];
	public float[] carRpm = new float[5];
	public float[] carsteer = new float[5];
	public byte[] carfBackLight = new byte[5];

	public byte[] busNo = new byte[5];
	public Vector3[] buspos = new Vector3[5];
	public Vector3[] buseulerAngles = new Vector3[5];
	public float[] busRpm = new float[5];
	public float[] bussteer = new float[5];
	public byte[] busfBackLight = new byte[5];
}
