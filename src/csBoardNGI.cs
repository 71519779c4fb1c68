/*
 * Drives the in-level HUD from state on a csGlobal component found on the first object tagged
 * "MainBus". Start loads saved user data, spawns the bus prefab for the saved bus type, caches
 * child widgets by name and sets their starting visibility. Each frame, Update does one of two
 * things. While fRecordView is set it hides the driving gauges and shows the replay and exit
 * buttons. Otherwise it restores the gauges and rescales every bar from csGlobal values.
 * FixedUpdate separately shows and turns the steering sprite during head-back view, and the button
 * handlers pass clicks on to csGlobal.
 */
using UnityEngine;

public class csBoardNGI : MonoBehaviour {
	public GameObject goTopIndicator;
	public GameObject goBackIndicator;

	private GameObject spriteForward;
	private GameObject spriteBack;
	private GameObject spriteForward1;
	private GameObject spriteBack1;
	private Transform spriteHealthBarTe;
	private Transform spriteHealthBar;
	private Transform spriteRoadingTimeTe;
	private Transform spriteRoadingTime;
	private Transform spriteParkingTimeTe;
	private Transform spriteParkingTime;
	private UISprite spriteBlackMark;
	private UISprite spriteLicence;
	private Transform spriteAccel;
	private Transform spriteAccelTe;
	private Transform spriteBrake;
	private Transform spriteBrakeTe;
	private Transform spriteHandle;
	private Transform spriteVNiddle;
	
	private GameObject spriteBLMT;
	private GameObject spriteBRMT;
	private GameObject spriteRTMT;
	private GameObject btnKey;
	private GameObject btnRecordView;
	private GameObject btnLevelExit;

	private UILabel lblLevel;
	private UILabel lblLicence;

	// Status Bars
	private Transform spriteWFFL;	// Weigti Factor Front Left
	private Transform spriteWFFR;	// Weigti Factor Front Right
	private Transform spriteWFBL;	// Weigti Factor Back Left
	private Transform spriteWFBR;	// Weigti Factor Back Right
	private Transform spriteWFFLTe;
	private Transform spriteWFFRTe;
	private Transform spriteWFBLTe;
	private Transform spriteWFBRTe;
	private Transform spriteWF_FL;	// Minus Light
	private Transform spriteWF_FR;
	private Transform spriteWF_BL;
	private Transform spriteWF_BR;
	
	// Warning Messages
	private GameObject spriteWLFL;
	private GameObject spriteWLFR;
	private GameObject spriteWLBL;
	private GameObject spriteWLBR;
	
	// Warning Facctors
	private int prevBlackMark;
	
	private csGlobal gValue;
	private bool Inited = false;
	/// <summary>
	/// The bus is instantiated before the tag search, so a freshly spawned bus can be the one found
	/// if its prefab carries the tag. If no tagged object exists, Inited stays false and Update and
	/// FixedUpdate do nothing. The child lookups below still run, and any missing child name throws
	/// when its .gameObject or component is read.
	/// </summary>
	void Start () {
		csSaveLoad csFile = new csSaveLoad();
		csUserData tmpUserData = csFile.LoadXML();
		
		// BusType is zero-based while resource names start at one: a saved BusType of 0 loads
		// "MainBuses/MainBus1".
		string sType = (tmpUserData.BusType + 1).ToString();
		GameObject busPrefab = Instantiate(Resources.Load("MainBuses/MainBus" + sType)) as GameObject;
		GameObject[] MainBusGO = GameObject.FindGameObjectsWithTag("MainBus");
		if( MainBusGO.Length > 0) {
			gValue = MainBusGO[0].GetComponent<csGlobal>();
			Inited = true;
		}
		
		spriteForward		= transform.FindChild("spriteDirectionBarF").gameObject;
		spriteForward1 		= transform.FindChild("spriteForward").gameObject;
		spriteBack 			= transform.FindChild("spriteDirectionBarB").gameObject;
		spriteBack1 		= transform.FindChild("spriteBack").gameObject;
		spriteHealthBarTe 	= transform.FindChild("spriteHealthBarTe");
		spriteHealthBar 	= transform.FindChild("spriteHealthBar");
		spriteRoadingTimeTe = transform.FindChild("spriteRoadingTimeTe");
		spriteRoadingTime 	= transform.FindChild("spriteRoadingTimeBar");
		spriteParkingTimeTe = transform.FindChild("spriteParkingTimeTe");
		spriteParkingTime 	= transform.FindChild("spriteParkingTimeBar");
		spriteBlackMark 	= transform.FindChild("spriteBlackMark").GetComponent<UISprite>();
		spriteAccelTe 		= transform.FindChild("spriteAccelTe");
		spriteAccel 		= transform.FindChild("spriteAccel");
		spriteBrakeTe 		= transform.FindChild("spriteBrakeTe");
		spriteBrake 		= transform.FindChild("spriteBrake");
		spriteHandle		= transform.FindChild("spriteHandler");
		spriteVNiddle		= transform.FindChild("spriteVNiddle");
		
		lblLevel			= transform.FindChild("lblLevel").GetComponent<UILabel>();
		lblLicence			= transform.FindChild("lblExpLevel").GetComponent<UILabel>();
			
		spriteBLMT			= transform.FindChild("spriteBLMT").gameObject;
		spriteBRMT			= transform.FindChild("spriteBRMT").gameObject;
		spriteRTMT			= transform.FindChild("spriteRTMT").gameObject;
		btnKey				= transform.FindChild("btnKey").gameObject;
		btnLevelExit		= transform.FindChild("btnLevelExit").gameObject;
		btnRecordView		= transform.FindChild("btnRecordView").gameObject;
		
		// The starting state shows the forward direction pair and hides the replay and exit
		// buttons, matching what Update expects outside record view.
		spriteForward.SetActive(true);
		spriteForward1.SetActive(true);
		spriteBack.SetActive(false);
		spriteBack1.SetActive(false);
		btnRecordView.SetActive(false);
		btnLevelExit.SetActive(false);
		
		// Weight Factors
		spriteWFFL			= transform.FindChild("spriteWFFL");
		spriteWFFR			= transform.FindChild("spriteWFFR");
		spriteWFBL			= transform.FindChild("spriteWFBL");
		spriteWFBR			= transform.FindChild("spriteWFBR");
		
		// Minus Light
		spriteWF_FL			= transform.FindChild("spriteWF_FL");
		spriteWF_FR			= transform.FindChild("spriteWF_FR");
		spriteWF_BL			= transform.FindChild("spriteWF_BL");
		spriteWF_BR			= transform.FindChild("spriteWF_BR");
		
		spriteWFFLTe		= transform.FindChild("spriteWFFLTe");
		spriteWFFRTe		= transform.FindChild("spriteWFFRTe");
		spriteWFBLTe		= transform.FindChild("spriteWFBLTe");
		spriteWFBRTe		= transform.FindChild("spriteWFBRTe");
		
		// Warning Messages
		spriteWLFL 			= transform.FindChild("spriteWLFL").gameObject;
		spriteWLFR 			= transform.FindChild("spriteWLFR").gameObject;
		spriteWLBL 			= transform.FindChild("spriteWLBL").gameObject;
		spriteWLBR 			= transform.FindChild("spriteWLBR").gameObject;
		spriteLicence		= transform.FindChild("spriteLicence").GetComponent<UISprite>();

	}
	
	/// <summary>
	/// Nothing can be read until Start has found csGlobal, because gValue stays null otherwise.
	/// </summary>
	void Update () {
		if ( Inited == false )
			return;
		
		// Logic For The Speed Needle
		if ( gValue.curSpeed_h > 0.0f ) {
			spriteVNiddle.localEulerAngles = new Vector3(0, 0, - gValue.curSpeed_h + 3.0f);
		}
		
		// In record view, the driving gauges give way to the replay and exit buttons.
		if ( gValue.fRecordView == true ) {
			if ( goTopIndicator.activeSelf == true )
				goTopIndicator.SetActive(false);
			if ( goBackIndicator.activeSelf == true )
				goBackIndicator.SetActive(false);
		
			// spriteBLMT's active state serves as the "gauges shown" flag. The mass hide runs once
			// when record view begins instead of every frame, and the else branch tests the same
			// sprite to restore everything once.
			if ( spriteBLMT.activeSelf == true ) {
				spriteBLMT.SetActive(false);
				spriteBRMT.SetActive(false);
				spriteRTMT.SetActive(false);
				spriteForward.gameObject.SetActive(false);
				spriteForward1.gameObject.SetActive(false);
				spriteBack.gameObject.SetActive(false);
				spriteBack1.gameObject.SetActive(false);
				spriteRoadingTimeTe.gameObject.SetActive(false);
				spriteRoadingTime.gameObject.SetActive(false);
				spriteParkingTimeTe.gameObject.SetActive(false);
				spriteParkingTime.gameObject.SetActive(false);
				spriteAccelTe.gameObject.SetActive(false);
				spriteAccel.gameObject.SetActive(false);
				spriteBrakeTe.gameObject.SetActive(false);
				spriteBrake.gameObject.SetActive(false);
				spriteHandle.gameObject.SetActive(false);
				
				btnKey.SetActive(false);
				
				spriteWFFL.gameObject.SetActive(false);
				spriteWFFR.gameObject.SetActive(false);
				spriteWFBL.gameObject.SetActive(false);
				spriteWFBR.gameObject.SetActive(false);
				spriteWF_FL.gameObject.SetActive(false);
				spriteWF_FR.gameObject.SetActive(false);
				spriteWF_BL.gameObject.SetActive(false);
				spriteWF_BR.gameObject.SetActive(false);
				spriteWFFLTe.gameObject.SetActive(false);
				spriteWFFRTe.gameObject.SetActive(false);
				spriteWFBLTe.gameObject.SetActive(false);
				spriteWFBRTe.gameObject.SetActive(false);
				
				spriteWLFL.SetActive(false);
				spriteWLFR.SetActive(false);
				spriteWLBL.SetActive(false);
				spriteWLBR.SetActive(false);
				
				btnRecordView.SetActive(true);
				btnLevelExit.SetActive(true);
			}
		}
		else {
			// Logic For The Mini GPS Indicator
			if ( ConstValue.fTopShowed == true && goTopIndicator.activeSelf == true )
				goTopIndicator.SetActive(false);

			if ( ConstValue.fBackShowed == true && goBackIndicator.activeSelf == true )
				goBackIndicator.SetActive(false);
				
			// Logic For The Gauge Bar
			if ( spriteBLMT.activeSelf == false ) {
				spriteBLMT.SetActive(true);
				spriteBRMT.SetActive(true);
				spriteRTMT.SetActive(true);
				spriteForward.gameObject.SetActive(gValue.fIsForward);
				spriteForward1.gameObject.SetActive(gValue.fIsForward);
				spriteBack.gameObject.SetActive(!gValue.fIsForward);
				spriteBack1.gameObject.SetActive(!gValue.fIsForward);
				spriteRoadingTimeTe.gameObject.SetActive(true);
				spriteRoadingTime.gameObject.SetActive(true);
				spriteParkingTimeTe.gameObject.SetActive(true);
				spriteParkingTime.gameObject.SetActive(true);
				spriteAccelTe.gameObject.SetActive(true);
				spriteAccel.gameObject.SetActive(true);
				spriteBrakeTe.gameObject.SetActive(true);
				spriteBrake.gameObject.SetActive(true);
				spriteHandle.gameObject.SetActive(true);
				
				btnKey.SetActive(true);
				
				spriteWFFL.gameObject.SetActive(true);
				spriteWFFR.gameObject.SetActive(true);
				spriteWFBL.gameObject.SetActive(true);
				spriteWFBR.gameObject.SetActive(true);
				spriteWF_FL.gameObject.SetActive(true);
				spriteWF_FR.gameObject.SetActive(true);
				spriteWF_BL.gameObject.SetActive(true);
				spriteWF_BR.gameObject.SetActive(true);
				spriteWFFLTe.gameObject.SetActive(true);
				spriteWFFRTe.gameObject.SetActive(true);
				spriteWFBLTe.gameObject.SetActive(true);
				spriteWFBRTe.gameObject.SetActive(true);
				
				spriteWLFL.SetActive(true);
				spriteWLFR.SetActive(true);
				spriteWLBL.SetActive(true);
				spriteWLBR.SetActive(true);
				
				
				btnRecordView.SetActive(false);
				btnLevelExit.SetActive(false);
			}
			
		
			// Front or Back
			SetDirect(gValue.fIsForward);
			
			// Health Status Bar
			SetTransformBarX(spriteHealthBarTe, spriteHealthBar, 1.0f - gValue.UserData.Health);
			
			// Roading Time Bar
			SetTransformBarX(spriteRoadingTimeTe, spriteRoadingTime, gValue.RoadingTime / gValue.constLevelRoadingLimitTime[gValue.GameLevel]);
			
			// Parking Time Bar
			SetTransformBarX(spriteParkingTimeTe, spriteParkingTime, gValue.ParkingTime / gValue.constLevelParkingLimitTime[gValue.GameLevel]);

			//  Accel
			SetTransformBarY(spriteAccelTe, spriteAccel, 1.0f - gValue.Motor);

			//  Brake
			SetTransformBarY(spriteBrakeTe, spriteBrake, 1.0f - gValue.Brake);

			// Weight Factors
			float WFFL = gValue.WLFL_Score;
			float WFFR = gValue.WLFR_Score;
			float WFBL = gValue.WLBL_Score;
			float WFBR = gValue.WLBR_Score;
			
			// Scores are turned into bar fractions with two scales. Front-right and back-right use
			// constMapCount1 × 200, for example 5 × 200 = 1000.
			float NormalMaxCatchUpDist = gValue.constMapCount1 * 200;
			// Front-left and back-left divide by the same base less constMaxNormalCatchUpDist ×
			// constMaxVehicleCount. For example, 1000 − 50 × 4 = 800, so a left score of 400 fills
			// half its bar.
			float NormalDangerMaxCatchUpDist = gValue.constMapCount1 * 200 - gValue.constMaxNormalCatchUpDist * gValue.constMaxVehicleCount;
			
			// Factor FL
			if ( WFFL >= 0 ) {
				// Each corner has a positive bar and a minus bar sized against the same reference
				// widget. Only one is non-zero at a time: a non-negative score fills the positive
				// bar and empties the minus bar, and a negative score does the reverse.
				SetTransformBarX(spriteWFFLTe, spriteWFFL, WFFL / NormalDangerMaxCatchUpDist);
				SetTransformBarX(spriteWFFLTe, spriteWF_FL, 0.0f);
			}
			else {
				SetTransformBarX(spriteWFFLTe, spriteWFFL, 0.0f);
				SetTransformBarX(spriteWFFLTe, spriteWF_FL, -WFFL / NormalDangerMaxCatchUpDist);	// Minus Values, So To Inverswe
			}

			// Factor FR
			if ( WFFR >= 0 ) {
				// The right-side bars use the larger undiminished scale. A right score of 400 with
				// a scale of 1000 fills only 0.4 of the bar.
				SetTransformBarX(spriteWFFRTe, spriteWFFR, WFFR / NormalMaxCatchUpDist);
				SetTransformBarX(spriteWFFRTe, spriteWF_FR, 0.0f);
			}
			else {
				SetTransformBarX(spriteWFFRTe, spriteWFFR, 0.0f);
				SetTransformBarX(spriteWFFRTe, spriteWF_FR, -WFFR / NormalMaxCatchUpDist);	// Minus Values, So To Inverswe
			}
						
			// Factor BL
			if ( WFBL >= 0 ) {
				SetTransformBarX(spriteWFBLTe, spriteWFBL, WFBL / NormalDangerMaxCatchUpDist);
				SetTransformBarX(spriteWFBLTe, spriteWF_BL, 0.0f);
			}
			else {
				SetTransformBarX(spriteWFBLTe, spriteWFBL, 0.0f);
				SetTransformBarX(spriteWFBLTe, spriteWF_BL, -WFBL / NormalDangerMaxCatchUpDist);	// Minus Values, So To Inverswe
			}
			
			// Factor BR
			if ( WFBR >= 0 ) {
				SetTransformBarX(spriteWFBRTe, spriteWFBR, WFBR / NormalMaxCatchUpDist);
				SetTransformBarX(spriteWFBRTe, spriteWF_BR, 0.0f);
			}
			else {
				SetTransformBarX(spriteWFBRTe, spriteWFBR, 0.0f);
				SetTransformBarX(spriteWFBRTe, spriteWF_BR, -WFBR / NormalMaxCatchUpDist);	// Minus Values, So To Inverswe
			}

			// Logic For The BlackMark
			SetBlackMark();
			
			// Logic For The Level
			int nLevel = gValue.GameLevel + 1;
			// GameLevel is zero-based, so level index 0 is shown as "1".
			lblLevel.text = nLevel.ToString();
			lblLicence.text = gValue.UserData.Licence.ToString();
			
			// The key button appears only when the bus is almost stopped (curSpeed_s below 0.05).
			// It is toggled only when its state must change.
			if ( gValue.curSpeed_s < 0.05f ) {
				if ( btnKey.activeSelf == false )
					btnKey.SetActive(true);
			}
			else {
				if ( btnKey.activeSelf == true )
					btnKey.SetActive(false);
			}
			
		}
		
		// Logic For The License
		SetLicence();
		
	}
	
	/// <summary>
	/// Steering visibility is handled in the physics step and skipped during record view, so the
	/// handle stays hidden there after Update's mass hide.
	/// </summary>
	void FixedUpdate() {
		if ( Inited == false )
			return;
		
		if ( gValue.fRecordView == true )
			return;
		
		// Check Mirror Head View
		if ( gValue.fHeadBackView ) {
			if ( spriteHandle.gameObject.activeSelf == false )
				spriteHandle.gameObject.SetActive(true);
				
			// The sprite turns opposite to the steer value: a curHandleSteer of 90 sets a z angle
			// of -90.
			spriteHandle.localEulerAngles = new Vector3(0f, 0f, - gValue.curHandleSteer);
		}
		else {
			if ( spriteHandle.gameObject.activeSelf == true )
				spriteHandle.gameObject.SetActive(false);
		}
	}
	
	// Set The BlackMark From the Flag
	void SetBlackMark() {
		// prevBlackMark starts at 0, so the sprite name is first written only once BlackMarks
		// differs from 0. While BlackMarks stays 0, the widget keeps whatever sprite it had in the
		// scene. With 2 marks the sprite becomes "BlackMark2".
		if ( prevBlackMark != gValue.UserData.BlackMarks ) {
			prevBlackMark = gValue.UserData.BlackMarks;
			spriteBlackMark.spriteName = "BlackMark" + prevBlackMark.ToString();
		}
	}
	
	// Set The Licence From the Flag
	void SetLicence() {
		// Runs every frame, in record view too. Comparing names first avoids reassigning the same
		// sprite each frame.
		string nSpriteName = ConstValue.GetLicenceSpriteName(gValue.UserData.Licence);
		
		if ( spriteLicence.spriteName != nSpriteName )
			spriteLicence.spriteName = nSpriteName;
	}

	// Set Direct
	void SetDirect(bool direct) {
		// One sprite of each pair stands for the pair's state, so all four are toggled only when
		// the direction actually flips.
		if ( direct ) {
			if ( spriteForward.activeSelf == false ) {
				spriteForward.SetActive(true);
				spriteForward1.SetActive(true);
				spriteBack.SetActive(false);
				spriteBack1.SetActive(false);
			}
		}
		else {
			if (  spriteBack.activeSelf == false ) {
				spriteForward.SetActive(false);
				spriteForward1.SetActive(false);
				spriteBack.SetActive(true);
				spriteBack1.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Width is the fraction times the reference transform's x scale. A reference of 200 with w
	/// 0.25 gives 50. Health is passed as 1 − Health, so a Health of 0.7 draws 0.3 of the bar. The
	/// time bars pass elapsed time over the current level's limit. Nothing is clamped, so fractions
	/// above 1 draw wider than the reference.
	/// </summary>
	void SetTransformBarX(Transform te, Transform t, float w) {
		float wTotBar = te.localScale.x;
		t.localScale = new Vector3(w * wTotBar, t.localScale.y, t.localScale.z);
	}

	/// <summary>
	/// Height maps h in 0..1 onto the upper half of the reference height, as h × half + half. With
	/// a reference of 100, h 0 gives 50 and h 1 gives 100. Accel passes 1 − Motor, so a Motor of
	/// 0.4 gives h 0.6 and a height of 80.
	/// </summary>
	void SetTransformBarY(Transform te, Transform t, float h) {
		float hTotBar = te.localScale.y * 0.5f;
		t.localScale = new Vector3(t.localScale.x, h * hTotBar + te.localScale.y * 0.5f, t.localScale.z);
	}
	
	void btnKeyClicked() {
		gValue.gScore.CalcScore();
	}
	
	/// <summary>
	/// Data is saved before ExistLevel is called, so progress is written before the level is left.
	/// </summary>
	void btnLevelExitClicked() {
		gValue.SaveData();
		System.GC.Collect();
		
		gValue.ExistLevel();
	}
	
	void btnRecordViewClicked() {
		gValue.RecordViewStart();
	}
	
}
