/*
 * Sets csGlobal.fTopView while a touch or the left mouse button is held in the screen's top-right
 * corner. On Android and iPhone the first finger that lands in the area is registered through
 * csGlobal.Reg_TopViewId and the flag is cleared when that finger lifts. On other platforms the
 * mouse uses id 0 and the flag is cleared when the button is released.
 */
using System;
using UnityEngine;

public class csTopViewController : MonoBehaviour
{
    private csGlobal gValue;
    private Rect touchArea;
    private Vector2 curPos;
    private Vector2 startPos;
    private Vector2 lastPos;
    private void Start()
    {
        this.gValue = base.GetComponent<csGlobal>();
        // The area uses GUI coordinates with y measured from the top: on 1920x1080 it covers x
        // from 1536 and y up to 324.
        this.touchArea = new Rect(Screen.width * 0.8f, 0f, Screen.width * 0.2f, Screen.height * 0.3f);
    }
    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            int touchCount = Input.touchCount;
            if (touchCount == 0)
            {
                // With no touches only the id is reset; fTopView keeps its last value.
                this.gValue.TopViewId = -1;
                return;
            }
            for (int i = 0; i < touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                this.curPos = this.ScreenToGUIPoint(touch.position);
                // Only one finger can own the view; a negative result from Reg_TopViewId leaves
                // fTopView unchanged.
                if (this.touchArea.Contains(this.curPos) && this.gValue.TopViewId == -1)
                {
                    this.gValue.TopViewId = this.gValue.Reg_TopViewId(touch.fingerId);
                    if (this.gValue.TopViewId >= 0)
                    {
                        this.gValue.fTopView = true;
                    }
                }
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    // Lifting any finger other than the registered one leaves the view on.
                    if (touch.fingerId == this.gValue.TopViewId)
                    {
                        this.gValue.fTopView = false;
                        this.gValue.TopViewId = -1;
                    }
                }
            }
            return;
        }
        if (Input.GetMouseButton(0))
        {
            this.curPos = this.ScreenToGUIPoint(Input.mousePosition);
            // Once on, the flag stays set while the button is held, even if the pointer leaves the
            // area, and clears only on release.
            if (this.touchArea.Contains(this.curPos))
            {
                this.gValue.TopViewId = 0;
                this.gValue.fTopView = true;
                return;
            }
        }
        else if (this.gValue.TopViewId == 0)
        {
            this.gValue.TopViewId = -1;
            this.gValue.fTopView = false;
        }
    }
    private Vector2 ScreenToGUIPoint(Vector2 input)
    {
        // Flips y so that 0 is the top of the screen: Interpolate(y, h, 0, 0, h) = h - y, so on a
        // 1080-high screen y 1000 becomes 80.
        return new Vector2(input.x, this.Interpolate(input.y, Screen.height, 0f, 0f, Screen.height));
    }
    private float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
    {
        // Maps xVar linearly from [xMin, xMax] to [yMin, yMax]; equal xMin and xMax would divide
        // by zero.
        return (xVar - xMin) / (xMax - xMin) * (yMax - yMin) + yMin;
    }
}
