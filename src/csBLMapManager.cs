/*
 * Keeps a pool of 20 map tiles, nine of them active in a row of z indices around this object's
 * position. InitStart builds the pool and places randomly chosen tiles at indices -4 to 4; Update
 * then finds which active tile holds the position and, when that index changes, shifts the row by
 * one tile: the trailing end tile goes back to the pool and a random pooled tile is placed one
 * past the leading end. CurActivedMaps stays sorted by zNo, which the end-tile lookups rely on.
 */
using UnityEngine;
using System;
using System.Collections;

public class csBLMapManager : MonoBehaviour {
	
	private int AllBuildCounts;
	private ArrayList AllBuildMaps;
	
	private ArrayList RemainMaps = new ArrayList();
	private ArrayList CurActivedMaps = new ArrayList();
	
	private Transform myTransform;
	private int prevMapzNo = 0;

	private csBLGlobal gValue;
	private csBLVehicleManager gVehicleManager;

	public int constMaxMapCount = 20;
	
	public bool Inited = false;

	// Use this for initialization
	void Start () {
	}
	
	public void InitStart(){
		gValue = transform.GetComponent<csBLGlobal>();
		gVehicleManager = transform.GetComponent<csBLVehicleManager>();

		constMaxMapCount = 20;

		// The count of buildings in the folder csBLMapInfo loads from sets how many variants are
		// used; zero assets makes the modulo below divide by zero.
		UnityEngine.Object[] infos = Resources.LoadAll("Buildings/BuildingSN");
		AllBuildCounts = infos.Length;
		
		for(int i=0; i<constMaxMapCount; i++){
			// Building numbers cycle from 1: with 3 assets the tiles get 1, 2, 3, 1, 2, and so on.
			int buildNo = i%AllBuildCounts+1;
			
			csBLMapInfo Map = new csBLMapInfo(buildNo);
			RemainMaps.Add(Map);
		}
		
		for(int i=-4; i<=4; i++){
			int remIndex = UnityEngine.Random.Range(0, RemainMaps.Count);
			CurActivedMaps.Add((csBLMapInfo)RemainMaps[remIndex]);
			RemainMaps.RemoveAt(remIndex);
		}
		
		CreateInitMapState();
		
		prevMapzNo = 0;
		myTransform = transform;
		
		Inited = true;
	}
	
	private void CreateInitMapState(){
		for(int i=0; i<CurActivedMaps.Count; i++){
			csBLMapInfo activedMap = (csBLMapInfo)CurActivedMaps[i];
			activedMap.SetActiveMap(i-4);
		}
	}

	void Update () {
		if(!Inited) return;

		// Outside every active tile this reads 0, which is then compared like any other index.
		int curMapzNo = GetCurMapzNo(myTransform.position);
		
		// Only one tile shifts per change, even when the index moves by more than one.
		if(prevMapzNo != curMapzNo){
			if(prevMapzNo < curMapzNo){
				CreateForwardMap();
			}else{
				CreateBackMap();
			}
			
			prevMapzNo = curMapzNo;
		}
	}
	
	private void CreateForwardMap(){
		
		csBLMapInfo lastMap = (csBLMapInfo)CurActivedMaps[CurActivedMaps.Count-1];
		int newMapzNo = lastMap.zNo;
		
		csBLMapInfo firstMap = (csBLMapInfo)CurActivedMaps[0];
		
		int remIndex = UnityEngine.Random.Range(0, RemainMaps.Count);
		csBLMapInfo removedMap = (csBLMapInfo)RemainMaps[remIndex];
		
		removedMap.SetActiveMap(newMapzNo+1);
		firstMap.SetInActiveMap();
		
		// Both lists keep their sizes, nine active and eleven pooled; the random pick is read
		// before either list changes.
		CurActivedMaps.RemoveAt(0);
		RemainMaps.RemoveAt(remIndex);
		
		CurActivedMaps.Add(removedMap);
		RemainMaps.Add(firstMap);
	}

	private void CreateBackMap(){
		
		csBLMapInfo firstMap = (csBLMapInfo)CurActivedMaps[0];
		int newMapzNo = firstMap.zNo;
		
		csBLMapInfo lastMap = (csBLMapInfo)CurActivedMaps[CurActivedMaps.Count-1];
		
		int remIndex = UnityEngine.Random.Range(0, RemainMaps.Count);
		csBLMapInfo removedMap = (csBLMapInfo)RemainMaps[remIndex];
		
		removedMap.SetActiveMap(newMapzNo-1);
		lastMap.SetInActiveMap();
		
		CurActivedMaps.RemoveAt(CurActivedMaps.Count-1);
		RemainMaps.RemoveAt(remIndex);
		
		CurActivedMaps.Insert(0, removedMap);
		RemainMaps.Add(lastMap);
	}
	
	private int GetCurMapzNo(Vector3 pos){
		for(int i=0; i<CurActivedMaps.Count; i++){
			csBLMapInfo CurMap = (csBLMapInfo)CurActivedMaps[i];
			
			if(CurMap.PosInMap(pos)){
				return CurMap.zNo;
			}			
		}
		
		return 0;
	}
}
