/*
 * Turns a circular touch or mouse drag around a steering-wheel centre into a handle angle. Each
 * fixed step it writes that angle, plus a lagging wheel angle, to the shared csGlobal. Drag steps
 * are signed by a cross product and added up, clamped to ±720 degrees, and a released handle
 * springs back toward zero. A slower real angle follows the handle angle, and that value divided
 * by 720 becomes curWheelSteer. InitStart must run first, because until then FixedUpdate does
 * nothing, and csGlobal's HandleId decides which finger owns the wheel.
 */
using UnityEngine;

/// <summary>
/// Script name : csHandleController
/// Description : Get user steer angle input.
/// Attach this script on GameObject : MainCamera
/// </summary>
public class csHandleController : MonoBehaviour
{
    public csGlobal gValue;

    Vector2 handle_CenterPos;
    Vector2 handle_StartPos;
    Vector2 handle_PrevPos;
    Vector2 handle_CurPos;

    Vector2 prevPos;

    Rect steerRect;

    /// <summary>
    /// Wheel angle that follows current_HandleAngle with a lag; divided by 720 it becomes
    /// curWheelSteer.
    /// </summary>
    float real_current_HandleAngle;
    /// <summary>
    /// Unclamped running total of drag steps. Because it is kept apart from the clamped value, any
    /// winding past ±720 must be unwound before current_HandleAngle moves again. For example, at
    /// virtual 800 a 50-degree step back gives 750 while current stays at 720.
    /// </summary>
    float virtual_HandleAngle;
    float current_HandleAngle;

    /// <summary>
    /// Degrees per fixed step that a released handle returns toward zero; it is also the gap within
    /// which the wheel snaps onto the handle.
    /// </summary>
    float decreaseAngleStep;
    /// <summary>
    /// Degrees per fixed step the wheel moves while its gap to the handle is larger than
    /// decreaseAngleStep.
    /// </summary>
    float increaseWheelAngleStep;

    /// <summary>
    /// Dead-zone radius around the centre, scaled to screen height, so 1080 pixels gives 36. Near
    /// the centre, tiny movements would sweep large angles.
    /// </summary>
    float limit;


    //Temp
    float exportValue1;
    float exportValue2;
    float exportValue3;
    float exportValue4;

    bool isSteering;

    private bool Inited;


    // Use this for initialization
    void Start () {

    }

    /// <summary>
    /// Reads csGlobal from the same object and picks the centre and steering rectangle for the
    /// chosen control side. FixedUpdate has no effect until this has run.
    /// </summary>
    public void InitStart()
    {
        gValue = GetComponent<csGlobal>();

        handle_StartPos = new Vector2(0, 0);
        handle_PrevPos = new Vector2(0, 0);
        prevPos = new Vector2(0, 0);
        current_HandleAngle = 0.0f;
        virtual_HandleAngle = 0.0f;
        real_current_HandleAngle = 0.0f;

        decreaseAngleStep = 10.0f;
        increaseWheelAngleStep = 3.0f;

        isSteering = false;

        if(gValue.fControllLeft) {

            handle_CenterPos = gValue.HandleCenterPosL;
            steerRect = gValue.SteerRectL;
        }
        else {
            handle_CenterPos = gValue.HandleCenterPosR;
            steerRect = gValue.SteerRectR;
        }

        limit = Screen.height / 30f;

        Inited = true;
    }


    // Update is called once per frame
    void Update () {

	
	}

    void FixedUpdate()
    {
        if (!Inited)
            return;

        // In these views the method returns before touching any angle, so the wheel keeps its last
        // value instead of springing back.
        if (gValue.fTopView)
            return;

        if (gValue.fRecordView)
            return;

        if (gValue.fRecordViewStarted)
            return;

        float angle = 0;

        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            int touchCount = Input.touchCount;
            if (touchCount == 0)
            {
                // With no touches at all, the wheel is released.
                gValue.HandleId = -1;
            }
            else
            {
                for (int i = 0; i < touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);

                    Vector2 vecTouchPos = ScreenToGUIPoint(touch.position);
                    // Touches inside the dead zone or outside steerRect neither claim nor move the
                    // wheel.
                    if (GetDistance(handle_CenterPos, vecTouchPos) > limit)
                    {
                        if(steerRect.Contains(vecTouchPos))
                        {
                            // The first touch that qualifies claims the wheel, and other fingers
                            // are ignored until that finger lets go.
                            if (gValue.HandleId == -1)
                                gValue.HandleId = gValue.Reg_HandleId(touch.fingerId);

                            if (touch.fingerId == gValue.HandleId)
                            {
                                // (0, 0) marks that there is no earlier sample, so the first
                                // contact only records a starting point and adds no angle.
                                if (prevPos.x == 0 && prevPos.y == 0)
                                {
                                    prevPos = ScreenToGUIPoint(touch.position);
                                }
                                else if(vecTouchPos != prevPos)
                                {
                                    Vector2 firststep = prevPos - handle_CenterPos;
                                    Vector2 secondstep = vecTouchPos - handle_CenterPos;

                                    // Angle
                                    angle = Vector2.Angle(firststep, secondstep);

                                    // Cross
                                    float possitifOrNot = firststep.x * secondstep.y - firststep.y * secondstep.x;

                                    // Vector2.Angle returns an unsigned angle. With GUI y pointing
                                    // down, a positive cross product means a clockwise drag on
                                    // screen and adds positive degrees. For example, relative
                                    // points (100, 0) then (0, 100) give 90 degrees and a cross of
                                    // 10000, so +90. Steps above 90 degrees are dropped, but
                                    // prevPos still moves on.
                                    if (angle <= 90.0f)
                                    {
                                        if (possitifOrNot < 0)
                                            angle = -angle;

                                        virtual_HandleAngle += angle;

                                        current_HandleAngle = Mathf.Clamp(virtual_HandleAngle, -720, 720);
                                    }
                                    prevPos = vecTouchPos;
                                }
                            }
                        }
                    }

                    // The release check runs for every touch, so a finger that ends inside the
                    // centre dead zone clears HandleId too.
                    if (touch.phase == TouchPhase.Ended ||
                        touch.phase == TouchPhase.Canceled)
                    {
                        if (gValue.HandleId == touch.fingerId)
                        {
                            gValue.HandleId = -1;
                        }
                    }
                }
            }

            // On release, the last sample is forgotten and the handle returns 10 degrees per step
            // toward zero without overshooting, so 25 becomes 15, 5, then 0. virtual_HandleAngle
            // is synced to it, so any overwind is discarded.
            if (gValue.HandleId == -1) 
            {
                prevPos = new Vector2(0, 0);
                if (current_HandleAngle > 0)
                {
                    current_HandleAngle = current_HandleAngle - decreaseAngleStep;
                    if(current_HandleAngle < 0)
                        current_HandleAngle = 0;
                }
                else if (current_HandleAngle < 0)
                {
                    current_HandleAngle = current_HandleAngle + decreaseAngleStep;
                    if(current_HandleAngle > 0)
                        current_HandleAngle = 0;
                }

                virtual_HandleAngle = current_HandleAngle;
            }

        }
        else
        {
            // On the desktop, the left mouse button takes the place of the single owning finger,
            // with the same dead zone, sign and spring-back rules.
            if (Input.GetMouseButton(0))
            {
                Vector2 vecTouchPos = ScreenToGUIPoint(Input.mousePosition);
                if (GetDistance(vecTouchPos, handle_CenterPos) > limit)
                {
                    if (steerRect.Contains(vecTouchPos))
                    {
                        if (prevPos.x == 0 && prevPos.y == 0)
                        {
                            prevPos = ScreenToGUIPoint(Input.mousePosition);
                        }
                        else if (vecTouchPos != prevPos)
                        {
                            Vector2 firststep = prevPos - handle_CenterPos;
                            Vector2 secondstep = vecTouchPos - handle_CenterPos;

                            // Angle
                            angle = Vector2.Angle(firststep, secondstep);

                            // Cross
                            float possitifOrNot = firststep.x * secondstep.y - firststep.y * secondstep.x;

                            if(angle <= 90.0f)
                            {
                                if (possitifOrNot < 0)
                                    angle = -angle;

                                virtual_HandleAngle += angle;

                                current_HandleAngle = Mathf.Clamp(virtual_HandleAngle, -720, 720);
                            }
                            prevPos = vecTouchPos;
                        }
                    }
                }
            }
            else
            {
                prevPos = new Vector2(0, 0);
                if (current_HandleAngle > 0)
                {
                    current_HandleAngle = current_HandleAngle - decreaseAngleStep;
                    if(current_HandleAngle < 0)
                        current_HandleAngle = 0;
                }
                else if (current_HandleAngle < 0)
                {
                    current_HandleAngle = current_HandleAngle + decreaseAngleStep;
                    if(current_HandleAngle > 0)
                        current_HandleAngle = 0;
                }

                virtual_HandleAngle = current_HandleAngle;
            }
        }

        
        // The wheel lags behind the handle: while the gap is over 10 degrees it moves 3 degrees
        // per step, then snaps. Chasing 90 from 0, it passes 3, 6 and so on up to 81; there the
        // gap is 9, so it jumps to 90.
        if (real_current_HandleAngle != current_HandleAngle)
        {
            if (current_HandleAngle > real_current_HandleAngle)
            {
                if (current_HandleAngle > real_current_HandleAngle + decreaseAngleStep)
                {
                    real_current_HandleAngle = real_current_HandleAngle + increaseWheelAngleStep;
                }
                else
                {
                    real_current_HandleAngle = current_HandleAngle;
                }
            }
            else
            {
                if (current_HandleAngle < real_current_HandleAngle - decreaseAngleStep)
                {
                    real_current_HandleAngle = real_current_HandleAngle - increaseWheelAngleStep;
                }
                else
                {
                    real_current_HandleAngle = current_HandleAngle;
                }
            }
        }

        gValue.curHandleSteer = current_HandleAngle;
        // Dividing by the ±720 clamp range gives a wheel value from -1 to 1, so 360 gives 0.5.
        gValue.curWheelSteer = real_current_HandleAngle / 720;
    }

    /// <summary>
    /// Screen position convert to GUI position
    /// </summary>
    Vector2 ScreenToGUIPoint(Vector2 input)
    {
        // Flips y from screen space, where the origin is bottom-left, to GUI space, where it is
        // top-left, so the Rect checks work in GUI coordinates. With a height of 1080, a screen y
        // of 1000 becomes 80.
        return new Vector2(input.x, Interpolate(input.y, Screen.height, 0.0f, 0.0f, Screen.height));
    }


    /// <summary>
    /// Interpolate
    /// </summary>
    float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
    {
        // Maps xVar linearly from the range [xMin, xMax] onto [yMin, yMax].
        return ((xVar - xMin) / (xMax - xMin) * (yMax - yMin) + yMin);
    }

    /// <summary>
    /// Angle travelled from PrevPos to CurPos, each measured from StartPos's direction and wrapped
    /// into 0..360; prev 30 and cur 45 give 15.
    /// </summary>
    float GetHandleStepAngle(Vector2 CenterPos, Vector2 StartPos, Vector2 PrevPos, Vector2 CurPos)
    {
        float StartAngle = GetAngle(CenterPos, StartPos);
        float PrevAngle = GetAngle(CenterPos, PrevPos);
        PrevAngle -= StartAngle;
        if (PrevAngle < 0.0f) {
            PrevAngle = 360.0f + PrevAngle;
        }

        float CurAngle = GetAngle(CenterPos, CurPos);
        CurAngle -= StartAngle;
        if (CurAngle < 0.0f) {
            CurAngle = 360.0f + CurAngle;
        }

        return CurAngle - PrevAngle;
    }

    /// <summary>
    /// Returns a point at StartPos's distance from the centre, turned PrevAngle degrees past
    /// StartPos in GetAngle's convention, where 0 lies left of the centre and 90 above it in GUI
    /// space.
    /// </summary>
    Vector2 GetCurOffsetPos(Vector2 CenterPos, Vector2 StartPos, float PrevAngle)
    {
        float StartAngle = GetAngle(CenterPos, StartPos);
        float CurAngle = StartAngle + PrevAngle;
        if(CurAngle >= 360.0f) {
            CurAngle -= 360.0f;
        } else if(CurAngle < 0.0f) {
            CurAngle = 360.0f + CurAngle;
        }

        Vector2 vecTmp = StartPos - CenterPos;
        float Height = Mathf.Sqrt(vecTmp.x * vecTmp.x + vecTmp.y * vecTmp.y);
        float PosX = CenterPos.x - (Height * Mathf.Cos(CurAngle * Mathf.Deg2Rad));
        float PosY = CenterPos.y - (Height * Mathf.Sin(CurAngle * Mathf.Deg2Rad));

        return new Vector2(PosX, PosY);
    }


    /// <summary>
    /// Get Angle between Center to CurPos
    /// </summary>
    float GetAngle(Vector2 CenterPos, Vector2 CurPos)
    {
        // Measures from the ray pointing left of the centre, where the reference point sits one
        // radius to the left. Vector2.Angle gives 0..180, and points below the centre in GUI space
        // (larger y) are mirrored to 360 minus that. So left is 0, up 90, right 180 and down 270.
        Vector2 vecTmp = CurPos - CenterPos;
        float PosX = CenterPos.x - Mathf.Sqrt(vecTmp.x * vecTmp.x + vecTmp.y * vecTmp.y);
        float PosY = CenterPos.y;
        Vector2 vecTmp2 = new Vector2(PosX, PosY);

        Vector2 Vector1 = vecTmp2 - CenterPos;
        Vector2 Vector2 = vecTmp;
        float Angle = Vector2.Angle(Vector1, Vector2);

        if(CurPos.y > CenterPos.y) {
            Angle = 360 - Angle;
        } else if(CurPos.y == CenterPos.y && CurPos.x > CenterPos.x) {
            Angle = 180;
        } else if(CurPos.y == CenterPos.y && CurPos.x < CenterPos.x) {
            Angle = 0;
        }

        return Angle;
    }

    /// <summary>
    /// Plain Euclidean distance, used for the dead-zone test.
    /// </summary>
    float GetDistance(Vector2 start, Vector2 end)
    {
        float distance = Mathf.Sqrt((end.x - start.x) * (end.x - start.x) +
            (end.y - start.y) * (end.y - start.y));
        return distance;
    }

}
