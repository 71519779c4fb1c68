// Stand-in for the Prime31 AdMob plug-in, an ad service that is not rebuilt: it keeps every call
// made to it, and answers each banner or interstitial request with the received event.
using System;
using System.Collections.Generic;

public enum AdMobAndroidAd { BANNER }

public enum AdMobAdPlacement { TOP_CENTER, BOTTOM_CENTER }

public static class AdMobAndroidManager
{
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action interstitialReceivedAdEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;

	internal static void Received() { if (receivedAdEvent != null) receivedAdEvent(); }
	internal static void InterstitialReceived() { if (interstitialReceivedAdEvent != null) interstitialReceivedAdEvent(); }
}

public static class AdMobAndroid
{
	/// <summary>Every call made, in order, such as "createBanner TOP_CENTER" or "hideBanner True".</summary>
	public static readonly List<string> calls = new List<string>();

	public static void createBanner(string unitId, AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		calls.Add("createBanner " + placement);
		AdMobAndroidManager.Received();
	}

	public static void refreshAd()
	{
		calls.Add("refreshAd");
		AdMobAndroidManager.Received();
	}

	public static void hideBanner(bool hide) { calls.Add("hideBanner " + hide); }
	public static void destroyBanner() { calls.Add("destroyBanner"); }

	public static void requestInterstital(string unitId)
	{
		calls.Add("requestInterstital " + unitId);
		AdMobAndroidManager.InterstitialReceived();
	}

	public static void displayInterstital() { calls.Add("displayInterstital"); }
}
