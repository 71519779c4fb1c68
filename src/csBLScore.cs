/*
 * Scores the player's run and charges damage for leaving the road or hitting things. InitStart
 * must be called before Update does anything. Each frame, Update adds distance to csBLGlobal only
 * while all four wheels touch "ROADR" ground, then recomputes the average speed and the result
 * score. Leaving the ±10 m strip, or a collision outside the cooldown, lowers health through both
 * csBloodController and csBLGlobal and resets user data.
 */
using UnityEngine;
using System.Collections;

public class csBLScore : MonoBehaviour {
	public csBLGlobal		gValue;
	public csBloodController gBlood;
	public	float			curSpeed_s = 0.0f;
	public	bool			Inited = false;
		
	Transform	myTransform;
	public	ArrayList		TargetCosList = new ArrayList();

	public	int				CollisionCount = 0;
	public	float			UnGroundW = 1000.0f;
	float					startingtime = 0.0f;
	bool					LevelStarted = false; 
	float					collingtime = 0.0f;
	string					lastCollName = string.Empty;
	/// <summary>
	/// This is the cooldown after any counted collision, during which further hits are ignored.
	/// </summary>
	float					constMaxCollingTime = 1.0f;

	// Use this for initialization
	void Start () {
	}
	
	public	void	InitStart(){
		myTransform = transform;
		gValue = GetComponent<csBLGlobal>();
		gBlood = GetComponent<csBloodController>();
		collingtime = 0.0f;
		lastCollName = string.Empty;
		Inited = true;
	}
	
	public	void	InitRecordStart(){
	}
	
	// Update is called once per frame
	void Update () {
		if(!Inited){
			return;
		}
		startingtime += Time.deltaTime;
		// Scoring, time and the cooldown stay frozen for the first second after InitStart.
		// LevelStarted then stays true.
		if(startingtime > 1.0f){
			startingtime = 0.0f;
			LevelStarted = true;
		}
		if(!LevelStarted){
			return;
		}

		gValue.AllTime += Time.deltaTime;
		collingtime -= Time.deltaTime;
		// When the cooldown runs out, the remembered tag is also forgotten, so the same obstacle
		// can count again.
		if(collingtime < 0){
			lastCollName = string.Empty;
			collingtime = 0.0f;
		}

		curSpeed_s = gValue.curSpeed_s;
		
		RoadRunningScore(Time.deltaTime); 
		
		// Leaving the strip between -10 and 10 on x costs 1 health and respawns the main bus.
		if(myTransform.position.x < -10.0f || myTransform.position.x > 10.0f){
			gBlood.HealthDown();
			gValue.DownHealth(1.0f);
			gValue.ResetUserData();
			gValue.SpawnMainBus();
		}
		
	}
	
	public	void	RoadRunningScore(float movedtime)
	{
		bool	fTmp = false;
		fTmp = gValue.groundedFL || gValue.groundedFR || gValue.groundedBL || gValue.groundedBR;
		fTmp = !fTmp;
		
		// This is true only when every wheel is grounded and its ground type is "ROADR". One wheel
		// in the air or off the road stops distance gain for that frame.
		bool	fFullRoad = true;
		if(gValue.groundedFL){
			if(gValue.groundtypeFL != "ROADR")
				fFullRoad = false;
		}
		else{
			fFullRoad = false;
		}
		
		if(gValue.groundedFR){
			if(gValue.groundtypeFR != "ROADR")
				fFullRoad = false;
		}
		else{
			fFullRoad = false;
		}
		
		if(gValue.groundedBL){
			if(gValue.groundtypeBL != "ROADR")
				fFullRoad = false;
		}
		else{
			fFullRoad = false;
		}
		
		if(gValue.groundedBR){
			if(gValue.groundtypeBR != "ROADR")
				fFullRoad = false;
		}
		else{
			fFullRoad = false;
		}
		
		
		if(fFullRoad){
			gValue.fScoreUp = true;
			gValue.AllDist += curSpeed_s*Time.deltaTime;
		}
		else{
			gValue.fScoreUp = false;
		}
		
		// This is the average speed in km/h, from metres and seconds: 2000 m over 100 s gives 72.
		gValue.ScoreSpeed = gValue.AllDist/gValue.AllTime*3.6f;
		// Kilometres are scaled by average speed over 180 and by licence plus one. With 2000 m, 72
		// km/h and licence 0, that is 2 × 0.4 × 1 = 0.8.
		gValue.ResultScore = gValue.AllDist*0.001f*(gValue.ScoreSpeed/180.0f)*(gValue.UserData.Licence+1);
		// Odd bus types multiply the score by 1 + constBusWeight, while even types add nothing.
		gValue.ResultScore += gValue.ResultScore * (gValue.UserData.BusType%2) * gValue.constBusWeight;
		
	}
	
	void	OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "SIDEWALL"){
			// A hit is skipped if it repeats the still-remembered last tag or the cooldown is
			// running.
			if(lastCollName == "SIDEWALL")
				return;
			if(collingtime > 0.0f)
				return;
			lastCollName = "SIDEWALL";
			collingtime = constMaxCollingTime;
			gBlood.HealthDown();
			gValue.SndCrashGO.audio.Play();
			gValue.DownHealth(curSpeed_s*gValue.constCollW);
			gValue.ResetUserData();
		}
		else if(collision.gameObject.tag == "BackCar"){
			if(lastCollName == "BackCar")
				return;
			if(collingtime > 0.0f)
				return;
			collingtime = constMaxCollingTime;
			lastCollName = "BackCar";
			gValue.SndCrashGO.audio.Play();
			gValue.DownHealth(curSpeed_s*gValue.constCollW);			
			gBlood.HealthDown();
			gValue.ResetUserData();
		}
		else if(collision.gameObject.tag == "BackBus"){
			if(lastCollName == "BackBus")
				return;
			if(collingtime > 0.0f)
				return;
			collingtime = constMaxCollingTime;
			lastCollName = "BackBus";
			gValue.SndCrashGO.audio.Play();
			gValue.DownHealth(curSpeed_s*gValue.constCollW);			
			gBlood.HealthDown();
			gValue.ResetUserData();
		}
		else if(collision.gameObject.tag == "ParkBus"){
			if(lastCollName == "ParkBus")
				return;
			if(collingtime > 0.0f)
				return;
			collingtime = constMaxCollingTime;
			lastCollName = "ParkBus";
			gBlood.HealthDown();
			gValue.SndCrashGO.audio.Play();
			// Parked buses and side bars cost four times the normal speed-based damage.
			gValue.DownHealth(curSpeed_s*gValue.constCollW*4);
			gValue.ResetUserData();
		}
		else if(collision.gameObject.tag == "SIDEBAR"){
			if(lastCollName == "SIDEBAR")
				return;
			if(collingtime > 0.0f)
				return;
			collingtime = constMaxCollingTime;
			lastCollName = "SIDEBAR";
			gBlood.HealthDown();
			gValue.DownHealth(curSpeed_s*gValue.constCollW*4);
			gValue.ResetUserData();
		}
	}
	
}
