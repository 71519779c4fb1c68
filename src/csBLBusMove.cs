/*
 * Runs the bus physics each FixedUpdate from values held in a csBLGlobal on the same object. It
 * sets front-wheel drive torque under a speed cap, rear brake torque, the reverse-light flag and
 * the front steering angle. It also spins and seats the wheel meshes, applies anti-roll forces
 * across each axle, and writes back speed, rpm and each wheel's ground contact and surface tag.
 * InitStart must be called first: it caches the colliders and their child transforms by fixed
 * paths and sets the centre of mass.
 */
using UnityEngine;

public class csBLBusMove : MonoBehaviour
{
    //차량 설정
    public csBLGlobal gValue;
    WheelCollider FL_Wheel;
    WheelCollider FR_Wheel;
    WheelCollider BL_Wheel;
    WheelCollider BR_Wheel;
    Transform FL_Pos;
    Transform FR_Pos;
    Transform BL_Pos;
    Transform BR_Pos;
    Transform FL_Mesh;
    Transform FR_Mesh;
    Transform BL_Mesh;
    Transform BR_Mesh;
    Transform FL_Abs_Pos;
    Transform FR_Abs_Pos;
    Transform BL_Abs_Pos;
    Transform BR_Abs_Pos;
    /// <summary>
    /// This must be assigned in the inspector; InitStart copies its local position into the
    /// rigidbody's centre of mass.
    /// </summary>
    public Transform CenterOfMass;

    public float max_Steer = 45.0F;
    public float max_Torque = 20.0F;
    public float max_Brake = 100.0F;

    float motor;
    float brake;
    float forward;
    float back;
    float current_speed;
    float steer;

    float current_HandleAngle = 0;
    float decreaseAngleStep;
    float exportValue1;
    float exportValue2;
    float exportValue3;
    float exportValue4;
    bool isSteering;
    /// <summary>
    /// False until InitStart has run, and FixedUpdate does nothing before then.
    /// </summary>
    bool Inited;
    // Use this for initialization
    void Start()
    {

    }

    public void InitStart()
    {
        gValue = GetComponent<csBLGlobal>();
        current_HandleAngle = 0;
        decreaseAngleStep = 5f;
        isSteering = false;

        //Wheel collider setting
        FL_Wheel = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").transform.collider as WheelCollider;
        FR_Wheel = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").transform.collider as WheelCollider;

        BL_Wheel = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").transform.collider as WheelCollider;
        BR_Wheel = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").transform.collider as WheelCollider;

        FL_Pos = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider");
        FR_Pos = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider");

        BL_Pos = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider");
        BR_Pos = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider");

        FL_Mesh = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Mesh");
        FR_Mesh = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Mesh");

        BL_Mesh = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Mesh");
        BR_Mesh = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Mesh");

        FL_Abs_Pos = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Pos");
        FR_Abs_Pos = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Pos");

        BL_Abs_Pos = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Pos");
        BR_Abs_Pos = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Pos");

        rigidbody.centerOfMass = CenterOfMass.localPosition;
        gValue.curRpm = 0f;
        Inited = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {

        if (!Inited) return;
        // Motor is set to full every step and cut to 0 above the speed cap, so drive here is
        // either full or off.
        gValue.Motor = 1f;
            // Speed is taken from the front-left wheel as circumference times revolutions per
            // second; a radius of 0.5 at 600 rpm gives 2·0.5·π·10 ≈ 31.4. Abs makes reversing give
            // a positive value.
            gValue.curSpeed_s = Mathf.Abs(FL_Wheel.radius * 2 * Mathf.PI * FL_Wheel.rpm / 60);
        float tmpSpeed_s;
        if (gValue.fIsForward) tmpSpeed_s = gValue.MaxSpeed_s;
        else tmpSpeed_s = gValue.MaxBackSpeed_s;
        // The cap depends on direction, MaxSpeed_s forward and MaxBackSpeed_s in reverse, and
        // exceeding it cuts drive for this step.
        if (gValue.curSpeed_s > tmpSpeed_s)
        {
            gValue.Motor = 0f;
        }
        if (gValue.fIsForward)
        {
            FL_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
            FR_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
        }
        else
        {
            // Reverse applies negative torque to the same front wheels.
            FL_Wheel.motorTorque = -gValue.MaxTorque * gValue.Motor;
            FR_Wheel.motorTorque = -gValue.MaxTorque * gValue.Motor;
        }

        // Only the rear wheels brake. With neither drive nor brake input, for example when
        // coasting above the cap, they get the AutoBrake fraction of MaxBrake; otherwise Brake
        // scales MaxBrake.
        if (gValue.Motor == 0 && gValue.Brake == 0)
        {
            BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
            BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
        }
        else
        {
            BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;
            BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;
        }

        // The reverse lights are on while reversing or braking.
        if (!gValue.fIsForward || gValue.Brake > 0)
        {
            gValue.curBackLight = true;
        }
        else
        {
            gValue.curBackLight = false;
        }

        // curWheelSteer scales MaxSteer, so 0.5 with 45 turns both front pivots 22.5 degrees about
        // y.
        FL_Pos.localEulerAngles = new Vector3(0, gValue.curWheelSteer * gValue.MaxSteer, 0);
        FR_Pos.localEulerAngles = new Vector3(0, gValue.curWheelSteer * gValue.MaxSteer, 0);

        // Meshes spin at rpm times 5 degrees per second, scaled by the step time, and the same
        // value is published as curRpm.
        float rotationValue = FL_Wheel.rpm * 5f;
        gValue.curRpm = rotationValue;
        FL_Mesh.Rotate(rotationValue * Time.deltaTime, 0, 0);
        FR_Mesh.Rotate(rotationValue * Time.deltaTime, 0, 0);
        BL_Mesh.Rotate(rotationValue * Time.deltaTime, 0, 0);
        BR_Mesh.Rotate(rotationValue * Time.deltaTime, 0, 0);

        WheelHit FL_hit;
        // For a grounded wheel, the mesh is placed at its marker's x and z and one radius above
        // the contact point, so it sits on the ground through the suspension travel.
        gValue.groundedFL = FL_Wheel.GetGroundHit(out FL_hit);
        if (gValue.groundedFL)
        {
            FL_Mesh.position = new Vector3(FL_Abs_Pos.position.x, FL_hit.point.y + FL_Wheel.radius, FL_Abs_Pos.position.z);
        }

        WheelHit FR_hit;
        gValue.groundedFR = FR_Wheel.GetGroundHit(out FR_hit);
        if (gValue.groundedFR)
        {
            FR_Mesh.position = new Vector3(FR_Abs_Pos.position.x, FR_hit.point.y + FR_Wheel.radius, FR_Abs_Pos.position.z);
        }

        WheelHit BL_hit;
        gValue.groundedBL = BL_Wheel.GetGroundHit(out BL_hit);
        if (gValue.groundedBL)
        {
            BL_Mesh.position = new Vector3(BL_Abs_Pos.position.x, BL_hit.point.y + BL_Wheel.radius, BL_Abs_Pos.position.z);
        }

        WheelHit BR_hit;
        gValue.groundedBR = BR_Wheel.GetGroundHit(out BR_hit);
        if (gValue.groundedBR)
        {
            BR_Mesh.position = new Vector3(BR_Abs_Pos.position.x, BR_hit.point.y + BR_Wheel.radius, BR_Abs_Pos.position.z);
        }

        // A wheel off the ground counts as travel 1. A grounded wheel's travel is the drop from
        // pivot to contact, minus the radius, over suspensionDistance; a 0.8 drop with radius 0.5
        // and distance 0.6 gives 0.5.
        float FLAmtCompress = 1.0f;
        float FRAmtCompress = 1.0f;
        float antiRollSpring = FL_Wheel.suspensionSpring.spring;
        if (gValue.groundedFL)
        {
            FLAmtCompress = (-FL_Pos.InverseTransformPoint(FL_hit.point).y - FL_Wheel.radius) / FL_Wheel.suspensionDistance;
        }
        if (gValue.groundedFR)
        {
            FRAmtCompress = (-FR_Pos.InverseTransformPoint(FR_hit.point).y - FR_Wheel.radius) / FR_Wheel.suspensionDistance;
        }
        // The force is the travel difference times the front-left spring stiffness, which is used
        // for both axles. With 0.2 against 0.6, the left side is pushed up by 0.4 times the spring
        // and the right down by the same; only grounded wheels get a force.
        float forceF = (FLAmtCompress - FRAmtCompress) * antiRollSpring;

        if (gValue.groundedFL)
            rigidbody.AddForceAtPosition(FL_Pos.up * -forceF, FL_Pos.position);
        if (gValue.groundedFR)
            rigidbody.AddForceAtPosition(FR_Pos.up * forceF, FR_Pos.position);
        float BLAmtCompress = 1.0f;
        float BRAmtCompress = 1.0f;
        if (gValue.groundedBL)
        {
            BLAmtCompress = (-BL_Pos.InverseTransformPoint(BL_hit.point).y - BL_Wheel.radius) / BL_Wheel.suspensionDistance;
        }
        if (gValue.groundedBR)
        {
            BRAmtCompress = (-BR_Pos.InverseTransformPoint(BR_hit.point).y - BR_Wheel.radius) / BR_Wheel.suspensionDistance;
        }
        float forceB = (BLAmtCompress - BRAmtCompress) * antiRollSpring;

        if (gValue.groundedBL)
            rigidbody.AddForceAtPosition(BL_Pos.up * -forceB, BL_Pos.position);
        if (gValue.groundedBR)
            rigidbody.AddForceAtPosition(BR_Pos.up * forceB, BR_Pos.position);


        // Each wheel's surface tag comes from the collider it hits, and it is an empty string when
        // the wheel is airborne.
        if (gValue.groundedFL)
        {
            gValue.groundtypeFL = FL_hit.collider.gameObject.tag;
        }
        else
        {
            gValue.groundtypeFL = string.Empty;
        }

        if (gValue.groundedFR)
        {
            gValue.groundtypeFR = FR_hit.collider.gameObject.tag;
        }
        else
        {
            gValue.groundtypeFR = string.Empty;
        }

        if (gValue.groundedBL)
        {
            gValue.groundtypeBL = BL_hit.collider.gameObject.tag;

        }
        else
        {
            gValue.groundtypeBL = string.Empty;
        }

        if (gValue.groundedBR)
        {
            gValue.groundtypeBR = BR_hit.collider.gameObject.tag;
        }
        else
        {
            gValue.groundtypeBR = string.Empty;
        }
    }
}
