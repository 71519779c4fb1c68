/*
 * Simulates the player bus with four WheelColliders in each physics step. It reads throttle,
 * brake, steer and limits from a csGlobal on the same object and writes speed, rpm, grounding,
 * ground tags and the back-light flag back to it. Start is empty, so InitStart must be called
 * before any step runs. InitStart caches the wheel transforms and sets the centre of mass.
 * FixedUpdate then caps speed and applies front-wheel drive and rear braking. It also steers,
 * places the wheel meshes, applies per-axle anti-roll forces and picks the suspension travel from
 * ground tags.
 */
using UnityEngine;
 
public class csBusMove : MonoBehaviour {
	public csGlobal gValue;
	public Transform target;
	private WheelCollider FL_Wheel;
	private WheelCollider FR_Wheel;
	private WheelCollider BL_Wheel;
	private WheelCollider BR_Wheel;
	
	private Transform FL_Pos;
	private Transform FR_Pos;
	private Transform BL_Pos;
	private Transform BR_Pos;
	
	private Transform FL_Mesh;
	private Transform FR_Mesh;
	private Transform BL_Mesh;
	private Transform BR_Mesh;

	private Transform FL_Abs_Pos;
	private Transform FR_Abs_Pos;
	private Transform BL_Abs_Pos;
	private Transform BR_Abs_Pos;
 
	public Transform CenterOfMass;
	
	private float motor;
	private float brake;
	private float forward;
	private float back;
	private float current_speed;
	private float steer;
	public float max_Steer = 45f;
	public float max_Torque = 20f;
	public float max_Brake = 100f;
 
	private bool Inited = false;
	 
	void Start() {

	}
	
	/// <summary>
	/// Collider and pivot come from the same child. The mesh and position children sit under that
	/// collider, so they turn with the steering set on the pivot.
	/// </summary>
	public void InitStart() {
		
		gValue = GetComponent<csGlobal>();
		
		FL_Wheel = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").transform.collider as WheelCollider;
		FR_Wheel = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").transform.collider as WheelCollider;
		BL_Wheel = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").transform.collider as WheelCollider;
		BR_Wheel = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").transform.collider as WheelCollider;
		
		FL_Pos = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").transform;
		FR_Pos = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").transform;
		BL_Pos = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").transform;
		BR_Pos = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").transform;
		
		FL_Mesh = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Mesh").transform;
		FR_Mesh = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Mesh").transform;
		BL_Mesh = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Mesh").transform;
		BR_Mesh = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Mesh").transform;
		
		FL_Abs_Pos = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Pos").transform;
		FR_Abs_Pos = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Pos").transform;
		BL_Abs_Pos = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Pos").transform;
		BR_Abs_Pos = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Pos").transform;

		transform.FindChild("BackLightL1").gameObject.SetActive(false);
		transform.FindChild("BackLightL2").gameObject.SetActive(false);
		transform.FindChild("BackLightR1").gameObject.SetActive(false);
		transform.FindChild("BackLightR2").gameObject.SetActive(false);

		rigidbody.centerOfMass = CenterOfMass.localPosition;

		gValue.curRpm = 0.0f;
		
		Inited = true;
	}
	
	void Update () {
	}
	
	void FixedUpdate() { 
		if ( Inited == false )
			return;


		if ( gValue.fRecordView == true )
			return;
			
		if ( gValue.fRecordViewStarted == true )
			return;
			
		// Speed is wheel circumference times revolutions per second. A radius of 0.5 at 120 rpm
		// gives 2π × 0.5 × 2 ≈ 6.28. Only the front-left wheel is sampled.
		gValue.curSpeed_s = Mathf.Abs ( FL_Wheel.radius * 2 * Mathf.PI * FL_Wheel.rpm / 60.0f );
		float MaxSpeed;
		
		if ( gValue.fIsForward )
			MaxSpeed = gValue.MaxSpeed_s;
		else
			MaxSpeed = gValue.MaxBackSpeed_s;
			
		// Motor is cleared in the shared csGlobal, not just locally, so any other reader of Motor
		// sees zero while the bus is over its cap.
		if ( gValue.curSpeed_s > MaxSpeed )
			gValue.Motor = 0.0f;
			
		// update wheel steer and power accordingly
		if ( gValue.fIsForward ) {
			// Only the front wheels are driven. In reverse the same throttle gives negative
			// torque.
			FL_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
			FR_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
		}
		else {
			FL_Wheel.motorTorque = - gValue.MaxTorque * gValue.Motor;
			FR_Wheel.motorTorque = - gValue.MaxTorque * gValue.Motor;
		}

		// With neither throttle nor brake, the rear wheels receive the AutoBrake fraction. This
		// includes steps where Motor was just zeroed by the speed cap. Otherwise they receive the
		// Brake fraction.
		if ( gValue.Motor == 0.0f && gValue.Brake == 0.0f ) {
			BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
			BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
		}
		else {
			
			BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;
			BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;
		}
		
		// The back light is on in reverse or while any brake is applied.
		if ( gValue.fIsForward == false || gValue.Brake > 0.0f )
			gValue.curBackLight = true;
		else
			gValue.curBackLight = false;
			

		// The front pivots turn about y by curWheelSteer × MaxSteer, for example 0.5 × 40 = 20
		// degrees.
		FL_Pos.localEulerAngles = new Vector3(0, gValue.curWheelSteer * gValue.MaxSteer, 0);  
		FR_Pos.localEulerAngles = new Vector3(0, gValue.curWheelSteer * gValue.MaxSteer, 0);
		
		float wheelRPS = FL_Wheel.rpm * 5;
		gValue.curRpm = wheelRPS;

		// Each mesh spins about its local x by the stored rate times the frame time, so the spin
		// follows wheel rpm and its sign.
		FL_Mesh.Rotate(wheelRPS * Time.deltaTime, 0, 0);    
		FR_Mesh.Rotate(wheelRPS * Time.deltaTime, 0, 0);    
		BL_Mesh.Rotate(wheelRPS * Time.deltaTime, 0, 0);    
		BR_Mesh.Rotate(wheelRPS * Time.deltaTime, 0, 0);  
        
        WheelHit wheelFL;
		// A grounded wheel's mesh is placed at its position child's x and z, with its centre one
		// radius above the contact point. An airborne wheel keeps its last mesh position.
		gValue.groundedFL = FL_Wheel.GetGroundHit(out wheelFL); 
        if (gValue.groundedFL) {                        
            FL_Mesh.position = new Vector3(FL_Abs_Pos.position.x, wheelFL.point.y + FL_Wheel.radius, FL_Abs_Pos.position.z);
        }         
                
        WheelHit wheelFR;  
		gValue.groundedFR = FR_Wheel.GetGroundHit(out wheelFR); 
        if (gValue.groundedFR) {                        
        	FR_Mesh.position = new Vector3(FR_Abs_Pos.position.x, wheelFR.point.y + FR_Wheel.radius, FR_Abs_Pos.position.z);
        }   
        
        WheelHit wheelBL;      
		gValue.groundedBL = BL_Wheel.GetGroundHit(out wheelBL); 
        if ( gValue.groundedBL ) {                        
            BL_Mesh.position = new Vector3(BL_Abs_Pos.position.x, wheelBL.point.y + BL_Wheel.radius, BL_Abs_Pos.position.z);
        }                 
        
        WheelHit wheelBR;
		gValue.groundedBR = BR_Wheel.GetGroundHit(out wheelBR); 
        if (gValue.groundedBR) {                        
            BR_Mesh.position = new Vector3(BR_Abs_Pos.position.x, wheelBR.point.y + BR_Wheel.radius, BR_Abs_Pos.position.z);
        }          

		// anti rolling
		float compressionFL = 1.0f; 
		float compressionFR = 1.0f; 
		float antiRollSpring = FL_Wheel.suspensionSpring.spring; 
		
		if ( gValue.groundedFL ) {	
			compressionFL = (-FL_Pos.InverseTransformPoint(wheelFL.point).y - FL_Wheel.radius) / FL_Wheel.suspensionDistance;
		}
		
		if ( gValue.groundedFR ) {
			compressionFR = (-FR_Pos.InverseTransformPoint(wheelFR.point).y - FR_Wheel.radius) / FR_Wheel.suspensionDistance;
		}
		
		// The axle difference times the front-left spring strength is pushed down on one side and
		// up on the other. With FL 0.5, FR 0.3 and a spring of 1000, this is −200 on FL and +200
		// on FR.
		float antiRollForceF = (compressionFL - compressionFR) * antiRollSpring;
		if ( gValue.groundedFL )
			rigidbody.AddForceAtPosition(FL_Pos.up * - antiRollForceF, FL_Pos.position);
               
		if ( gValue.groundedFR )
			rigidbody.AddForceAtPosition(FR_Pos.up * antiRollForceF, FR_Pos.position);
		
		float compressionBL = 1.0f; 
		float compressionBR = 1.0f; 
		
		if ( gValue.groundedBL ) {	
			compressionBL = (-BL_Pos.InverseTransformPoint(wheelBL.point).y - BL_Wheel.radius) / BL_Wheel.suspensionDistance;
		}
		
		if ( gValue.groundedBR ) {
			compressionBR = (-BR_Pos.InverseTransformPoint(wheelBR.point).y - BR_Wheel.radius) / BR_Wheel.suspensionDistance;
		}
		
		float antiRollForceR = (compressionBL - compressionBR) * antiRollSpring;
		if ( gValue.groundedBL )
			rigidbody.AddForceAtPosition(BL_Pos.up * - antiRollForceR, BL_Pos.position);
               
		if ( gValue.groundedBR )
			rigidbody.AddForceAtPosition(BR_Pos.up * antiRollForceR, BR_Pos.position);
			

		
		
		// Tags are recorded for grounded wheels and cleared to empty for airborne ones. Any
		// grounded wheel on SIDEBAR or GROUND sets bBarHit.
		bool bBarHit = false;
		if ( gValue.groundedFL ) {
			gValue.groundtypeFL = wheelFL.collider.gameObject.tag;
			if ( gValue.groundtypeFL == "SIDEBAR" || gValue.groundtypeFL == "GROUND") 
				bBarHit = true;
		}
		else gValue.groundtypeFL = string.Empty;
			

		if ( gValue.groundedFR ) {
			gValue.groundtypeFR = wheelFR.collider.gameObject.tag;
			if ( gValue.groundtypeFR == "SIDEBAR" || gValue.groundtypeFR == "GROUND") 
				bBarHit = true;
		}
		else gValue.groundtypeFR = string.Empty;
		
		if ( gValue.groundedBL ) {
			gValue.groundtypeBL = wheelBL.collider.gameObject.tag;
			if ( gValue.groundtypeBL == "SIDEBAR" || gValue.groundtypeBL == "GROUND") 
				bBarHit = true;
		}
		else gValue.groundtypeBL = string.Empty;

		if ( gValue.groundedBR ) {
			gValue.groundtypeBR = wheelBR.collider.gameObject.tag;
			if ( gValue.groundtypeBR == "SIDEBAR" || gValue.groundtypeBR == "GROUND") 
				bBarHit = true;
		}
		else gValue.groundtypeBR = string.Empty;
		
		
		// One bar hit gives all four wheels 0.3 of travel, otherwise 0.2. The anti-roll values
		// above were computed with the previous travel, so the change takes effect next step.
		if ( bBarHit == true ) {
			FL_Wheel.suspensionDistance = 0.3f;
			FR_Wheel.suspensionDistance = 0.3f;
			BL_Wheel.suspensionDistance = 0.3f;
			BR_Wheel.suspensionDistance = 0.3f;
		}
		else {
			FL_Wheel.suspensionDistance = 0.2f;
			FR_Wheel.suspensionDistance = 0.2f;
			BL_Wheel.suspensionDistance = 0.2f;
			BR_Wheel.suspensionDistance = 0.2f;
		}
		
	}
}
