/*
 * Scores one bus driving level on csGlobal. While the level runs, Update follows an ordered list
 * of waypoints, builds a per-wheel road score from the surface under each wheel, times the road
 * and parking phases, and charges health for hard braking, leaving the ground, rolling over and
 * crashes. CalcScore then turns those totals into road, parking and bonus scores and ends the
 * level as a success, a failure or an accident. InitTargetCosList must fill the waypoint list
 * before InitStart, because InitStart indexes its first entry.
 */
using UnityEngine;
using System.Collections;

public class csScore : MonoBehaviour {
	public csGlobal gValue;
	public csBloodController gBlood;
	public GameObject goBonousMark; // 보너스 가이드 오브젝트...
	/// <summary>
	/// Waypoint positions in driving order, built by InitTargetCosList. Once curTargetNum passes
	/// the last index, the bus counts as being in the parking phase.
	/// </summary>
	public ArrayList TargetCosList = new ArrayList();
	
	public float curSpeed_s;
	/// <summary>
	/// Charged per second to each wheel that is off the ground. At 0.02 s per frame, each airborne
	/// wheel loses 20 points a frame.
	/// </summary>
	public float UnGroundW = 1000; // 지면에 없을때 벌점
	/// <summary>
	/// Planar distance to the current waypoint from the previous frame, used to tell whether the
	/// bus is closing in.
	/// </summary>
	public float prevToTargetDist;
	/// <summary>
	/// False when the distance to the waypoint grew by more than 0.1 since the last frame. In live
	/// play this decides the sign of road-surface gains.
	/// </summary>
	public bool VehicleDirect = true;
	public bool Inited;
	
	private Transform myTransform;
	public int CollisionCount;
	/// <summary>
	/// Stays -1 until InitStart; live scoring in RoadRunningScore returns early while it is
	/// negative.
	/// </summary>
	public int curTargetNum = -1;
	/// <summary>
	/// Running sum of braking over consecutive hard-braking frames. The first frame under the
	/// threshold resets it to zero.
	/// </summary>
	public float HardBraking;
	public float curBraking;
	/// <summary>
	/// A waypoint counts as reached within this planar distance.
	/// </summary>
	public float ConstNeartTargetDist = 10;
	/// <summary>
	/// Cleared by off-road driving, airborne wheels, long hard braking, rollover and any live
	/// crash. While false, CalcRoadScore and CalcParkScore skip their bonus parts.
	/// </summary>
	public bool fBonousEnable = true;
	
	private string lastCollName=string.Empty;
	/// <summary>
	/// Crash cooldown in seconds. Update counts it down, and once it goes below zero clears
	/// lastCollName too, so a crash within about one second of the last handled one is ignored.
	/// </summary>
	private float collingtime;
	private float constMaxCollingTime = 1.0f;
	
	/// <summary>
	/// Update does nothing while this is true; InitStart and InitRecordStart clear it.
	/// </summary>
	public bool fStopScore;
	
	// 차량 바퀴에 Particle 키기...
	public GameObject FLPart;
	public GameObject FRPart;
	public GameObject BLPart;
	public GameObject BRPart;
	/// <summary>
	/// In replay, when true, collisions still set the cooldown but play no effect or sound.
	/// </summary>
	public bool fSoundOff;
	
	private void Start() {
		// Each object tagged WLPART holds four wheel particle children, which start hidden; with
		// several such objects the fields end up pointing at the last one's children.
		GameObject[] go = GameObject.FindGameObjectsWithTag("WLPART");
		foreach( var part in go ) {
			FLPart = part.transform.FindChild("FLParticle").gameObject;
			FRPart = part.transform.FindChild("FRParticle").gameObject;
			BLPart = part.transform.FindChild("BLParticle").gameObject;
			BRPart = part.transform.FindChild("BRParticle").gameObject;
			FLPart.SetActive(false);
			FRPart.SetActive(false);
			BLPart.SetActive(false);
			BRPart.SetActive(false);
		}
	}

	/// <summary>
	/// Prepares a live run: it finds the bonus marker and the sibling components, resets the flags
	/// and cooldown, and points tracking at waypoint 0. Inited is set last, and Update scores
	/// nothing until it is true.
	/// </summary>
	public void InitStart() {
		GameObject[] go = GameObject.FindGameObjectsWithTag("BonousMark");
		if( go.Length > 0 ) {
			goBonousMark= go[0];
		}
		myTransform = this.transform;
		gValue = this.GetComponent<csGlobal>();
		gBlood = this.GetComponent<csBloodController>();
		fBonousEnable=true;
		fStopScore = false;
		curTargetNum = 0;
		// Seeding the previous distance keeps the first frame's direction test from comparing
		// against zero.
		prevToTargetDist = GetDistance(this.transform.position,(Vector3)TargetCosList[curTargetNum]);
		collingtime=0;
		lastCollName=string.Empty;
		Inited = true;
		fSoundOff = false;
	}
	
	/// <summary>
	/// Restarts waypoint tracking for a replay. Component references, the cooldown and Inited all
	/// come from an earlier InitStart.
	/// </summary>
	public void InitRecordStart() {
		fBonousEnable=true;
		curTargetNum = 0;
		prevToTargetDist = GetDistance(this.transform.position,(Vector3)TargetCosList[curTargetNum]);
		fStopScore = false;
	}

	private void Update() {
		if( !Inited ) return;
		if( fStopScore ) return;
		collingtime -= Time.deltaTime;
		if( collingtime < 0 ) {
			lastCollName = string.Empty;
			collingtime = 0;
		}
				
		// In replay the wheel particles are forced off each frame, and braking only drives the
		// gBlood display: no health loss, no save and no loss of the bonus.
		if( gValue.fRecordView ) {
			FLPart.SetActive(false);
			FRPart.SetActive(false);
			BLPart.SetActive(false);
			BRPart.SetActive(false);
			curSpeed_s = gValue.curSpeed_s;
			RoadRunningScore(Time.deltaTime);
			
			// Since deltaTime appears on both sides, a frame counts as hard braking when
			// Brake*speed*constBrakeW exceeds 0.03; for example Brake 1, speed 10 and weight 0.01
			// give 0.1.
			curBraking=gValue.Brake*curSpeed_s*Time.deltaTime*gValue.constBrakeW;
			if( curBraking > 0.03f*Time.deltaTime ) {
				HardBraking+=curBraking;
				if( HardBraking>gValue.constMaxHardBraking ) {
					gBlood.SmallHealthDown();
				}
			} else {
				HardBraking=0;
			}
		} else {
			curSpeed_s = gValue.curSpeed_s;	
			RoadRunningScore(Time.deltaTime);
			
			// RoadRunningScore has already moved the waypoint index this frame. Time counts toward
			// parking after the last waypoint, toward the road from waypoint 1 on, and not at all
			// before the first waypoint is reached.
			if( curTargetNum > TargetCosList.Count-1 ) {
				gValue.ParkingTime += Time.deltaTime;
			} else if( curTargetNum > 0 ) {
				gValue.RoadingTime += Time.deltaTime;
			}
			curBraking=gValue.Brake*gValue.curSpeed_s*Time.deltaTime*gValue.constBrakeW;
			if( curBraking > 0.03f*Time.deltaTime ) {
				// In live play every hard-braking frame costs health. Once the sum passes
				// constMaxHardBraking, each further such frame also saves data and drops the
				// bonus.
				gValue.HealthDown(curBraking);
				HardBraking+=curBraking;
				if( HardBraking>gValue.constMaxHardBraking ) {
					gValue.SaveData();
 					gBlood.SmallHealthDown();
					goBonousMark.SetActive(false);
					fBonousEnable=false;
				}
			} else {
				HardBraking =0;
			}
			
			bool fGrounded = gValue.groundedFL || gValue.groundedFR || gValue.groundedBL || gValue.groundedBR;
			// While no wheel touches the ground, that is while the bus is airborne, a roll beyond
			// 45 degrees either way (the angle reads 0 to 360) ends in zero health.
			if( !fGrounded ) {
				if( transform.eulerAngles.z > 45.0f && transform.eulerAngles.z < 315.0f ) {
					gValue.UserData.Health=0;
					goBonousMark.SetActive(false);
					fBonousEnable=false;
				}
			}
		}
	}
	
	/// <summary>
	/// An accident hands straight off to FinishedAccidentLevel. Otherwise the road score is
	/// computed, then the park score. The marker flashes if either bonus is positive, and
	/// LevelScore adds all four parts. Success needs both the road and park scores above zero.
	/// </summary>
	public void CalcScore() {
		if( !gValue.NoAccident() ) {
 			goBonousMark.SetActive(false);
			gValue.FinishedAccidentLevel();
			return;
		}
		CalcRoadScore();
		CalcParkScore();
		if( gValue.RoadBonousScore > 0 || gValue.ParkBonousScore > 0) {
			goBonousMark.GetComponent<csBonousFlash>().SetStopAndFlash();
		} else {
			goBonousMark.SetActive(false);
		}
		gValue.LevelScore = gValue.RoadScore+gValue.RoadBonousScore+gValue.ParkScore+gValue.ParkBonousScore;
		if( gValue.RoadScore > 0.0f && gValue.ParkScore > 0.0f ) {
			gValue.FinishedSuccessLevel();
		} else {
			gValue.FinishedFailedLevel();
		}
	}
	
	public void CalcRoadScore() {
		// A road phase of one second or less skips every road calculation, including the bonus.
		if( gValue.RoadingTime  <= 1.0f)	return; // 못간거구나
		// The normaliser matches the per-wheel floors set in RoadRunningScore. With constMapCount1
		// 5, catch-up distance 10 and 4 vehicles, a = 2000 + (1000-40)*2 = 3920.
		float a = gValue.constMapCount1*200*2;
		a += (gValue.constMapCount1*200 - gValue.constMaxNormalCatchUpDist*gValue.constMaxVehicleCount) * 2; 
		// The wheel total over a, times the maximum, is scaled by limit/time. A wheel total of
		// 3920 driven in 30 s against a 60 s limit gives twice constMaxRoadScore.
		gValue.RoadScore = (gValue.WLFL_Score+gValue.WLFR_Score+gValue.WLBL_Score+gValue.WLBR_Score)/a*gValue.constMaxRoadScore*(gValue.constLevelRoadingLimitTime[gValue.GameLevel]/gValue.RoadingTime);
		// 버스 14인승 보정
		if( gValue.UserData.BusType==1 ) {
			// Bus type 1 multiplies the score by 1+constBusWeight.
			gValue.RoadScore = gValue.RoadScore + gValue.RoadScore*gValue.constBusWeight*gValue.UserData.BusType;
		}
		
		/// 보너스
		if( !fBonousEnable ) return;
		gValue.RoadBonousScore = 0;
		double wscore = gValue.WLFL_Score+gValue.WLFR_Score+gValue.WLBL_Score+gValue.WLBR_Score;
		// The bonus needs the road finished within the limit and a wheel total of at least 90% of
		// a; with a = 3920 that means 3528. Only the two left wheels feed it, over a normaliser
		// built with constMinCatchUpDist.
		if( gValue.RoadingTime <= gValue.constLevelRoadingLimitTime[gValue.GameLevel] && wscore >= a*0.9 ) { // 시간내 도착하고 가이드라인만 밟음...
			float bos = (gValue.constMapCount1*200 - gValue.constMinCatchUpDist*gValue.constMaxVehicleCount) * 2; 
			gValue.RoadBonousScore = (gValue.WLFL_Score+gValue.WLBL_Score)/bos*gValue.constMaxRoadBonousScore;
		}
		// 버스 14인승 보정
		if( gValue.UserData.BusType==1 ) {
			gValue.RoadBonousScore = gValue.RoadBonousScore + gValue.RoadBonousScore*gValue.constBusWeight*gValue.UserData.BusType;
		}
	}
	
	public void CalcParkScore() {
		// A parking phase of one second or less skips the whole parking calculation.
		if( gValue.ParkingTime <= 1.0f )	return; // 못간거구나
		bool fParking = true;
		float parkdist =0;
		//주차 체크하기...
		GameObject goCalc = (GameObject)Instantiate( Resources.Load("Parkset/ParkCalcData"), new Vector3(0,0,0), Quaternion.identity);
		Transform trCalc = goCalc.transform;
		trCalc.position = gValue.MainParkPos.position;
		trCalc.eulerAngles = gValue.MainParkPos.eulerAngles;
		Transform trTarget00 = trCalc.FindChild("Target0");
		Transform trTarget01 = trCalc.FindChild("Target1");
		Transform trTarget02 = trCalc.FindChild("Target2");
		Transform trTarget03 = trCalc.FindChild("Target3");
		Transform trTarget04 = trCalc.FindChild("Target4");
		
		trTarget00.position=myTransform.position;
		trTarget00.eulerAngles=myTransform.eulerAngles;
		
		trTarget01.position=myTransform.FindChild("FLPos").position;
		trTarget02.position=myTransform.FindChild("FRPos").position;
		trTarget03.position=myTransform.FindChild("BLPos").position;
		trTarget04.position=myTransform.FindChild("BRPos").position;
		
		trCalc.position=new Vector3(0,0,0);
		trCalc.eulerAngles=new Vector3(0,0,0);
		
		// Parked means every wheel lies within ±2 across and ±6 along the spot, and the heading is
		// within 45° of the spot's forward.
		if( trTarget01.position.x < -2.0f || trTarget01.position.x > 2.0f ||
			trTarget01.position.z < -6.0f || trTarget01.position.z > 6.0f ) fParking=false;
		if( trTarget02.position.x < -2.0f || trTarget02.position.x > 2.0f ||
			trTarget02.position.z < -6.0f || trTarget02.position.z > 6.0f ) fParking=false;
		if( trTarget03.position.x < -2.0f || trTarget03.position.x > 2.0f ||
			trTarget03.position.z < -6.0f || trTarget03.position.z > 6.0f ) fParking=false;
		if( trTarget04.position.x < -2.0f || trTarget04.position.x > 2.0f ||
			trTarget04.position.z < -6.0f || trTarget04.position.z > 6.0f ) fParking=false;
		
		if( Vector3.Angle(trCalc.forward,trTarget00.forward) > 45 ) fParking=false;
		if( fParking ) {
			// Finishing quicker than the limit raises the score above the maximum: a 30 s limit
			// done in 40 s gives 0.75 of constMaxParkScore.
			gValue.ParkScore = gValue.constMaxParkScore*(gValue.constLevelParkingLimitTime[gValue.GameLevel]/gValue.ParkingTime);
		}
		// 버스 28인승 보정...
		if( gValue.UserData.BusType==2) {
			// Bus type 2 multiplies the score by 1+2*constBusWeight.
			gValue.ParkScore= gValue.ParkScore + gValue.ParkScore * gValue.constBusWeight*gValue.UserData.BusType;
		}
		
		/// 보너스
		if( !fBonousEnable ) { Destroy(goCalc); return; }
		if( fParking && gValue.ParkingTime <= gValue.constLevelParkingLimitTime[gValue.GameLevel] ) { // 시간내 마치고 완전히 주차함...
			// With the parent at the origin, this is the planar offset of the bus centre from the
			// spot centre.
			parkdist = GetDistance(trCalc.position,trTarget00.position);					
			float parkangle = Vector3.Angle(trCalc.forward,trTarget00.forward);

			if( parkdist <= gValue.constMaxParkBonousDist ) {
				// Each half of the bonus falls off linearly. A distance of 0.5 against a maximum
				// of 2 earns 0.75 of the distance half.
				gValue.ParkBonousScore = (gValue.constMaxParkBonousScore/2)*((gValue.constMaxParkBonousDist-parkdist)/gValue.constMaxParkBonousDist);
			}
			if( parkangle < gValue.constMaxParkBonousAngle ) {
				gValue.ParkBonousScore += (gValue.constMaxParkBonousScore/2)*((gValue.constMaxParkBonousAngle-parkangle)/gValue.constMaxParkBonousAngle);
			}
			
		}
		// 버스 28인승 보정...
		if( gValue.UserData.BusType==2) {
			gValue.ParkBonousScore= gValue.ParkBonousScore + gValue.ParkBonousScore * gValue.constBusWeight*gValue.UserData.BusType;
		}
		Destroy(goCalc);
	}
	
	// 도로 주행 점수 계산....
	public void RoadRunningScore( float movedtime ) {
		// Moves waypoint tracking forward, then checks the surface under each wheel. In replay the
		// checks only drive gBlood warnings; live play also changes the per-wheel scores and the
		// bonus.
		if( gValue.fRecordView ) { // 리플레이 일때..
			// Once every waypoint is reached there is nothing left to track.
			if( curTargetNum >= TargetCosList.Count ) return;

	   		float TargetCosT = GetDistance(this.transform.position,(Vector3)TargetCosList[curTargetNum]);
    		// Reaching a waypoint moves on to the next one and sets the previous distance equal to
    		// the new distance, so the direction test cannot misfire on the switch. Passing the
    		// last waypoint ends the frame here.
    		if( TargetCosT < ConstNeartTargetDist ) {
    		    prevToTargetDist=0;
    		    curTargetNum++;
				if( curTargetNum > TargetCosList.Count-1) {
					prevToTargetDist = 0;
					return;
				}
				TargetCosT = prevToTargetDist = GetDistance(this.transform.position, (Vector3)TargetCosList[curTargetNum] );
    		}
			// The 0.1 slack keeps small jitter from reading as driving away.
			if( TargetCosT > prevToTargetDist+0.1f) {
				VehicleDirect = false;
			} else VehicleDirect = true;

			prevToTargetDist=TargetCosT;

			// Surfaces are not checked until the first waypoint has been reached.
			if( curTargetNum < 1 ) return;

			string groundtag;
			if( gValue.groundedFL ) {
				groundtag = gValue.groundtypeFL;
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					break;
				case "ROADL":
				case "ParkGround":
					break;
				case "GROUND":
					gBlood.Dangerous();
					break;
				case "SIDEBAR":
					gBlood.Dangerous();
					break;
				}
			} else if( curTargetNum > 0 ) {
				goBonousMark.SetActive(false);
				gBlood.Dangerous();
			}
			if( gValue.groundedFR ) {
				groundtag = gValue.groundtypeFR;
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					break;
				case "ROADL":
					break;
				case "ParkGround":
					break;
				case "GROUND":
					gBlood.Dangerous();
					break;
				case "SIDEBAR":
					gBlood.Dangerous();
					break;
				}
			} else if( curTargetNum > 0 ) {
				gBlood.Dangerous();
			}
			if( gValue.groundedBL ) {
				groundtag = gValue.groundtypeBL;
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					break;
				case "ROADL":
				case "ParkGround":
					break;
				case "GROUND":
					gBlood.Dangerous();
					break;
				case "SIDEBAR":
					gBlood.Dangerous();
					break;
				}
			} else if( curTargetNum > 0 ) {
				gBlood.Dangerous();
			}
			if( gValue.groundedBR ) {
				groundtag = gValue.groundtypeBR;
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					break;
				case "ROADL":
					break;
				case "PARKGROUND":
					break;
				case "GROUND":
					gBlood.Dangerous();
					break;
				case "SIDEBAR":
					gBlood.Dangerous();
					break;
				}
			} else if( curTargetNum > 0 )  {
				gBlood.FullDangerous();
			}
		} else {
			if( curTargetNum < 0 ) return;
			if( curTargetNum >= TargetCosList.Count ) return;
	   		float TargetCosT = GetDistance(this.transform.position,(Vector3)TargetCosList[curTargetNum]);
    		if( TargetCosT < ConstNeartTargetDist ) {
    		    prevToTargetDist=0;
    		    curTargetNum++;
				if( curTargetNum > TargetCosList.Count-1) {
					prevToTargetDist = 0;
					return;
				}
				TargetCosT = prevToTargetDist = GetDistance(this.transform.position, (Vector3)TargetCosList[curTargetNum] );
    		}
			if( TargetCosT > prevToTargetDist+0.1f) {
				VehicleDirect = false;
			} else VehicleDirect = true;

			prevToTargetDist=TargetCosT;
			// Surface gain is ±speed*deltaTime: at 10 units/s and 0.02 s a frame, each scoring
			// wheel gains 0.2, or loses 0.2 when moving away from the waypoint.
			int upstep = VehicleDirect ? 1 : -1;

			if( curTargetNum < 1 ) return;

			string groundtag;
			if( gValue.groundedFL ) {
				groundtag = gValue.groundtypeFL;
				// ROADR and ROADCENTER earn points. GROUND costs speed*deltaTime and SIDEBAR twice
				// that, and both drop the bonus. ROADL is neutral for left wheels but drops the
				// bonus for right wheels, and tags not listed change nothing.
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					gValue.WLFL_Score+= upstep*curSpeed_s*Time.deltaTime;
					break;
				case "ROADL":
				case "ParkGround":
					break;
				case "GROUND":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLFL_Score-= curSpeed_s*Time.deltaTime;
					break;
				case "SIDEBAR":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLFL_Score-= curSpeed_s*Time.deltaTime*2.0f;
					break;
				}
				
				// Wheel particles show only on scoring surfaces above speed 1.
				if( groundtag == "ROADR" || groundtag == "ROADCENTER") {
					if( gValue.curSpeed_s > 1.0f ) {
						if( !FLPart.activeSelf) FLPart.SetActive(true);
					} else {
						if(FLPart.activeSelf) FLPart.SetActive(false);
					}
				} else {
					if( FLPart.activeSelf) FLPart.SetActive(false);
				}
			} else {
				// An airborne wheel costs UnGroundW per second whatever the speed, and it drops
				// the bonus.
				if( curTargetNum > 0 ) {
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.FullDangerous();
					gValue.WLFL_Score-= UnGroundW*Time.deltaTime;
				}
				if( FLPart.activeSelf) FLPart.SetActive(false);
			}
			if( gValue.groundedFR ) {
				groundtag = gValue.groundtypeFR;
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					gValue.WLFR_Score+= upstep*curSpeed_s*Time.deltaTime;
					break;
				case "ROADL":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					break;
				case "ParkGround":
					break;
				case "GROUND":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLFR_Score-= curSpeed_s*Time.deltaTime;
					break;
				case "SIDEBAR":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLFR_Score-= curSpeed_s*Time.deltaTime*2.0f;
					break;
				}
				if( groundtag == "ROADR" || groundtag == "ROADCENTER") {
					if( gValue.curSpeed_s > 1.0f ) {
						if( !FRPart.activeSelf) FRPart.SetActive(true);
					} else {
						if(FRPart.activeSelf) FRPart.SetActive(false);
					}
				} else {
					if( FRPart.activeSelf) FRPart.SetActive(false);
				}
			} else {
				if( curTargetNum > 0 ) {
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.FullDangerous();
					gValue.WLFR_Score-= UnGroundW*Time.deltaTime;
				}
				if( FRPart.activeSelf) FRPart.SetActive(false);
			}
			if( gValue.groundedBL ) {
				groundtag = gValue.groundtypeBL;
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					gValue.WLBL_Score+= upstep*curSpeed_s*Time.deltaTime;
					break;
				case "ROADL":
				case "ParkGround":
					break;
				case "GROUND":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLBL_Score-= curSpeed_s*Time.deltaTime;
					break;
				case "SIDEBAR":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLBL_Score-= curSpeed_s*Time.deltaTime*2.0f;
					break;
				}
				if( groundtag == "ROADR" || groundtag == "ROADCENTER") {
					if( gValue.curSpeed_s > 1.0f ) {
						if( !BLPart.activeSelf) BLPart.SetActive(true);
					} else {
						if(BLPart.activeSelf) BLPart.SetActive(false);
					}
				} else {
					if( BLPart.activeSelf) BLPart.SetActive(false);
				}
			} else {
				if( curTargetNum > 0 ) {
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.FullDangerous();
					gValue.WLBL_Score-= UnGroundW*Time.deltaTime;
				}
				if( BLPart.activeSelf) BLPart.SetActive(false);
			}
			if( gValue.groundedBR ) {
				groundtag = gValue.groundtypeBR;
				switch( groundtag ) {
				case "ROADR":
				case "ROADCENTER":
					gValue.WLBR_Score+= upstep*curSpeed_s*Time.deltaTime;
					break;
				case "ROADL":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					break;
				case "PARKGROUND":
					break;
				case "GROUND":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLBR_Score-= curSpeed_s*Time.deltaTime;
					break;
				case "SIDEBAR":
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.Dangerous();
					gValue.WLBR_Score-= curSpeed_s*Time.deltaTime*2.0f;
					break;
				}
				if( groundtag == "ROADR" || groundtag == "ROADCENTER") {
					if( gValue.curSpeed_s > 1.0f ) {
						if( !BRPart.activeSelf) BRPart.SetActive(true);
					} else {
						if(BRPart.activeSelf) BRPart.SetActive(false);
					}
				} else {
					if( BRPart.activeSelf) BRPart.SetActive(false);
				}
			} else {
				if( curTargetNum > 0 ) {
					goBonousMark.SetActive(false);
					fBonousEnable=false;
					gBlood.FullDangerous();
					gValue.WLBR_Score-= UnGroundW*Time.deltaTime;
				}
				if( BRPart.activeSelf) BRPart.SetActive(false);
			}
			
			// Floors keep a bad stretch from sinking the totals without limit. With constMapCount1
			// 5, catch-up distance 10 and 4 vehicles, the left wheels stop at -960 and the right
			// wheels at -1000.
			float minscore = -(gValue.constMapCount1*200 - gValue.constMaxNormalCatchUpDist*gValue.constMaxVehicleCount); 
			float maxscore = -(gValue.constMapCount1*200);
			if( gValue.WLFL_Score < minscore ) gValue.WLFL_Score = minscore;
			if( gValue.WLBL_Score < minscore ) gValue.WLBL_Score = minscore;
			if( gValue.WLFR_Score < maxscore ) gValue.WLFR_Score = maxscore;
			if( gValue.WLBR_Score < maxscore ) gValue.WLBR_Score = maxscore;
		}
	}
	// 로드 경로 지정하기...
	public void InitTargetCosList() {
		// Orders waypoints by the truncated localScale.z of each tagged object: pass i collects
		// the objects whose value is i. Values that are negative or not below the object count are
		// dropped, and duplicates are all added in find order.
		TargetCosList.Clear();
		GameObject[] gp = GameObject.FindGameObjectsWithTag("MainVehiclePos");
		for(int i=0; i<gp.Length;i++) {
			foreach( var go in gp ) {
				int stepnum = (int)go.transform.localScale.z;
				if( stepnum == i ) {
					Vector3 target =  go.transform.position;
					TargetCosList.Add(target);
				}
			}
		}
	}

	float GetDistance( Vector3 start, Vector3 end ) {
		// Height is ignored, so from (0,5,0) to (3,0,4) the distance is 5.
		return Mathf.Sqrt((start.x-end.x)*(start.x-end.x)+(start.z-end.z)*(start.z-end.z));
	}
	
	//충돌 처리 함수
	private void OnCollisionEnter(Collision collision) {
		// 충돌처리시 모든 판테서 콜라이더가 한번에 들어온다~~~~
		if( gValue.fRecordView == false ) {
			// In live play each tag is handled once per cooldown. Wall and parked-bus crashes cost
			// health scaled by speed, four times as much for a parked bus. A crash into a car or
			// bus whose damage exceeds constAccidentCause adds a black mark; a lighter one only
			// shows the health effect. Every handled crash drops the bonus and saves data.
			if( collision.gameObject.tag == "SIDEWALL") {
				if( lastCollName == "SIDEWALL" ) return;
				if( collingtime > 0 ) return;
				lastCollName="SIDEWALL";
				collingtime=constMaxCollingTime;
				fBonousEnable=false;
				goBonousMark.SetActive(false); 
				gBlood.HealthDown();
				gValue.PlayCrashSound();
				gValue.HealthDown(curSpeed_s*gValue.constCollW);
				gValue.SaveData();
			} else if( collision.gameObject.tag == "BackCar") {
				if( lastCollName == "BackCar" ) return;
				if( collingtime > 0 ) return;
				collingtime=constMaxCollingTime;
				lastCollName="BackCar";			
				fBonousEnable=false;
				goBonousMark.SetActive(false);
				gValue.PlayCrashSound();
				float len = curSpeed_s*gValue.constCollW;
				gValue.HealthDown(len);
				if( len > gValue.constAccidentCause ) {
					gBlood.BlackMarkUp();
					gValue.UserData.BlackMarks+=1;
				} else {
					gBlood.HealthDown();
				}
				gValue.SaveData();
			} else if( collision.gameObject.tag == "BackBus") {
				if( lastCollName == "BackBus" ) return;
				if( collingtime > 0 ) return;
				collingtime=constMaxCollingTime;
				lastCollName="BackBus";
				fBonousEnable=false;
				goBonousMark.SetActive(false);
				gValue.PlayCrashSound();
				float len = curSpeed_s*gValue.constCollW;
				gValue.HealthDown(len);
				if( len > gValue.constAccidentCause ) {
					gBlood.BlackMarkUp();
					gValue.UserData.BlackMarks+=1;
				} else {
					gBlood.HealthDown();
				}
				gValue.SaveData();
			} else if( collision.gameObject.tag == "ParkBus") {
				if( lastCollName == "ParkBus" ) return;
				if( collingtime > 0 ) return;
				collingtime=constMaxCollingTime;
				lastCollName="ParkBus";
				fBonousEnable=false;
				goBonousMark.SetActive(false);
				gBlood.HealthDown();
				gValue.PlayCrashSound();
				gValue.HealthDown(curSpeed_s*gValue.constCollW*4.0f);
				gValue.SaveData();
			}
		} else {
			// Replay crashes change no health, score or save data. They only play effects and
			// sound, unless fSoundOff suppresses even those, and the cooldown still updates.
			if( collision.gameObject.tag == "SIDEWALL") {
				if( lastCollName == "SIDEWALL" ) return;
				if( collingtime > 0 ) return;
				collingtime=constMaxCollingTime;
				lastCollName="SIDEWALL";
				if( fSoundOff ) {
				} else {
					gBlood.HealthDown();
					gValue.PlayCrashSound();
				}
			} else if( collision.gameObject.tag == "BackCar") {
				if( lastCollName == "BackCar" ) return;
				if( collingtime > 0 ) return;
				collingtime=constMaxCollingTime;
				lastCollName="BackCar";			
				if( fSoundOff ) {
				} else { 
					gBlood.BlackMarkUp();
					gValue.PlayCrashSound();
				}
			} else if( collision.gameObject.tag == "BackBus") {
				if( lastCollName == "BackBus" ) return;
				if( collingtime > 0 ) return;
				collingtime=constMaxCollingTime;
				lastCollName="BackBus";
				if( fSoundOff ) {
				} else {
					gBlood.BlackMarkUp();
					gValue.PlayCrashSound();
				}
			} else if( collision.gameObject.tag == "ParkBus") {
				if( lastCollName == "ParkBus" ) return;
				if( collingtime > 0 ) return;
				collingtime=constMaxCollingTime;
				lastCollName="ParkBus";
				if( fSoundOff ) {
				} else {
					gBlood.HealthDown();
					gValue.PlayCrashSound();
				}
			}
		}
	}
}
