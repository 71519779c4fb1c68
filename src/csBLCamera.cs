/*
 * Lays out the driving views. InitStart finds the NGUI camera by tag and disables it, then builds
 * viewport and pixel rectangles for a left-hand and a right-hand control layout. It applies the
 * set chosen by fControllLeft to the forward and two rear cameras and picks the matching touch
 * area. Update only re-enables those three cameras while fForwardView is set, and does nothing
 * until InitStart has run.
 */
using UnityEngine;
public class csBLCamera : MonoBehaviour
{
    Texture[] texBlackMark = new Texture[6];
    public Texture texMirror;
    Texture texHealthBar;
    Rect rectHealthBar;
    Rect rectIHealth;

    Texture texLicence;
    Rect rectLicence;

    Texture texWLFL;
    Texture texWLFR;
    Texture texWLBL;
    Texture texWLBR;

    Texture texWL_ScoreTe;
    Texture texWL_ScoreBar;
    Rect rectFLScoreTe;
    Rect rectBLScoreTe;
    Rect rectFRScoreTe;
    Rect rectBRScoreTe;

    Rect rectFLScore;
    Rect rectBLScore;
    Rect rectFRScore;
    Rect rectBRScore;

    Rect rectWL;


    Rect rectBlackMark;

    Texture texRTimeBarTe;
    Texture texRTimeBar;
    Texture texPTimeBarTe;
    Texture texPTimeBar;

    Rect rectRTimeBarTe;
    Rect rectRTimeBar;
    Rect rectPTimeBarTe;
    Rect rectPTimeBar;
    public csBLGlobal gValue;
    public Camera NGUIcam;

    public Camera BackL;
    public Camera BackR;
    public Camera Forward;
    public Transform OriginalPos;
    public Transform BackL_Light;
    public Transform BackR_Light;

    Rect camRectMain_L;
    Rect camRectMain_R;

    Rect camRectLeft_L;
    Rect camRectRight_L;
    Rect camRectLeft_R;
    Rect camRectRight_R;

    Rect camRectBackL_L;
    Rect camRectBackL_R;
    Rect camRectBackR_L;
    Rect camRectBackR_R;

    Rect camRectRTL;
    Rect camRectRTR;
    Rect camRectLTL;
    Rect camRectLTR;

    Rect camRectUIL;
    Rect camRectUIR;

    Rect rectMirrorRTL;
    Rect rectMirrorRTR;
    Rect rectMirrorLTL;
    Rect rectMirrorLTR;
    Rect rectMirrorCT;

    Rect rectBackL_L;
    Rect rectBackL_R;
    Rect rectBackR_L;
    Rect rectBackR_R;

    Rect rectLeft_L;
    Rect rectLeft_R;
    Rect rectRight_L;
    Rect rectRight_R;

    bool Inited;

    //touch
    Rect touchAreaL;
    Rect touchAreaR;
    Rect touchArea;
    Vector2 curPos = new Vector2();
    Vector2 startPos;
    Vector2 lastPos;
    // Use this for initialization
    void Start()
    {


    }
    public void InitStart()
    {
        gValue = GetComponent<csBLGlobal>();
        // Every camera tagged "tagNGUICam" is disabled; if several match, NGUIcam ends up holding
        // the last one.
        for (int i = 0; i < Camera.allCameras.Length; i++)
        {
            if (Camera.allCameras[i].gameObject.tag == "tagNGUICam")
            {
                NGUIcam = Camera.allCameras[i];
                NGUIcam.enabled = false;
            }
        }

        // Viewport rects below are 0..1 fractions of the screen; the Rects built from Screen sizes
        // are in pixels.
        // Right-hand layout: the main view fills the left 90%, leaving a 10% strip on the right.
        camRectMain_R = new Rect(0f, 0f, 0.9f, 1f);
        // In the right-hand layout the rear cameras sit in the top corners, each 20% of the width
        // and 40% of the height.
        camRectBackL_R = new Rect(0f, 0.6f, 0.2f, 0.4f);
        camRectBackR_R = new Rect(0.8f, 0.6f, 0.2f, 0.4f);
        camRectRTR = new Rect(0.7f, 0.8f, 0.1f, 0.2f);
        camRectLTR = new Rect(0f, 0.8f, 0.1f, 0.2f);

        // The left-hand layout shifts the main view to x = 0.1, leaving the strip on the left. Its
        // rear views run along the bottom, 25% wide and half the height, at x 0.1 and 0.55.
        camRectMain_L = new Rect(0.1f, 0f, 0.9f, 1.0f);
        camRectBackL_L = new Rect(0.1f, 0f, 0.25f, 0.5f);
        camRectBackR_L = new Rect(0.55f, 0f, 0.25f, 0.5f);
        camRectRTL = new Rect(0.9f, 0.8f, 0.1f, 0.2f);
        camRectLTL = new Rect(0.1f, 0.8f, 0.1f, 0.2f);

        camRectUIL = new Rect(0.1f, 0f, 0.9f, 1f);
        camRectUIR = new Rect(0f, 0f, 0.9f, 1f);

        // The side views reuse each layout's rear-view rectangles.
        camRectLeft_L = camRectBackL_L;
        camRectRight_L = camRectBackR_L;
        camRectLeft_R = camRectBackL_R;
        camRectRight_R = camRectBackR_R;

        // Pixel rects use the screen size at InitStart time and do not follow later resolution
        // changes; at 1280x720, rectMirrorRTL starts at x 1152 and measures 128 by 144.
        rectMirrorLTL = new Rect(Screen.width * 0.1f, 0, Screen.width * 0.1f, Screen.height * 0.2f);
        rectMirrorRTL = new Rect(Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.height * 0.2f);

        rectMirrorLTR = new Rect(0, 0, Screen.width * 0.1f, Screen.height * 0.2f);
        rectMirrorRTR = new Rect(Screen.width * 0.7f, 0, Screen.width * 0.1f, Screen.height * 0.2f);

        rectBackL_L = new Rect(Screen.width * 0.2f, 0f, Screen.width * 0.4f, Screen.height);
        rectBackR_L = new Rect(Screen.width * 0.6f, 0f, Screen.width * 0.4f, Screen.height);

        rectBackL_R = new Rect(0, 0, Screen.width * 0.2f, Screen.height * 0.4f);
        rectBackR_R = new Rect(Screen.width * 0.8f, 0, Screen.width * 0.2f, Screen.height * 0.4f);

        rectLeft_L = new Rect(Screen.width * 0.1f, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);
        rectLeft_R = new Rect(0, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);

        rectRight_L = new Rect(Screen.width * 0.9f, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);
        rectRight_R = new Rect(Screen.width * 0.8f, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);


        // Only the three camera rects are assigned, and the layout stays fixed after this call.
        if (gValue.fControllLeft)
        {
            Forward.rect = camRectMain_L;
            BackL.rect = camRectBackL_L;
            BackR.rect = camRectBackR_L;
        }
        else
        {
            Forward.rect = camRectMain_R;
            BackL.rect = camRectBackL_R;
            BackR.rect = camRectBackR_R;
        }



        // Both touch areas are 70% wide and 30% high, starting 20% up. The left layout starts at
        // 30% of the width, so a 1280-pixel screen gives x 384 instead of 128.
        touchAreaL = new Rect(Screen.width * 0.3f, Screen.height * 0.2f, Screen.width * 0.7f, Screen.height * 0.3f);
        touchAreaR = new Rect(Screen.width * 0.1f, Screen.height * 0.2f, Screen.width * 0.7f, Screen.height * 0.3f);

        if (gValue.fControllLeft){
            touchArea = touchAreaL;
        }
        else{
            touchArea = touchAreaR;
        }
        Inited = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Inited) return;
  
        // Cameras are only ever enabled here, so clearing fForwardView leaves them as they were.
        if (gValue.fForwardView)
        {
            BackL.enabled = true;
            BackR.enabled = true;

            Forward.enabled = true;
        }
    }

    /// <summary>
    /// Flips y between screen space, with its origin at the bottom, and GUI space, with its origin
    /// at the top; with height 720, y = 100 becomes 620.
    /// </summary>
    Vector2 ScreenToGUIPoint(Vector2 input)
    {
        return new Vector2(input.x, Interpolate(input.y, Screen.height, 0f, 0f, Screen.height));
    }

    /// <summary>
    /// Maps xVar linearly from the range xMin..xMax onto yMin..yMax.
    /// </summary>
    float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
    {
        return ((xVar - xMin) / (xMax - xMin)) * (yMax - yMin) + yMin;
    }
}
