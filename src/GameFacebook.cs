/*
 * Drives the game's Facebook features on Android through the Prime31 plugin: login, publish
 * permissions, posting a score, reading the app leaderboard, posting a screenshot and opening an
 * invite dialog. All state is static, and callers poll fProcessing and fProcessResult for the
 * outcome of the latest action. Each public action first checks the session and permissions. If
 * either is missing, it records itself in nextAction, keeping the score in tempScore, and starts a
 * login or a reauthorization. The session-opened and reauthorization-succeeded handlers then call
 * OnNextAction to resume it. That resume path needs Init to have subscribed the handlers, which
 * FBLogin does on its first call. After most completed actions, GetMyScore is called if the
 * player's own id is still unknown.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Prime31;
using System.IO;

public class GameFacebook:MonoBehaviour {
	
	/// <summary>
	/// Created on first use by PostScreen to host the screenshot coroutine, because a static method
	/// cannot start a coroutine itself.
	/// </summary>
	public static GameFacebook instance;
	//Initialize/////////////////////
	public static bool Avaliable = false;
	static string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";
	
	static string ICON_URL = "http://www.game-site.example/fbicon.png";
	static string GAME_URL = "https://play.google.com/store/apps/details?id=com.bus.challenge3d";
	
	/// <summary>
	/// Action tokens compared by string equality in OnNextAction and the callbacks; any other value
	/// makes OnNextAction do nothing.
	/// </summary>
	static string NEXT_ACTION_NONE = "NextActionNone";
	static string NEXT_ACTION_POST_SCORE = "NextActionPostScore";
	static string NEXT_ACTION_POST_SCREEN = "NextActionPostScreen";
	static string NEXT_ACTION_POST_REQUEST_PERMISSION = "NextActionRequestPermission";
	static string NEXT_ACTION_GET_LEADERBOARD = "NextActioinGetLeaderboard";
	static string NEXT_ACTION_INVITE = "NextActioinInvite";
	/// <summary>
	/// Stored in currentId when the own-score lookup fails or returns no entry; the completion
	/// handlers treat it like an empty id and look up again.
	/// </summary>
	static string NOTFOUND = "NotFound";
	
	
	/// <summary>
	/// Pending action resumed after login or reauthorization; reset to none on failure and when an
	/// action completes.
	/// </summary>
	static string nextAction = NEXT_ACTION_NONE;
	
	/// <summary>
	/// Set true when an action starts and false on completion or login failure; an action still
	/// waiting for login or permissions leaves it true.
	/// </summary>
	public static bool fProcessing = false;
	public static bool fProcessResult = false;
	/// <summary>
	/// Score kept across a login or reauthorization so that OnNextAction can post the same value.
	/// </summary>
	static uint tempScore;
	
	/// <summary>
	/// Parallel lists rebuilt by OnLeaderboardComplete, in which index i of all three refers to the
	/// same leaderboard entry.
	/// </summary>
	public static List<string> userListNames;
	public static List<string> userAvatarStrs;
	public static List<uint> userListScores;
	
	public static uint FacebookScore;
	public static string currentId;
	public static string currentName;
	
	public static bool fLogined = false;
	
	static int leaderboardTotal;
	static int leaderboardCount;
	
	/// <summary>
	/// Calling this twice would add a second subscription to each event, so FBLogin guards it with
	/// Avaliable.
	/// </summary>
	public static void Init()
	{
		FacebookAndroid.init(true);
		
		FacebookManager.sessionOpenedEvent += LoginSuccess;
		FacebookManager.reauthorizationSucceededEvent += ReauthSuccess;
		FacebookManager.loginFailedEvent += LoginFailed;
		FacebookManager.reauthorizationFailedEvent += ReauthFailed;
		
		currentId = string.Empty;
	}
	
	//Login/////////////////////
	
    public static bool loggedIn {
		get
		{
			// Asks the plugin each time instead of caching, so a session that expired or was
			// logged out is seen at once.
			return FacebookAndroid.isSessionValid();
		}
	}
	/// <summary>
	/// Removes the session-opened and reauthorization-succeeded handlers; OnApplicstionQuit calls
	/// it.
	/// </summary>
	static void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= LoginSuccess;
		FacebookManager.reauthorizationSucceededEvent -= ReauthSuccess;
	}
	
	//after login, check permissions and run the pending action
	static void LoginSuccess()
	{
		// Passing true means that missing publish permissions start a reauthorization, and the
		// pending action then waits for ReauthSuccess instead of running here.
		bool validPermission = CheckPermissions(true);
		
		if(validPermission && nextAction != NEXT_ACTION_NONE)
		{
			OnNextAction();
		}
	}
	
	static void LoginFailed(Prime31.P31Error error)
	{
		// Clearing nextAction keeps a later, unrelated login from resuming an action the user
		// abandoned.
		fProcessing = false;
		fProcessResult = false;
		nextAction = NEXT_ACTION_NONE;
	}

	static void ReauthSuccess()
	{
		// Passes false so that a refused permission does not start another reauthorization from
		// this success handler; the result is read back through permissionIsValid.
		CheckPermissions(false);
		
		if(permissionIsValid && nextAction != NEXT_ACTION_NONE)
		{
			OnNextAction();
		}
		// fLogined is set only here, so FBLogin's early return applies only after a successful
		// reauthorization.
		fLogined = true;
	}
	
	static void ReauthFailed(Prime31.P31Error error)
	{
		fProcessing = false;
		fProcessResult = false;
		nextAction = NEXT_ACTION_NONE;
	}
	
	/// <summary>
	/// Each branch calls back into a public action, which checks the session and permissions again
	/// and may defer once more.
	/// </summary>
	static void OnNextAction()
	{
		if(nextAction == NEXT_ACTION_POST_SCREEN)
		{
			PostScreen();
		}
		else if(nextAction == NEXT_ACTION_POST_SCORE)
		{
			SaveScore(tempScore);
		}
		else if(nextAction == NEXT_ACTION_INVITE)
		{
			InvitePlayer();
		}
		else if(nextAction == NEXT_ACTION_GET_LEADERBOARD)
		{
			GetLeaderBoard();
		}
		else if(nextAction == NEXT_ACTION_NONE)
		{
			fProcessing = false;
		}
	}
	
	public static void Login()
	{
		FacebookScore = 0;
				
		// Login asks only for this read permission; publish permissions are requested separately
		// through reauthorization.
		string[] rights = { "email"};
		FacebookAndroid.loginWithReadPermissions(rights);
	}
	
	public static void FBLogin()
	{
		if(fLogined)
		{
			return;
		}
		
		if(!Avaliable)
		{
			Init();
			Avaliable = true;
		}
		
		// Clearing the pending action means a plain login resumes nothing.
		nextAction = NEXT_ACTION_NONE;
		Login();
		// Publish permissions are requested at once, without waiting for the login callback.
		RequestPermissions();
	}
	
	public static void Logout()
	{
			FacebookAndroid.logout();
			
			// Dropping the cached permissions makes the next CheckPermissions read the session's
			// list afresh.
			currentPermissions = null;
			fLogined = false;
	}
	
	static bool permissionIsValid;
	static List<object> currentPermissions;
	
	/// <summary>
	/// Counts how many of "email" and "publish_actions" appear, and the check passes at two or
	/// more. Example: the session list ["email", "publish_actions", "public_profile"] counts 2 and
	/// gives true, while ["email"] counts 1 and gives false, which also triggers RequestPermissions
	/// when requestIfNeeded is set. When not logged in it returns false and leaves
	/// permissionIsValid unchanged.
	/// </summary>
	public static bool CheckPermissions(bool requestIfNeeded = true)
	{
		if(!loggedIn)
		{
			return false;
		}
		
		bool result = false;
		int countNeedPermission = 0;
		bool notExistReadPermission = false;
		
		List<object> currentPerm;
		currentPerm = FacebookAndroid.getSessionPermissions();
		
		if(currentPermissions != null)
		{
			// The cached list wins over the session's list whenever it is set; RequestPermissions
			// and Logout clear it.
			currentPerm = currentPermissions;
		}
		
		if(currentPerm != null && currentPerm.Count > 0)
		{
			currentPermissions = new List<object>(currentPerm);
			
			// The foreach casts each element to string, so a non-string element would throw
			// InvalidCastException.
			foreach(string perm in currentPerm)
			{
				if(perm == "email" || perm == "publish_actions")
				{
					countNeedPermission += 1;
				}
			}
		}
		
		if(countNeedPermission >= 2)
		{
			result = true;
		}
		
		if(requestIfNeeded && !result)
		{
			RequestPermissions();
		}
		
		permissionIsValid = result;
		
		return result;
	}
	
	
	public static void RequestPermissions()
	{
		// Clearing the cache makes the check after reauthorization see the newly granted
		// permissions.
		currentPermissions = null;
		
		string[] writeRight = new string[] {"publish_actions", "manage_friendlists"};
	
		FacebookAndroid.reauthorizeWithPublishPermissions(writeRight, FacebookSessionDefaultAudience.Everyone);
	}
	//Process//
	//Check Login//CheckPermission//Request Permission, Post Score
	
	public static void SaveScore(uint score)
	{
		// Stays true until OnPostScoreComplete, or until a failed login or reauthorization clears
		// it.
		fProcessing = true;
		
		bool valid = FacebookAndroid.isSessionValid();
		
		if(!valid)
		{
			//Login And Request Again...
			nextAction = NEXT_ACTION_POST_SCORE;
			tempScore = score;
			Login();
			return;
		}
		
	
		bool havepermission = CheckPermissions(true);
		
		// CheckPermissions has already requested the permissions here, so only the pending action
		// is recorded.
		if(!havepermission)
		{
			tempScore = score;
            nextAction = NEXT_ACTION_POST_SCORE;
            return;
		}
		
		string url = "me/scores";
		Dictionary<string, object> dics = new Dictionary<string, object>();
		// The score is sent as a decimal string.
		dics.Add("score", score.ToString());
		
		Facebook.instance.graphRequest(url, HTTPVerb.POST, dics, OnPostScoreComplete);
	}

	static void OnPostScoreComplete(string error, object result)
	{
		Prime31.Utils.logObject(result );
		
		fProcessing = false;
		// A null or empty error string counts as success in every completion handler.
		if(error == null || error == string.Empty)
		{
			fProcessResult = true;
		}
		else
		{
			fProcessResult = false;
		}
		
		nextAction = NEXT_ACTION_NONE;
		// Once currentId holds a real id, completed actions stop looking up the player's own
		// score.
		if(currentId == string.Empty || currentId == NOTFOUND)
		{
			GetMyScore();
		}
	}
	
	
	public static void GetMyScore()
	{
		string url = "me/scores";
		Facebook.instance.graphRequest(url, HTTPVerb.GET, OnGetScoreComplete);
	}
	
	/// <summary>
	/// Reads only the first entry of the "data" list: its "score" becomes FacebookScore, and its
	/// user's "id" and "name" become currentId and currentName. An empty list or an error sets
	/// NOTFOUND, an empty name and a score of 0.
	/// </summary>
	static void OnGetScoreComplete(string error, object result)
	{
		if(error == null || error == string.Empty)
		{
		var dict = result as IDictionary;
		var data = dict["data"] as IList;
		if(data == null || data.Count == 0)
		{
			currentId= NOTFOUND;
			currentName = string.Empty;
			FacebookScore = 0;
			return;
		}
		var entry = data[0] as IDictionary;
		
		var user= entry["user"] as IDictionary;
			
		uint score = Convert.ToUInt32(entry["score"]);
			
		currentId = Convert.ToString(user["id"]);
			
		currentName = Convert.ToString(user["name"]);
			
		FacebookScore = score;
		}
		else
		{
			currentId= NOTFOUND;
			currentName = string.Empty;
			FacebookScore = 0;
		}
		
	}
	
	//Check authorized, working
	public static void GetLeaderBoard()
	{
		// Same flow as SaveScore: log in if needed, request permissions if needed, then send the
		// request.
		fProcessing = true;
		//not logined, login required.
		if(!loggedIn)
		{
			nextAction = NEXT_ACTION_GET_LEADERBOARD;
			Login();
			return;
		}
		//Permission Required
		bool havepermission = CheckPermissions(true);
		
		if(!havepermission)
		{
            nextAction = NEXT_ACTION_GET_LEADERBOARD;
            return;
		}
		
		// Reads the scores of the whole app, not just the player's.
		string url = "/" + FB_APP_ID + "/scores";
						
		Facebook.instance.graphRequest(url, OnLeaderboardComplete);
	}
	
	/// <summary>
	/// On success it replaces all three lists with new ones built from "data"; on error the
	/// previous lists are left as they were.
	/// </summary>
	static void OnLeaderboardComplete(string error, object result)
	{
		fProcessing = false;
		nextAction = NEXT_ACTION_NONE;
		
		if(error == null || error == string.Empty)
		{
			fProcessResult = true;
			var dict = result as IDictionary;
			var data = dict["data"] as IList;
			
			userListNames = new List<string>();
			userListScores = new List<uint>();
			userAvatarStrs = new List<string>();
			
			// The total is the number of entries returned, and the counter restarts at 0.
			leaderboardTotal = data.Count;
			leaderboardCount = 0;
			
			for(int i=0;i<data.Count;i++)
			{
				var newdict = data[i] as IDictionary;
				var newuser= newdict["user"] as IDictionary;
			
				uint newscore = Convert.ToUInt32(newdict["score"]);
			
				string newid = Convert.ToString(newuser["id"]);
			
				string newname = Convert.ToString(newuser["name"]);
			   	
				// Only the picture address for each user id is stored; nothing is downloaded here.
				string urlAvatar = "http://graph.facebook.com/" + newid + "/picture";
				userListNames.Add(newname);
				userListScores.Add(newscore);
				userAvatarStrs.Add(urlAvatar);
			}
		}
		else
		{
			fProcessResult = false;
		}
		
		if(currentId == string.Empty || currentId == NOTFOUND)
		{
			GetMyScore();
		}
	}
	
	//CaptureScreenShot
	//Post photos
	//Check permission
	public static void PostScreen()
	{
		fProcessing = true;
		//if not logined, Login and run the posting afterwards.
		if(!loggedIn)
		{
			nextAction = NEXT_ACTION_POST_SCREEN;
			Login();
			return;
		}
		//Permission Required
		bool havepermission = CheckPermissions(true);
		
		if(!havepermission)
		{
            nextAction = NEXT_ACTION_POST_SCREEN;
            return;
		}
		
		string imageFile = "screenshot";
		// The same file name is used every time, so each capture overwrites the previous one.
		string imageFilePath = Application.persistentDataPath + "/" + imageFile;
		
		// The file name is relative, so the screenshot is read back from persistentDataPath. It is
		// written at the end of the frame, so the last one is deleted and a coroutine waits for the
		// new file before reading it.
		File.Delete(imageFilePath);
		Application.CaptureScreenshot(imageFile);
		
		if(instance == null)
		{
			// The host object survives scene loads, so the coroutine and later calls keep their
			// host.
			instance = new GameObject("GameFacebook").AddComponent<GameFacebook>();
			DontDestroyOnLoad(instance.gameObject);
		}
		instance.StartCoroutine(PostScreenFile(imageFilePath));
    }

	/// <summary>
	/// Polls once per frame until the capture file exists, then reads its bytes and posts them with
	/// a fixed caption.
	/// </summary>
	static IEnumerator PostScreenFile(string imageFilePath)
	{
		while(!File.Exists(imageFilePath))
		{
			yield return null;
		}
		byte[] screenshot = File.ReadAllBytes(imageFilePath);
        Facebook.instance.postImage(screenshot, "I have updated my Score.\nhttps://play.google.com/store/apps/details?id=com.bus.challenge3d\nhttps://itunes.apple.com/us/app/bus-challenge-3d-free/id735164545?mt=8", OnCompletePostScreen );
	}

    /// <summary>
    /// Same completion handling as OnPostScoreComplete.
    /// </summary>
    public static void OnCompletePostScreen(string error, object result)
    {
        fProcessing = false;
		if(error == null || error == string.Empty)
		{
			fProcessResult = true;
		}
		else
		{
			fProcessResult = false;
		}
		nextAction = NEXT_ACTION_NONE;
		
		if(currentId == string.Empty || currentId == NOTFOUND)
		{
			GetMyScore();
		}
    }
    
	/// <summary>
	/// Reports success as soon as the dialog is shown; the user's choice in the dialog is not
	/// waited for.
	/// </summary>
	public static void InvitePlayer()
	{
		fProcessing = true;
		if(!loggedIn)
		{
			nextAction = NEXT_ACTION_INVITE;
			Login();
			return;
		}
		
		//Permission Required
		bool havepermission = CheckPermissions(true);
		
		if(!havepermission)
		{
            nextAction = NEXT_ACTION_INVITE;
            return;
		}
		
		
		string titleInvite = "Let's learn driving together!";
		string messageInvite = "https://itunes.apple.com/us/app/bus-challenge-3d-free/id735164545?mt=8" + "\n" + "https://play.google.com/store/apps/details?id=com.bus.challenge3d";
		
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["message"] = messageInvite;
		data["title"] = titleInvite;
		FacebookAndroid.showDialog ("apprequests", data);
		
		fProcessing = false;
		fProcessResult = true;
		nextAction = NEXT_ACTION_NONE;
		if(currentId == string.Empty || currentId == NOTFOUND)
		{
			GetMyScore();
		}
	}
	
	/// <summary>
	/// Static, so Unity does not call it; host code must call it, and it only runs OnDisable.
	/// </summary>
	public static void OnApplicstionQuit()
	{
		OnDisable();
	}
}
