/*
 * Toggles the shared look-back flag csGlobal.fHeadBackView when a press that began in a corner
 * touch area is released. The area is top-right when fControllLeft is set and top-left otherwise,
 * in GUI coordinates. csGlobal.HeadViewId records which press owns the toggle, with -1 meaning
 * none. InitStart must run before the first Update, because Update reads gValue.
 */
using UnityEngine;

/// <summary>
/// Script name : csHeadViewController
/// Description : Get Look back view Touch
/// Attach this script on GameObject : MainCamera
/// </summary>
public class csHeadViewController : MonoBehaviour
{
    private csGlobal gValue;

    Rect touchAreaL;
    Rect touchAreaR;
    Rect touchArea;

    Vector2 curPos;
    Vector2 startPos;
    Vector2 lastPos;

    void Start()
    {
    }

    public void InitStart()
    {
        gValue = GetComponent<csGlobal>();

        // The top-right area is 10% of the width and 20% of the height; the top-left area is 20%
        // by 40%. Both are in GUI space, where y = 0 is the top.
        touchAreaL = new Rect(Screen.width*0.9f, 0, Screen.width*0.1f, Screen.height*0.2f);
        touchAreaR = new Rect(0, 0, Screen.width*0.2f, Screen.height*0.4f);

        if(gValue.fControllLeft) {
            touchArea = touchAreaL;
        }
        else {
            touchArea = touchAreaR;
        }

    }

    void Update () {
        // In record views no press is tracked, so no toggle can fire.
        if (gValue.fRecordView)
            return;

        if (gValue.fRecordViewStarted)
            return;

        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            int maxCountHeadView = Input.touchCount;
            if (maxCountHeadView == 0)
            {
                // With no touches the owner is cleared and no toggle happens.
                gValue.HeadViewId = -1;
            }
            else
            {
                for (int i = 0; i < maxCountHeadView; i++)
                {
                    Touch tTouchHeadView = Input.GetTouch(i);
                    curPos = ScreenToGUIPoint(tTouchHeadView.position);

                    // When no owner is held, any touch inside the area claims ownership, whatever
                    // its phase.
                    if (touchArea.Contains(curPos) && gValue.HeadViewId == -1)
                    {
                        gValue.HeadViewId = gValue.Reg_HeadViewId(tTouchHeadView.fingerId);
                    }

                    if (tTouchHeadView.phase == TouchPhase.Ended ||
                        tTouchHeadView.phase == TouchPhase.Canceled)
                    {
                        // Only the owning finger's release toggles the view, and it does so even
                        // if the finger slid out of the area.
                        if (tTouchHeadView.fingerId == gValue.HeadViewId)
                        {
                            gValue.HeadViewId = -1;
                            ProcessHeadView();
                        }
                    }
                }
            }
        }
        else
        {
            if (Input.GetMouseButton(0))
            {
                curPos = ScreenToGUIPoint(Input.mousePosition);

                if (touchArea.Contains(curPos))
                {
                    // With a mouse, 0 stands for the held button, and releasing it later,
                    // anywhere, toggles the view once.
                    gValue.HeadViewId = 0;
                }
            }
            else
            {
                if ( gValue.HeadViewId == 0 )
                {
                    gValue.HeadViewId = -1;
                    ProcessHeadView();
                }
            }
        }
	}

    void ProcessHeadView()
    {
        gValue.fHeadBackView = !gValue.fHeadBackView;
    }

    /// <summary>
    /// Screen position convert to GUI position
    /// </summary>
    Vector2 ScreenToGUIPoint(Vector2 input)
    {
        return new Vector2(input.x, Interpolate(input.y, Screen.height, 0.0f, 0.0f, Screen.height));
    }

    /// <summary>
    /// Interpolate
    /// </summary>
    float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
    {
        return ((xVar - xMin) / (xMax - xMin) * (yMax - yMin) + yMin);
    }
}
