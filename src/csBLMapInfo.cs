/*
 * One road tile and one building tile, instantiated from Resources at construction, then moved to
 * z = zNo * 200 when activated and hidden when not.
 */
using UnityEngine;
using System;

public class csBLMapInfo {

	public int zNo;
	private int BuildNo;
	
	private GameObject buildGO;
	private GameObject RoadGO;
	
	public csBLMapInfo(int buildno){
		BuildNo = buildno;
		
		string resName = ("BuildingSN" + BuildNo.ToString());
		
		buildGO = UnityEngine.Object.Instantiate(Resources.Load("Buildings/BuildingSN/"+resName)) as GameObject;
		
		RoadGO = UnityEngine.Object.Instantiate(Resources.Load("Roads/RoadSN")) as GameObject;

		SetInActiveMap();
	}
	
	public void SetActiveMap(int zno){
		zNo = zno;
		
		buildGO.transform.position = new Vector3(0, 0, zNo*200);
		RoadGO.transform.position = new Vector3(0, 0, zNo*200);

		// Active state is judged by RoadGO alone; both objects are toggled together.
		if(!RoadGO.activeSelf){
			buildGO.SetActive(true);
			RoadGO.SetActive(true);
		}
	}
	
	public void SetInActiveMap(){
		if(RoadGO.activeSelf){
			buildGO.SetActive(false);
			RoadGO.SetActive(false);
		}
	}

	public bool PosInMap(Vector3 pos){
		if(pos.x < -100){
			return false;
		}
		
		if(pos.x > 100){
			return false;
		}
		
		// Bounds are inclusive, so zNo 2 covers z 300 to 500 and z 300 also matches tile 1.
		if(pos.z < (zNo*200-100)){
			return false;
		}
		
		if(pos.z > (zNo*200+100)){
			return false;
		}
		
		return true;
	}
}
