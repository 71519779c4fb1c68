using UnityEngine;

/// <summary>
/// Values shared by every scene for the whole app session.
/// </summary>
public class ConstValue {

	// Seconds played since the last full-screen ad, and how many have been shown.
	public static float AdTime = 0f;
	public static int ADFullShowTimes = 0;
	public static float ADFullInterval = 180f;

	// Set once the top view or the back view has been used, so its hint is not shown again.
	public static bool fTopShowed = false;
	public static bool fBackShowed = false;

	// Seconds a social request may take before the panel gives up.
	public static float SocialMaxTime = 10f;

	/// <summary>
	/// The licence sprite is named after its SaveStructure.GameItems.LicenceType, e.g. 2 gives
	/// "ExType".
	/// </summary>
	public static string GetLicenceSpriteName(int licence){
		return ((SaveStructure.GameItems.LicenceType)licence).ToString();
	}

	/// <summary>
	/// Leaderboards are numbered by the one-based level.
	/// </summary>
	public static string GetLeaderboardID(int level){
		return "leaderboard_level" + level.ToString();
	}
}
