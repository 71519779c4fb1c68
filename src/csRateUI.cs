/*
 * Handles the rating prompt panel's three buttons: rating or declining sets Reserve1 to 1 on the
 * shared user data and saves it, while postponing only hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using P31RestKit;

public class csRateUI : MonoBehaviour {

    public csSelectPanel Global;

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    private void btnRateGoClick()
    {
        Global.UserData.Reserve1 = 1;
        Global.SaveData();


        Application.OpenURL("https://play.google.com/store/apps/details?id=com.bus.challenge3d");
        gameObject.SetActive(false);
    }

    private void btnLateClick()
    {
        // Leaves Reserve1 and saved data unchanged.
        gameObject.SetActive(false);
    }

    private void btnDontClick()
    {
        Global.UserData.Reserve1 = 1;
        Global.SaveData();

        gameObject.SetActive(false);
    }

    
}
