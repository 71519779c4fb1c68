// Stand-in for the Prime31 Facebook plug-in, a sign-in and graph service that is not rebuilt.
// Login opens a local session with the permissions asked and raises the matching events, unless
// userCancels (set by a caller only) makes the user turn the dialog down. The graph answers
// through its callback from the scores posted to it.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class P31Error
	{
		public string message;
		public P31Error(string message) { this.message = message; }
	}

	public enum HTTPVerb { GET, POST }

	public static class Utils
	{
		public static void logObject(object obj) { UnityEngine.Debug.Log(obj); }
	}
}

public enum FacebookSessionDefaultAudience { OnlyMe, Friends, Everyone }

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<Prime31.P31Error> loginFailedEvent;
	public static event Action<Prime31.P31Error> reauthorizationFailedEvent;

	internal static void Opened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
	internal static void Reauthorized() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
	internal static void LoginFailed(string why) { if (loginFailedEvent != null) loginFailedEvent(new Prime31.P31Error(why)); }
	internal static void ReauthorizationFailed(string why) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(new Prime31.P31Error(why)); }
}

public static class FacebookAndroid
{
	public static bool userCancels;
	/// <summary>The dialogs shown, as "method: title".</summary>
	public static readonly List<string> dialogs = new List<string>();
	static List<object> permissions;

	public static void init(bool printDebug) { }

	public static bool isSessionValid() { return permissions != null; }

	public static List<object> getSessionPermissions() { return permissions == null ? null : new List<object>(permissions); }

	public static void loginWithReadPermissions(string[] asked)
	{
		if (userCancels) { FacebookManager.LoginFailed("login cancelled"); return; }
		permissions = new List<object>(asked);
		FacebookManager.Opened();
	}

	public static void reauthorizeWithPublishPermissions(string[] asked, FacebookSessionDefaultAudience audience)
	{
		if (permissions == null) { FacebookManager.ReauthorizationFailed("no session"); return; }
		foreach (string p in asked) if (!permissions.Contains(p)) permissions.Add(p);
		FacebookManager.Reauthorized();
	}

	public static void logout() { permissions = null; }

	public static void showDialog(string method, Dictionary<string, string> parameters)
	{
		dialogs.Add(method + ": " + parameters["title"]);
	}
}

namespace Prime31
{
	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();
		/// <summary>The one player of this local session.</summary>
		public const string MyId = "1", MyName = "Player";
		uint? score;

		public void graphRequest(string path, Action<string, object> completion) { graphRequest(path, HTTPVerb.GET, null, completion); }
		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completion) { graphRequest(path, verb, null, completion); }

		/// <summary>me/scores takes the player's score; me/scores and /APPID/scores list it once posted.</summary>
		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completion)
		{
			if (!FacebookAndroid.isSessionValid()) { completion("no session", null); return; }
			if (!path.EndsWith("/scores")) { completion("unknown path " + path, null); return; }
			if (verb == HTTPVerb.POST) {
				score = uint.Parse((string)parameters["score"]);
				completion(null, true);
				return;
			}
			List<object> data = new List<object>();
			if (score.HasValue)
				data.Add(new Dictionary<string, object> { { "score", score.Value }, { "user", new Dictionary<string, object> { { "id", MyId }, { "name", MyName } } } });
			completion(null, new Dictionary<string, object> { { "data", data } });
		}

		public void postImage(byte[] image, string message, Action<string, object> completion)
		{
			completion(null, true);
		}
	}
}
