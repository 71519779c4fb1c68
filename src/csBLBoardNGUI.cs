/*
 * Drives the NGUI dashboard for the bus. Start loads the saved user data, spawns the chosen bus
 * prefab, takes the csBLGlobal of the first MainBus-tagged object and caches child widgets by
 * name. Each frame, Update reads that shared state to turn the speed needle, switch the forward
 * and back indicators, scale the health, accelerator and brake bars, and refresh the score and
 * licence labels. Sprite names are reassigned only when their value changes, and the button
 * handlers save, pause or reset the bus through the same csBLGlobal.
 */
using UnityEngine;

public class csBLBoardNGUI : MonoBehaviour {

    GameObject spriteForward;
    GameObject spriteBack;
    GameObject spriteForward1;
    GameObject spriteBack1;
    Transform spriteHealthBarTe;
    Transform spriteHealthBar;
    UISprite spriteBlackMark;
    UISprite spriteLicence;

    UILabel lblLicence;

    Transform spriteAccel;
    Transform spriteAccelTe;
    Transform spriteBrake;
    Transform spriteBrakeTe;
    Transform spriteHandle;

    Transform spriteVNiddle;

    GameObject spriteBLMT;
    GameObject spriteBRMT;

    UILabel lblResultScore;
    UILabel lblRemainScore;
    UILabel lblScoreSpeed;
    GameObject goflashScoreUp;
    ParticleSystem flashScoreUp;

    /// <summary>
    /// This holds the last black-mark count shown; because it starts at 0, the sprite is set only
    /// once the count differs from 0.
    /// </summary>
    int prevBlackMark;

    csBLGlobal gValue;
    /// <summary>
    /// Set only when a MainBus object is found; Update does nothing until then.
    /// </summary>
    bool Inited;
    // Use this for initialization
    void Start()
    {
        csSaveLoad load = new csSaveLoad();
        csUserData ud = load.LoadXML();
        // BusType counts from zero while the prefab names start at 1, so BusType 0 loads
        // "BMainBuses/MainBus1".
        string s = (ud.BusType + 1).ToString();
        GameObject mainBus = Instantiate(Resources.Load("BMainBuses/MainBus" + s)) as GameObject;
        // This picks up the bus just instantiated, or any other MainBus-tagged object, and only
        // the first element of the array is used.
        GameObject[] gs = GameObject.FindGameObjectsWithTag("MainBus");
        if (gs.Length > 0)
        {
            gValue = gs[0].GetComponent<csBLGlobal>();
            Inited = true;
        }


        spriteForward = transform.FindChild("spriteDirectionBarF").gameObject;
        spriteForward1 = transform.FindChild("spriteForward").gameObject;
        spriteBack = transform.FindChild("spriteDirectionBarB").gameObject;
        spriteBack1 = transform.FindChild("spriteBack").gameObject;
        spriteHealthBarTe = transform.FindChild("spriteHealthBarTe");
        spriteHealthBar = transform.FindChild("spriteHealthBar");
        spriteBlackMark = transform.FindChild("spriteBlackMark").GetComponent<UISprite>();

        spriteAccelTe = transform.FindChild("spriteAccelTe");
        spriteAccel = transform.FindChild("spriteAccel");
        spriteBrakeTe = transform.FindChild("spriteBrakeTe");
        spriteBrake = transform.FindChild("spriteBrake");
        spriteHandle = transform.FindChild("spriteHandler");
        spriteVNiddle = transform.FindChild("spriteVNiddle");
        spriteBLMT = transform.FindChild("spriteBLMT").gameObject;
        spriteBRMT = transform.FindChild("spriteBRMT").gameObject;

        lblResultScore = transform.FindChild("lblResultScore").GetComponent<UILabel>();
        lblRemainScore = transform.FindChild("lblRemainScore").GetComponent<UILabel>();
        lblScoreSpeed = transform.FindChild("lblScoreSpeed").GetComponent<UILabel>();
        goflashScoreUp = transform.FindChild("ScoreUpFlash").gameObject;
        flashScoreUp = transform.FindChild("ScoreUpFlash").gameObject.GetComponent<ParticleSystem>();

        spriteLicence = transform.FindChild("spriteLicence").GetComponent<UISprite>();
        lblLicence = transform.FindChild("lblLicence").GetComponent<UILabel>();


        // Start begins with the flash hidden and the forward indicators shown; Update sets the
        // real direction from the next frame on.
        goflashScoreUp.SetActive(false);
        spriteForward.SetActive(true);
        spriteForward1.SetActive(true);
        spriteBack.SetActive(false);
        spriteBack1.SetActive(false);

        lblRemainScore.text = gValue.UserData.Score.ToString();
        lblResultScore.text = gValue.ResultScore.ToString();
        lblScoreSpeed.text = gValue.ScoreSpeed.ToString();

        // Resetting to 0 and then calling SetBlackMark shows a nonzero saved count at once, while
        // a count of 0 leaves the sprite as set in the scene.
        prevBlackMark = 0;
        SetBlackMark();
    }

    // Update is called once per frame
    void Update()
    {
        if (!Inited) return;

        // Only a positive speed moves the needle; otherwise it keeps its last angle. The z angle
        // is the negated speed plus 3, so speed 60 gives -57.
        if (gValue.curSpeed_h > 0)
        {
            spriteVNiddle.localEulerAngles = new Vector3(0, 0, -gValue.curSpeed_h + 3);
        }
        // An inactive spriteBLMT acts as a trigger: this block turns on spriteBLMT, spriteBRMT and
        // the pedal bars, so it runs once unless spriteBLMT is deactivated again.
        if (!spriteBLMT.activeSelf)
        {
            spriteBLMT.SetActive(true);
            spriteBRMT.SetActive(true);
            spriteForward.gameObject.SetActive(gValue.fIsForward);
            spriteForward1.gameObject.SetActive(gValue.fIsForward);
            spriteBack.gameObject.SetActive(!gValue.fIsForward);
            spriteBack1.gameObject.SetActive(!gValue.fIsForward);
            spriteAccelTe.gameObject.SetActive(true);
            spriteAccel.gameObject.SetActive(true);
            spriteBrakeTe.gameObject.SetActive(true);
            spriteBrake.gameObject.SetActive(true);
        }
        // The direction sprites are set after the block above, which shows only the pair the bus
        // drives in.
        SetDirect(gValue.fIsForward);
        // The bars receive the complement of each value, so Health 1 gives width 0 and Health 0.25
        // gives 0.75 of the template width.
        SetTransformBarX(spriteHealthBarTe, spriteHealthBar, 1 - gValue.UserData.Health);
        SetTransformBarY(spriteAccelTe, spriteAccel, 1 - gValue.Motor);
        SetTransformBarY(spriteBrakeTe, spriteBrake, 1 - gValue.Brake);

        lblLicence.text = gValue.UserData.Licence.ToString();

        // The particle object is toggled only when its state differs, so SetActive is not called
        // every frame.
        if (gValue.fScoreUp)
        {
            if (!goflashScoreUp.activeSelf)
            {
                goflashScoreUp.SetActive(true);
            }
        }
        else
        {
            if (goflashScoreUp.activeSelf)
            {
                goflashScoreUp.SetActive(false);
            }
        }
        SetBlackMark();
        SetLicence();
        // Values are formatted to two decimals, so 12.345 shows as "12.35"; Start wrote them with
        // plain ToString.
        lblResultScore.text = string.Format("{0:F2}", gValue.ResultScore);
        lblScoreSpeed.text = string.Format("{0:F2}", gValue.ScoreSpeed);
        lblRemainScore.text = gValue.UserData.RemainScore.ToString();
    }


    /// <summary>
    /// The count is compared with the cached value so spriteName is reassigned only on change; the
    /// name is "BlackMark" plus the count, so 3 gives "BlackMark3".
    /// </summary>
    void SetBlackMark()
    {
        if (prevBlackMark != gValue.UserData.BlackMarks)
        {
            prevBlackMark = gValue.UserData.BlackMarks;
            spriteBlackMark.spriteName = "BlackMark" + prevBlackMark.ToString();
        }
    }
    /// <summary>
    /// The name is compared with the sprite's current name rather than a cached value, and
    /// ConstValue maps the licence to that name.
    /// </summary>
    void SetLicence()
    {
        string lString = ConstValue.GetLicenceSpriteName(gValue.UserData.Licence);
        if (spriteLicence.spriteName != lString)
        {
            spriteLicence.spriteName = lString;
        }
    }
    /// <summary>
    /// Only spriteForward or spriteBack is checked as the marker for the pair, and all four sprites
    /// switch together when it shows the wrong direction.
    /// </summary>
    void SetDirect(bool direct)
    {
        if (direct)
        {
            if (!spriteForward.activeSelf)
            {
                spriteForward.SetActive(true);
                spriteForward1.SetActive(true);
                spriteBack.SetActive(false);
                spriteBack1.SetActive(false);
            }
        }
        else
        {
            if (!spriteBack.activeSelf)
            {
                spriteForward.SetActive(false);
                spriteForward1.SetActive(false);
                spriteBack.SetActive(true);
                spriteBack1.SetActive(true);
            }
        }

    }

    /// <summary>
    /// The fill's x scale becomes w times the template's x scale, while its y and z scale are kept.
    /// </summary>
    void SetTransformBarX(Transform te, Transform t, float w)
    {
        float teScale = te.localScale.x;
        t.localScale = new Vector3(w * teScale, t.localScale.y, t.localScale.z);
    }
    /// <summary>
    /// Height is half the template plus h times half, so h = 0 gives half the template and h = 1
    /// the whole of it; a template of 200 with h = 0.5 gives 150. Update passes 1 minus the input,
    /// so zero motor shows the full bar.
    /// </summary>
    void SetTransformBarY(Transform te, Transform t, float h)
    {
        float teScale = te.localScale.y * 0.5f;
        t.localScale = new Vector3(t.localScale.x, h * teScale + te.localScale.y * 0.5f, t.localScale.z);
    }
    void btnKeyClicked()
    {
    }
    void btnExitClicked()
    {

        // Data is saved before pausing, and a garbage collection is forced between the two steps.
        gValue.SaveData();
        System.GC.Collect();
        gValue.PauseLevel();
    }

    void btnRecordViewClicked()
    {
    }
    void btnSOSClicked()
    {
        gValue.ResetBus();
    }
}
