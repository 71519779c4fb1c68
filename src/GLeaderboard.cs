using UnityEngine;

/// <summary>
/// Submits a score to the platform leaderboard; fProcessing is set until the answer comes, and
/// fProcessSuccess tells how it went.
/// </summary>
public class GLeaderboard {

	public static bool fProcessing = false;
	public static bool fProcessSuccess = false;

	public static void SubmitScore(string id, int value){
		fProcessing = true;
		Social.ReportScore(value, id, (bool success) => {
			fProcessSuccess = success;
			fProcessing = false;
		});
	}
}
