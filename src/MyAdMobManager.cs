/*
 * Wraps the AdMob Android plugin behind static calls. Init hooks the plugin's banner and
 * interstitial events once. The banner methods keep fBannerCreated in step with whether a banner
 * exists, so show, hide and refresh know whether to create one or act on it. ShowInterstital
 * requests an interstitial, and the received-event handler then displays it; the creating methods
 * call Init themselves, so callers need not.
 */
using UnityEngine;

public class MyAdMobManager : MonoBehaviour {
    public static bool fBannerCreated;
    public static bool fProcessing;
    public static int ShowTimes;
    public static bool fInited = false;
    void Start() {

        
	}
	public static void Init()
	{
		// This guard keeps repeated calls from subscribing the handlers twice, which would make
		// each event run them twice.
		if(fInited) return;
		fInited = true;
		AdMobAndroidManager.receivedAdEvent += ADSuccess;
		AdMobAndroidManager.failedToReceiveAdEvent += ADFailed;
		
		AdMobAndroidManager.interstitialReceivedAdEvent += InterstitialRecievedSuccess;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent += InterstitialFailedToReceivAdEvent;
	}
	
	public static void CreateBannerTop()
	{
		if(!fInited ) Init();
		// A second call refreshes the existing banner instead of creating another.
		if(fBannerCreated) 
		{
			AdMobAndroid.refreshAd();
		}
		else
		{
			fBannerCreated = true;
	        AdMobAndroid.createBanner("ca-app-pub-0000000000000000/0000000001",AdMobAndroidAd.BANNER, AdMobAdPlacement.TOP_CENTER);
		}
	}
	
	public static void CreateBannerBottom()
	{
		// Unlike CreateBannerTop, this neither calls Init nor checks fBannerCreated, so each call
		// issues a new createBanner.
		fBannerCreated = true;
        AdMobAndroid.createBanner("ca-app-pub-0000000000000000/0000000001", AdMobAndroidAd.BANNER, AdMobAdPlacement.BOTTOM_CENTER);
	}
	
	public static void ShowBanner()
	{
		// With no banner, at first or after DestroyBanner, the call creates the top banner instead
		// of unhiding it; other calls just unhide.
		if(!fBannerCreated) 
		{
			CreateBannerTop();
			return;
		}
		AdMobAndroid.hideBanner(false);
	}
	
	public static void HideBanner()
	{
		if(!fBannerCreated) 
		{
			return;
		}
		AdMobAndroid.hideBanner(true);
	}
	
	public static void DestroyBanner()
	{
        AdMobAndroid.destroyBanner();
		fBannerCreated = false;
	}
	
	public static void RefreshAD()
	{
		if(!fInited) return;
		if(!fBannerCreated) return;
		AdMobAndroid.refreshAd();
	}
	
	public static void ADSuccess()
	{

	}
	
	public static void ADFailed(string error)
	{

	}
	
	public static void ShowInterstital()
	{
		if(!fInited ) Init();
		fProcessing = true;
		
		// ShowTimes cycles through 0 to 5. Counts 0, 1 and 2 request the first unit and counts 3,
		// 4 and 5 the second, so the two alternate in runs of three.
		if(ShowTimes < 3)
		{
			AdMobAndroid.requestInterstital("ca-app-pub-0000000000000000/0000000002");
		}
		else
		{
			AdMobAndroid.requestInterstital("ca-app-pub-0000000000000000/0000000003");
		}
        ShowTimes = (ShowTimes + 1) % 6;
	}
	
	static public void InterstitialRecievedSuccess()
	{
		// The ad is displayed as soon as it loads, and fProcessing is cleared after the display
		// call.
		AdMobAndroid.displayInterstital();

		fProcessing = false;
	}
	static public void InterstitialFailedToReceivAdEvent(string error)
	{
		fProcessing = false;
		// A failed load takes one off the shared ConstValue.ADFullShowTimes counter.
		ConstValue.ADFullShowTimes--;

	}

    void Update() {

    }
}
