/*
 * Simulates background traffic in two lanes: cars at x = -3 and buses at x = 3, each lane holding
 * 20 csBLVehicleInfo records moving along z. Only the five records nearest the player's z in each
 * lane have active GameObjects. A record drifting more than 2000 m ahead or behind is shifted 4000
 * m so the traffic loops around the player. InitStart must run first. Update then picks new target
 * speeds every 30 s. Every 180 s it halts traffic, asks csBloodController to change mode, toggles
 * stop mode, rebuilds positions and respawns the main bus.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This holds one vehicle's position and speed in metres and m/s, separate from its GameObject.
/// </summary>
public class csBLVehicleInfo
{
	public	float	zPos = 0.0f;
	public	float 	curSpeed_s = 0.0f;
	public	float	IncreaseSpeed = 5.0f;
	public	float	DecreaseSpeed = 5.0f;
	
	public	csBLVehicleInfo(float speed_s, float zpos)
	{
		zPos = zpos;
		curSpeed_s = speed_s;
	}
	
	/// <summary>
	/// Moves the speed toward the target by 5 m/s² without overshooting, then advances z at the new
	/// speed. From 10 m/s toward 22.2 with a 0.02 s frame, the speed becomes 10.1 and z gains
	/// 0.202.
	/// </summary>
	public	void	Move(float time, float TargetSpeed_s)
	{
		if(curSpeed_s < TargetSpeed_s){
			curSpeed_s += IncreaseSpeed*Time.deltaTime;
			if(curSpeed_s > TargetSpeed_s){
				curSpeed_s = TargetSpeed_s;
			}
		}
		else if(curSpeed_s > TargetSpeed_s){
			curSpeed_s -= DecreaseSpeed*Time.deltaTime;
			if(curSpeed_s < TargetSpeed_s){
				curSpeed_s = TargetSpeed_s;
			}
		}
		
		zPos += curSpeed_s*time;
	} 
}

public class csBLVehicleManager : MonoBehaviour
{
	csBLGlobal				gValue;
	csBloodController		gBlood;
	
	public	float			constWheelRadius = 0.5f;	// [m]
			
	public	float			constMaxCarSpeed_h	= 180.0f;	// [kph] 
	public	float			constMaxBusSpeed_h	= 120.0f;	// [kph]
	public	float			curCarSpeed_h = 80.0f;			// [kph]
	public	float			curBusSpeed_h = 50.0f;			// [kph]
	
	/// <summary>
	/// This sets both the slot range (±VehicleCount·100 m) and the wrap jump (VehicleCount·200 m),
	/// both used throughout.
	/// </summary>
	int						VehicleCount = 20;
	/// <summary>
	/// This is the number of assets under Resources/BackCars. It numbers both Car and Bus prefabs,
	/// and a value of zero makes the i % VehicleTypeCount in CreateVehicles throw.
	/// </summary>
	int						VehicleTypeCount;
	
	/// <summary>
	/// While true, records neither move nor spin their wheels. InitStart clears it.
	/// </summary>
	bool					fStopMode = true;
	bool					fChangeTransaction;
	ArrayList				CarGOList = new ArrayList();				
	ArrayList				BusGOList = new ArrayList();
	ArrayList				CarInfoList = new ArrayList();				
	ArrayList				BusInfoList = new ArrayList();
	
	bool					Inited = false;
	Transform				myTransform;
	float					constChangeSpeedTime = 10.0f;
	public	float			ChangeSpeedTimeStep = 0.0f;

	float					constChangeModeTime = 300.0f;
	public	float			ChangeModeTimeStep = 0.0f;
	
	/// <summary>
	/// This is the nearest record index from the previous frame, used to deactivate objects that
	/// have left the five-wide window.
	/// </summary>
	int						prevNearCarNum = 0;
	int						prevNearBusNum = 0;
	// Use this for initialization
	void Start () {
	}
	
	public	void	InitStart(){
		constWheelRadius = 0.5f;
		constMaxCarSpeed_h	= 180.0f;
		constMaxBusSpeed_h	= 120.0f;
		curCarSpeed_h = 80.0f;
		curBusSpeed_h = 50.0f;	

		Object[] objects = Resources.LoadAll("BackCars");
		VehicleTypeCount = objects.Length;
		
		gValue = GetComponent<csBLGlobal>();
		gBlood = GetComponent<csBloodController>();
		fStopMode = false;
		
		myTransform = transform;
		prevNearBusNum = 0;
		prevNearBusNum = 0;
		
		CreateVehicles();
		// These intervals replace the field defaults: speeds change every 30 s and modes every 180
		// s.
		constChangeSpeedTime = 30.0f;
		ChangeSpeedTimeStep = 0.0f;

		constChangeModeTime = 180.0f;
		ChangeModeTimeStep = 0.0f;

		fChangeTransaction = false;
		Inited = true;
	}
	
	/// <summary>
	/// Picks 20 distinct slots 100 m apart from -2000..1900 without 0 (2000 would meet -2000 once
	/// the lane wraps by 4000 m), then sorts them in descending order.
	/// </summary>
	public	void	CreateVehicles(){
		ArrayList BackCars = new ArrayList();
		ArrayList ZPos = new ArrayList();
		float[]	ShufPos = new float[VehicleCount];

		for(int i=-VehicleCount;i<0;i++){
			float fTmp = i*100;
			ZPos.Add(fTmp);
		}
		for(int i=1;i<VehicleCount;i++){
			float fTmp = i*100;
			ZPos.Add(fTmp);
		}
		for(int i=0;i<VehicleCount;i++){
			int temp = Random.Range(0,ZPos.Count);
			ShufPos[i] = (float)ZPos[temp];
			ZPos.RemoveAt(temp);
		}
		
		for(int i=0;i<VehicleCount;i++){
			for(int j=0;j<VehicleCount;j++){
				if(ShufPos[i] > ShufPos[j]){
					float tmp = ShufPos[i];
					ShufPos[i] = ShufPos[j];
					ShufPos[j] = tmp;
				}
			}
		}
		// Instances cycle through Car1..CarN, so with 3 types the indices 0..19 give 1,2,3,1,2,3,…
		for(int i=0;i<VehicleCount;i++){
			int	num = (i%VehicleTypeCount)+1;
			GameObject BC = Instantiate(Resources.Load("BackCars/Car"+num.ToString())) as GameObject;
			BackCars.Add(BC);
		}
		
		for(int i=0;i<VehicleCount;i++){
			// Each instance is drawn at random and removed, so every slot gets a different
			// instance in a random order.
			int	rnum = Random.Range(0,BackCars.Count);
			GameObject BC = (GameObject)BackCars[rnum];
			BC.transform.position = new Vector3(-3,0,ShufPos[i]);
			BC.SetActive(false);
			CarGOList.Add(BC);
			BackCars.RemoveAt(rnum);
		}
		
		for(int i=0;i<VehicleCount;i++){
			csBLVehicleInfo	car = new csBLVehicleInfo(GetSecondSpeed(curCarSpeed_h), ShufPos[i]);
			CarInfoList.Add(car);
		}
		
		float[]	ShufPosBus = new float[VehicleCount];
		ZPos.Clear();
		for(int i=-VehicleCount;i<0;i++){
			float fTmp = i*100;
			ZPos.Add(fTmp);
		}
		for(int i=1;i<VehicleCount;i++){
			float fTmp = i*100;
			ZPos.Add(fTmp);
		}
		for(int i=0;i<VehicleCount;i++){
			int temp = Random.Range(0,ZPos.Count);
			ShufPosBus[i] = (float)ZPos[temp];
			ZPos.RemoveAt(temp);
		}
		
		for(int i=0;i<VehicleCount;i++){
			for(int j=0;j<VehicleCount;j++){
				if(ShufPosBus[i] > ShufPosBus[j]){
					float tmp = ShufPosBus[i];
					ShufPosBus[i] = ShufPosBus[j];
					ShufPosBus[j] = tmp;
				}
			}
		}
		for(int i=0;i<VehicleCount;i++){
			csBLVehicleInfo	bus = new csBLVehicleInfo(GetSecondSpeed(curBusSpeed_h), ShufPosBus[i]);
			BusInfoList.Add(bus);
		}
		
		for(int i=0;i<VehicleCount;i++){
			int	num = (i%VehicleTypeCount)+1;
			GameObject BC = Instantiate(Resources.Load("BackBuses/Bus"+num.ToString())) as GameObject;
			// BackCars is empty again after the car loop, so it now holds only the bus instances.
			BackCars.Add(BC);
		}		

		for(int i=0;i<VehicleCount;i++){
			int	rnum = Random.Range(0,BackCars.Count);
			GameObject BB = (GameObject)BackCars[rnum];
			BB.transform.position = new Vector3(3,0,ShufPosBus[i]);
			BB.SetActive(false);
			BusGOList.Add(BB);
			BackCars.RemoveAt(rnum);
		}
		
		// These locals shadow the fields and are copied back at the end.
		int		prevNearCarNum = 0;
		int		prevNearBusNum = 0;
		float	zNow = myTransform.position.z;

		// This starting distance is 4000 m. If no record lies closer, index 0 stays the nearest.
		float fNearCarDist = VehicleCount*200;
		float fNearBusDist = VehicleCount*200;

		for(int i=0;i<VehicleCount;i++){
			float tmpDist = Mathf.Abs(ShufPos[i]-zNow);
			if(tmpDist < fNearCarDist){
				fNearCarDist = tmpDist;
				prevNearCarNum = i;
			}
			tmpDist = Mathf.Abs(ShufPosBus[i]-zNow);
			if(tmpDist < fNearBusDist){
				fNearBusDist = tmpDist;
				prevNearBusNum = i;
			}
		}
		
		// Because the slots are sorted, index neighbours are z neighbours. Nearest 0 activates
		// indices 18, 19, 0, 1 and 2.
		for(int i=prevNearCarNum-2;i<=prevNearCarNum+2;i++){
			int	ckey = (i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)CarGOList[ckey];
			if(!tmp.activeSelf)
				tmp.SetActive(true);
		}
			
		for(int i=prevNearBusNum-2;i<=prevNearBusNum+2;i++){
			int		bkey = (i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)BusGOList[bkey];
			if(!tmp.activeSelf)
				tmp.SetActive(true);
		}
		this.prevNearCarNum = prevNearCarNum;
		this.prevNearBusNum = prevNearBusNum;
	}
	
	/// <summary>
	/// Rebuilds both lanes around the current position with slots offset 50 m so none is at zero
	/// distance, from -1950 to 1950 so no two meet when the lane wraps, reusing existing
	/// GameObjects.
	/// </summary>
	void	InitVehicles(){
		float[]	ShufPosCar = new float[VehicleCount];
		float[]	ShufPosBus = new float[VehicleCount];
		CarInfoList.Clear();
		BusInfoList.Clear();
		ArrayList ZPos = new ArrayList();
		ArrayList ZPosBus = new ArrayList();
		
		float	zNow = myTransform.position.z;
		
		for(int i=-VehicleCount;i<0;i++){
			float fTmp = zNow+50.0f+i*100;
			ZPos.Add(fTmp);
			ZPosBus.Add(fTmp);
		}
		for(int i=1;i<VehicleCount;i++){
			float fTmp = zNow+50.0f+i*100;
			ZPos.Add(fTmp);
			ZPosBus.Add(fTmp);
		}
		for(int i=0;i<VehicleCount;i++){
			// Both lists lose one entry per step, so their counts stay equal and temp is valid for
			// ZPosBus. Only at i = 0 are the lists still identical, so that step puts a car and a
			// bus at the same z.
			if(i%4 == 0){
				int temp = Random.Range(0,ZPos.Count);
				ShufPosCar[i] = (float)ZPos[temp];
				ZPos.RemoveAt(temp);
				ShufPosBus[i] = (float)ZPosBus[temp];
				ZPosBus.RemoveAt(temp);
			}
			else{
				int temp = Random.Range(0,ZPos.Count);
				ShufPosCar[i] = (float)ZPos[temp];
				ZPos.RemoveAt(temp);
				temp = Random.Range(0,ZPosBus.Count);
				ShufPosBus[i] = (float)ZPosBus[temp];
				ZPosBus.RemoveAt(temp);
			}
		}
		
		for(int i=0;i<VehicleCount;i++){
			for(int j=0;j<VehicleCount;j++){
				if(ShufPosCar[i] > ShufPosCar[j]){
					float tmp = ShufPosCar[i];
					ShufPosCar[i] = ShufPosCar[j];
					ShufPosCar[j] = tmp;
				}
			}
		}
		for(int i=0;i<VehicleCount;i++){
			for(int j=0;j<VehicleCount;j++){
				if(ShufPosBus[i] > ShufPosBus[j]){
					float tmp = ShufPosBus[i];
					ShufPosBus[i] = ShufPosBus[j];
					ShufPosBus[j] = tmp;
				}
			}
		}

		for(int i=0;i<VehicleCount;i++){
			csBLVehicleInfo	car = new csBLVehicleInfo(GetSecondSpeed(curCarSpeed_h), ShufPosCar[i]);
			CarInfoList.Add(car);
		}
		
		for(int i=0;i<VehicleCount;i++){
			// GameObject i is paired with record i again, now sorted by z. Every object is hidden
			// so that the window below decides which are shown.
			GameObject BC = (GameObject)CarGOList[i];
			BC.transform.position = new Vector3(-3,0,ShufPosCar[i]);
			BC.SetActive(false);
		}
		
		for(int i=0;i<VehicleCount;i++){
			csBLVehicleInfo	bus = new csBLVehicleInfo(GetSecondSpeed(curBusSpeed_h), ShufPosBus[i]);
			BusInfoList.Add(bus);
		}
		
		for(int i=0;i<VehicleCount;i++){
			GameObject BB = (GameObject)BusGOList[i];
			BB.transform.position = new Vector3(3,0,ShufPosBus[i]);
			BB.SetActive(false);
		}
		
		int		prevNearCarNum = 0;
		int		prevNearBusNum = 0;

		float fNearCarDist = VehicleCount*200;
		float fNearBusDist = VehicleCount*200;

		float	zNowCar = myTransform.position.z;
		for(int i=0;i<VehicleCount;i++){
			float tmpDist = Mathf.Abs(ShufPosCar[i]-zNowCar);
			if(tmpDist < fNearCarDist){
				fNearCarDist = tmpDist;
				prevNearCarNum = i;
			}
			tmpDist = Mathf.Abs(ShufPosBus[i]-zNowCar);
			if(tmpDist < fNearBusDist){
				fNearBusDist = tmpDist;
				prevNearBusNum = i;
			}
		}
		
		for(int i=prevNearCarNum-2;i<=prevNearCarNum+2;i++){
			int	ckey = (i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)CarGOList[ckey];
			if(!tmp.activeSelf)
				tmp.SetActive(true);
		}
			
		for(int i=prevNearBusNum-2;i<=prevNearBusNum+2;i++){
			int		bkey = (i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)BusGOList[bkey];
			if(!tmp.activeSelf)
				tmp.SetActive(true);
		}
		this.prevNearCarNum = prevNearCarNum;
		this.prevNearBusNum = prevNearBusNum;
	}
	
	public	void	SetStopMode(bool f){
		fStopMode = f;
	}
	
	// Update is called once per frame
	void Update () {
		if(!Inited)
			return;
			
		ChangeSpeedTimeStep += Time.deltaTime;
		ChangeModeTimeStep += Time.deltaTime;

		// A new target is drawn from half to full maximum: 90–180 km/h for cars and 60–120 km/h
		// for buses.
		if(ChangeSpeedTimeStep > constChangeSpeedTime){
			ChangeSpeedTimeStep = 0.0f;
			curCarSpeed_h = Random.Range(constMaxCarSpeed_h/2.0f,constMaxCarSpeed_h);
			curBusSpeed_h = Random.Range(constMaxBusSpeed_h/2.0f,constMaxBusSpeed_h);
		}
		
		// Targets are held at zero every frame until csBloodController reports fCanChange.
		// fChangeTransaction makes sure ChangeMode is requested once per change.
		if(ChangeModeTimeStep > constChangeModeTime){
			curCarSpeed_h = 0.0f;
			curBusSpeed_h = 0.0f;
			if(!fChangeTransaction){
				fChangeTransaction = true;
				gBlood.ChangeMode();
			}
			
			if(gBlood.fCanChange){
				fChangeTransaction = false;
				ChangeModeTimeStep = 0.0f;
				fStopMode = !fStopMode;
				InitVehicles();
				gValue.SpawnMainBus();
				// On returning to moving mode, fresh targets are drawn so traffic does not wait
				// out the 30 s timer at zero.
				if(!fStopMode){
					curCarSpeed_h = Random.Range(constMaxCarSpeed_h/2.0f,constMaxCarSpeed_h);
					curBusSpeed_h = Random.Range(constMaxBusSpeed_h/2.0f,constMaxBusSpeed_h);
				}
			}
		}
		
		
		if(!fStopMode){
			for(int i=0;i<VehicleCount;i++){
				csBLVehicleInfo	tmpCar = (csBLVehicleInfo)CarInfoList[i];
				tmpCar.Move(Time.deltaTime,GetSecondSpeed(curCarSpeed_h));
				
				csBLVehicleInfo	tmpBus = (csBLVehicleInfo)BusInfoList[i];
				tmpBus.Move(Time.deltaTime,GetSecondSpeed(curBusSpeed_h));
			}
		}
		
		int		prevNearCarNum = 0;
		int		prevNearBusNum = 0;
		
		float	zNow = myTransform.position.z;

		float fNearCarDist = VehicleCount*200;
		float fNearBusDist = VehicleCount*200;

		for(int i=0;i<VehicleCount;i++){
			csBLVehicleInfo	tmpCarInfo = (csBLVehicleInfo)CarInfoList[i];
			// This is the wrap. With the player at z = 2500, a car at 400 is below 500 and jumps
			// to 4400, and its GameObject follows.
			if(tmpCarInfo.zPos < (myTransform.position.z - VehicleCount*100) ){
				tmpCarInfo.zPos += VehicleCount*200;
				GameObject BC = (GameObject)CarGOList[i];
				BC.transform.position = new Vector3(-3,0,tmpCarInfo.zPos);
			}
			else if(tmpCarInfo.zPos > (myTransform.position.z + VehicleCount*100) ){
				tmpCarInfo.zPos -= VehicleCount*200;
				GameObject BC = (GameObject)CarGOList[i];
				BC.transform.position = new Vector3(-3,0,tmpCarInfo.zPos);
			}
			
			csBLVehicleInfo	busInfo = (csBLVehicleInfo)BusInfoList[i];
			if(busInfo.zPos < (myTransform.position.z - VehicleCount*100) ){
				busInfo.zPos += VehicleCount*200;
				GameObject BB = (GameObject)BusGOList[i];
				BB.transform.position = new Vector3(3,0,busInfo.zPos);
			}
			else if(busInfo.zPos > (myTransform.position.z + VehicleCount*100) ){
				busInfo.zPos -= VehicleCount*200;
				GameObject BB = (GameObject)BusGOList[i];
				BB.transform.position = new Vector3(3,0,busInfo.zPos);
			}
			
			// The nearest search uses the positions after wrapping.
			float tmpDist = Mathf.Abs(tmpCarInfo.zPos-zNow);
			if(tmpDist < fNearCarDist){
				fNearCarDist = tmpDist;
				prevNearCarNum = i;
			}
			
			tmpDist = Mathf.Abs(busInfo.zPos-zNow);
			if(tmpDist < fNearBusDist){
				fNearBusDist = tmpDist;
				prevNearBusNum = i;
			}
		}
		
		// This collects the current window's keys, so the previous window's objects that are not
		// among them can be hidden.
		ArrayList		arrTmp = new ArrayList();
		
		for(int i=prevNearCarNum-2;i<=prevNearCarNum+2;i++){
			int	ckey = (i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)CarGOList[ckey];
			arrTmp.Add(ckey);
			if(!tmp.activeSelf)
				tmp.SetActive(true);

			csBLVehicleInfo	tmpCarInfo = (csBLVehicleInfo)CarInfoList[ckey];
			// Only window members are moved to their record's z. Hidden objects keep stale
			// positions until they re-enter.
			tmp.transform.position = new Vector3(-3,0,tmpCarInfo.zPos);
			if(!fStopMode){
				// With r = 0.5 and v = 25 m/s, the value is 25·60/π ≈ 477.5. Multiplied by a 0.02
				// s frame, that turns each wheel about 9.5° about x.
				float	rpms = GetRPM_s(constWheelRadius, tmpCarInfo.curSpeed_s);
				// Front wheel meshes sit under Wheel_FL and Wheel_FR, while rear meshes sit
				// directly under Graphics. Each prefab needs exactly these paths, or FindChild
				// returns null.
				tmp.transform.FindChild("Graphics/Wheel_FL/Wheel_FL_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
				tmp.transform.FindChild("Graphics/Wheel_FR/Wheel_FR_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
				tmp.transform.FindChild("Graphics/Wheel_BL_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
				tmp.transform.FindChild("Graphics/Wheel_BR_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
			}
		}
			
		// This walks last frame's window and hides any key that is not in the new one. Showing
		// before hiding keeps shared keys active.
		for(int i=this.prevNearCarNum-2;i<=this.prevNearCarNum+2;i++){
			int	ckey =(i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)CarGOList[ckey];
			if(IsExistInArray(arrTmp, ckey))
				continue;
				
			if(tmp.activeSelf)
				tmp.SetActive(false);
		}

		arrTmp.Clear();
		
		for(int i=prevNearBusNum-2;i<=prevNearBusNum+2;i++){
			int		bkey = (i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)BusGOList[bkey];
			arrTmp.Add(bkey);
			if(!tmp.activeSelf)
				tmp.SetActive(true);

			csBLVehicleInfo	tmpBusInfo = (csBLVehicleInfo)BusInfoList[bkey];
			tmp.transform.position = new Vector3(3,0,tmpBusInfo.zPos);
			if(!fStopMode){
				float	rpms = GetRPM_s(constWheelRadius, tmpBusInfo.curSpeed_s);
				tmp.transform.FindChild("Graphics/Wheel_FL/Wheel_FL_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
				tmp.transform.FindChild("Graphics/Wheel_FR/Wheel_FR_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
				tmp.transform.FindChild("Graphics/Wheel_BL_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
				tmp.transform.FindChild("Graphics/Wheel_BR_Mesh").Rotate(rpms*Time.deltaTime, 0, 0);
			}
		}
			
		for(int i=this.prevNearBusNum-2;i<=this.prevNearBusNum+2;i++){
			int	bkey =(i+VehicleCount)%VehicleCount;
			GameObject	tmp = (GameObject)BusGOList[bkey];
			if(IsExistInArray(arrTmp, bkey))
				continue;
				
			if(tmp.activeSelf)
				tmp.SetActive(false);
		}

		this.prevNearCarNum = prevNearCarNum;
		this.prevNearBusNum = prevNearBusNum;
	}
	
	/// <summary>
	/// This is a linear search over boxed ints, enough for the five-entry window.
	/// </summary>
	bool	IsExistInArray(ArrayList arr, int val){
		for(int i=0;i<arr.Count;i++){
			if((int)arr[i] == val)
				return true;
		}
		return false;
	}
	
	void	OnGUI(){
	}
	
	public	float	GetRPM_s(float radius, float v_s){	//	RPM per sec
		return v_s*60/(2*Mathf.PI*radius);
	}
	
	/// <summary>
	/// This converts km/h to m/s: 80 km/h becomes 22.2 m/s.
	/// </summary>
	private	float	GetSecondSpeed(float speed_h){	//	[kph] -> [m/sec]
		return speed_h/3.6f;
	}
	
	private	float	GetHourSpeed(float speed_s){	//	[m/sec] -> [kph]
		return speed_s*3.6f;
	}	
}
