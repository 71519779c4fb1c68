/*
 * Runs a social panel with Facebook and Google leaderboard actions. Start caches five buttons and
 * a result label, disables the buttons and hides the SpriteProgress spinner. Update fades the
 * label and keeps looking for the object tagged "MainBus" until it has one. It then waits for that
 * object's csGlobal.fRecordView before it enables the buttons. A click sets a pending flag and
 * calls GameFacebook or GLeaderboard, and Update polls that library's fProcessing flag each frame
 * until it reports a result or the request times out after ConstValue.SocialMaxTime seconds. Both
 * request kinds share ButtonState and lblSocialResult, so the latest click decides the prefix
 * shown for either result.
 */
using UnityEngine;

public class csSocialManager : MonoBehaviour
{
    private csGlobal gValue;
    private GameObject MainBus;
    private UIButton btnPostScreen;
    private UIButton btnInvite;
    private UIButton btnSubmitFacebook;
    private UIButton btnSubmitGoogle;
    private UILabel lblSocialResult;
    private UIButton btnFBLogin;
    /// <summary>
    /// Set once the buttons have first been enabled, so the first-show step runs only once.
    /// </summary>
    private bool fShowed;
    /// <summary>
    /// True while a Facebook request is pending; processingTime is its elapsed time in seconds.
    /// </summary>
    private bool fButtonProcess;
    /// <summary>
    /// Same as fButtonProcess, but for the Google leaderboard request, timed by gProcessingTime.
    /// </summary>
    private bool fGButtonProcess;
    private float processingTime;
    private float gProcessingTime;
    /// <summary>
    /// Prefix such as "Posting screen ", set by the last clicked action and joined with "Success!"
    /// or "Failed!" when a result arrives.
    /// </summary>
    private string ButtonState = string.Empty;
    private void Start()
    {
        this.btnPostScreen = base.transform.FindChild("btnPostScreen").GetComponent<UIButton>();
        this.btnInvite = base.transform.FindChild("btnInvite").GetComponent<UIButton>();
        this.btnSubmitFacebook = base.transform.FindChild("btnSubmitFacebook").GetComponent<UIButton>();
        this.btnSubmitGoogle = base.transform.FindChild("btnSubmitGoogle").GetComponent<UIButton>();
        this.btnFBLogin = base.transform.FindChild("btnFBLogin").GetComponent<UIButton>();
        this.lblSocialResult = base.transform.FindChild("lblSocialResult").GetComponent<UILabel>();
        // Buttons stay disabled until Update finds csGlobal with fRecordView set.
        this.SetAllButtonDisable();
        this.lblSocialResult.text = string.Empty;
        this.fShowed = false;
        base.transform.FindChild("SpriteProgress").gameObject.SetActive(false);
    }
    private void Update()
    {
        // The alpha drops by 0.01 each frame, so a label shown at alpha 1 fades out in about 100
        // frames, whatever the frame rate.
        if (this.lblSocialResult.alpha > 0f)
        {
            this.lblSocialResult.alpha -= 0.01f;
            if (this.lblSocialResult.alpha < 0f)
            {
                this.lblSocialResult.alpha = 0f;
            }
        }
        // Nothing below can use gValue until FindMainBus has found the tagged object, so it is
        // retried every frame.
        if (this.MainBus == null)
        {
            this.FindMainBus();
        }
        else
        {
            // The panel stays inert, with its buttons disabled, until csGlobal.fRecordView becomes
            // true.
            if (!this.gValue.fRecordView)
            {
                return;
            }
            if (!this.fShowed)
            {
                this.fShowed = true;
                this.SetAllButtonEnable();
            }
            if (this.fButtonProcess)
            {
                // The request is treated as finished once GameFacebook.fProcessing reads false;
                // fProcessResult then picks the message.
                if (!GameFacebook.fProcessing)
                {
                    this.fButtonProcess = false;
                    if (GameFacebook.fProcessResult)
                    {
                        this.lblSocialResult.text = this.ButtonState + "Success!";
                    }
                    else
                    {
                        this.lblSocialResult.text = this.ButtonState + "Failed!\nTry again";
                    }
                    this.SetAllButtonEnable();
                    this.lblSocialResult.alpha = 1f;
                    this.SetAllButtonEnable();
                    base.transform.FindChild("SpriteProgress").gameObject.SetActive(false);
                }
                else
                {
                    // The Facebook poll has its own countdown, so a Google request pending at the
                    // same time neither speeds it up nor resets it.
                    this.processingTime += Time.deltaTime;
                    // On timeout the shared GameFacebook flags are cleared as well, so the next
                    // request starts from a clean state.
                    if (this.processingTime >= ConstValue.SocialMaxTime)
                    {
                        this.fButtonProcess = false;
                        this.processingTime = 0f;
                        GameFacebook.fProcessing = false;
                        GameFacebook.fProcessResult = false;
                        this.lblSocialResult.text = "Try again!";
                        this.SetAllButtonEnable();
                        base.transform.FindChild("SpriteProgress").gameObject.SetActive(false);
                    }
                    else
                    {
                        // The cast truncates: with a 30 s limit and 12.4 s elapsed, 17.6 becomes
                        // 17.
                        int secondsLeft = (int)(ConstValue.SocialMaxTime - this.processingTime);
                        this.lblSocialResult.text = secondsLeft.ToString();
                        this.lblSocialResult.alpha = 1f;
                    }
                }
            }
            // Same polling as the Facebook branch, but driven by GLeaderboard.fProcessing and
            // fProcessSuccess.
            if (this.fGButtonProcess)
            {
                if (!GLeaderboard.fProcessing)
                {
                    this.fGButtonProcess = false;
                    if (GLeaderboard.fProcessSuccess)
                    {
                        this.lblSocialResult.text = this.ButtonState + "Success!";
                    }
                    else
                    {
                        this.lblSocialResult.text = this.ButtonState + "Failed!";
                    }
                    this.SetAllButtonEnable();
                    this.lblSocialResult.alpha = 1f;
                    base.transform.FindChild("SpriteProgress").gameObject.SetActive(false);
                }
                else
                {
                    this.gProcessingTime += Time.deltaTime;
                    if (this.gProcessingTime >= ConstValue.SocialMaxTime)
                    {
                        this.fGButtonProcess = false;
                        this.gProcessingTime = 0f;
                        GLeaderboard.fProcessing = false;
                        GLeaderboard.fProcessSuccess = false;
                        this.lblSocialResult.text = "Try again!";
                        this.SetAllButtonEnable();
                        base.transform.FindChild("SpriteProgress").gameObject.SetActive(false);
                    }
                    else
                    {
                        int secondsLeft = (int)(ConstValue.SocialMaxTime - this.gProcessingTime);
                        this.lblSocialResult.text = secondsLeft.ToString();
                        this.lblSocialResult.alpha = 1f;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only forwards the click; Update tracks no login state, and the Facebook actions read
    /// GameFacebook.fLogined when clicked.
    /// </summary>
    private void btnFBLoginClick()
    {
        GameFacebook.FBLogin();
    }
    private void btnPostScreenClick()
    {
        // Without an available, logged-in Facebook session, only the message is shown and no
        // request flag is set.
        if (!GameFacebook.Avaliable || !GameFacebook.fLogined)
        {
            this.lblSocialResult.text = "Not Logined!\nYou have to try again after login";
            this.lblSocialResult.alpha = 1f;
            return;
        }
        // Ignores the click while a Facebook request is still pending.
        if (this.fButtonProcess)
        {
            return;
        }
        // The flag and timer are set before the call, so Update starts polling and counting down
        // on the next frame.
        this.fButtonProcess = true;
        this.processingTime = 0f;
        this.ButtonState = "Posting screen ";
        this.SetAllButtonDisable();
        GameFacebook.PostScreen();
        base.transform.FindChild("SpriteProgress").gameObject.SetActive(true);
    }
    private void btnInviteClick()
    {
        if (!GameFacebook.Avaliable || !GameFacebook.fLogined)
        {
            this.lblSocialResult.text = "Not Logined!\nYou have to try again after login";
            this.lblSocialResult.alpha = 1f;
            return;
        }
        if (this.fButtonProcess)
        {
            return;
        }
        this.fButtonProcess = true;
        this.processingTime = 0f;
        this.ButtonState = "Inviting friends ";
        this.SetAllButtonDisable();
        base.transform.FindChild("SpriteProgress").gameObject.SetActive(true);
        GameFacebook.InvitePlayer();
    }
    private void btnSubmitFacebookClick()
    {
        if (!GameFacebook.Avaliable || !GameFacebook.fLogined)
        {
            this.lblSocialResult.text = "Not Logined!\nYou have to try again after login";
            this.lblSocialResult.alpha = 1f;
            return;
        }
        if (this.fButtonProcess)
        {
            return;
        }
        this.fButtonProcess = true;
        this.processingTime = 0f;
        this.ButtonState = "Submitting to Facebook ";
        // The score is packed as LastUpdateScore * 100000 + (Licence % 10) * 10000 + base.
        // Example: LastUpdateScore 2, Licence 13, Score 700 gives 200000 + 30000 + (700 + 5000) =
        // 235700.
        uint score = 0u;
        // Reads the saved user data from disk on each click, not from gValue.UserData.
        csSaveLoad saveLoad = new csSaveLoad();
        csUserData userData = saveLoad.LoadXML();
        // Casting a negative int to uint wraps to a very large value, which then dominates the
        // packed score.
        uint part = (uint)userData.LastUpdateScore;
        score = part * 100000u;
        part = (uint)userData.Licence;
        uint licenceBonus = 0u;
        // A licence of 10 or more adds a 5000 bonus to the base part, and only its last digit goes
        // into the 10000s place.
        if (part >= 10u)
        {
            licenceBonus = 5000u;
        }
        part %= 10u;
        score += part * 10000u;
        // With no licence, the base part is the current level score from csGlobal instead of the
        // saved score.
        if (userData.Licence <= 0)
        {
            part = (uint)this.gValue.LevelScore;
        }
        else
        {
            part = (uint)userData.Score + licenceBonus;
        }
        score += part;
        this.SetAllButtonDisable();
        base.transform.FindChild("SpriteProgress").gameObject.SetActive(true);
        GameFacebook.SaveScore(score);
    }
    private void btnSubmitGoogleClick()
    {
        // Unlike the Facebook actions, this checks no login and leaves the buttons enabled; only
        // fGButtonProcess stops a repeat.
        if (this.fGButtonProcess)
        {
            return;
        }
        this.fGButtonProcess = true;
        this.gProcessingTime = 0f;
        this.ButtonState = "Submitting to Google Leaderboard ";
        // Example: Licence 3 and LevelScore 4521 give 304521. The leaderboard is picked by
        // GameLevel + 1.
        int value = this.gValue.UserData.Licence * 100000 + (int)this.gValue.LevelScore;
        base.transform.FindChild("SpriteProgress").gameObject.SetActive(true);
        GLeaderboard.SubmitScore(ConstValue.GetLeaderboardID(this.gValue.GameLevel + 1), value);
    }
    private void FindMainBus()
    {
        // Takes the first object with the tag; gValue is set only after one is found.
        GameObject[] buses = GameObject.FindGameObjectsWithTag("MainBus");
        if (buses.Length > 0)
        {
            this.MainBus = buses[0];
        }
        if (this.MainBus == null)
        {
            return;
        }
        this.gValue = this.MainBus.GetComponent<csGlobal>();
    }
    /// <summary>
    /// All five buttons, including Facebook login, are always switched together.
    /// </summary>
    private void SetAllButtonEnable()
    {
        this.btnPostScreen.isEnabled = true;
        this.btnInvite.isEnabled = true;
        this.btnSubmitFacebook.isEnabled = true;
        this.btnSubmitGoogle.isEnabled = true;
        this.btnFBLogin.isEnabled = true;
    }
    private void SetAllButtonDisable()
    {
        this.btnPostScreen.isEnabled = false;
        this.btnInvite.isEnabled = false;
        this.btnSubmitFacebook.isEnabled = false;
        this.btnSubmitGoogle.isEnabled = false;
        this.btnFBLogin.isEnabled = false;
    }
}
