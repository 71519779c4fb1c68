using System;
using UnityEngine;

/// <summary>
/// Builds the scenes as the engine would load them, and plays them as a player would: frames at a
/// fixed step, the mouse in GUI coordinates (y down), and buttons clicked through SendMessage as
/// NGUI does.
/// </summary>
public static class Scenes
{
	public const float Step = 0.02f;
	public static float Clock;

	public static void Setup(string saveFolder)
	{
		Engine.Reset();
		Screen.width = 1280;
		Screen.height = 720;
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.persistentDataPath = saveFolder;
		Application.loadedLevelName = string.Empty;
		Input.mouseButtons[0] = false;
		Clock = 0f;
	}

	/// <summary>Runs frames for the given seconds, calling each about once a second.</summary>
	public static void Run(float seconds, Action each = null)
	{
		for (int i = 0, n = (int)Math.Round(seconds / Step); i < n; i++) {
			Engine.Frame(Step);
			Clock += Step;
			if (each != null && Math.Abs(Clock - Math.Round(Clock)) < Step / 2) each();
		}
	}

	public static void Press(float guiX, float guiY)
	{
		Input.mouseButtons[0] = true;
		Input.mousePosition = new Vector3(guiX, Screen.height - guiY, 0);
	}

	public static void Release() { Input.mouseButtons[0] = false; }

	/// <summary>Drags the mouse along an arc around a centre, from one angle to another in degrees.</summary>
	public static void Arc(Vector2 centre, float radius, float from, float to, float seconds)
	{
		int n = (int)(seconds / Step);
		for (int i = 0; i <= n; i++) {
			float a = (from + (to - from) * i / n) * Mathf.Deg2Rad;
			Press(centre.x + radius * Mathf.Cos(a), centre.y + radius * Mathf.Sin(a));
			Run(Step);
		}
		Release();
	}

	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent == null ? null : parent.transform);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static GameObject Panel(string name, Type script, string[] plain, Type widget, params string[] widgets)
	{
		GameObject panel = Child(null, name);
		foreach (string n in plain) Child(panel, n);
		foreach (string n in widgets) Child(panel, n, widget);
		panel.AddComponent(script);
		return panel;
	}

	public static T Find<T>(GameObject panel, string child) where T : class
	{
		return panel.transform.FindChild(child).gameObject.GetComponent<T>();
	}

	public static GameObject MainBus()
	{
		return GameObject.FindGameObjectsWithTag("MainBus")[0];
	}

	/// <summary>The bonus scene: the dashboard, whose Start loads the bus, and the UI camera.</summary>
	public static GameObject Bonus()
	{
		Child(null, "NGUICamera", typeof(Camera)).tag = "tagNGUICam";
		Child(null, "Analytics", typeof(GoogleAnalytics));
		GameObject board = Panel("BLBoard", typeof(csBLBoardNGUI),
			new[] { "spriteDirectionBarF", "spriteForward", "spriteDirectionBarB", "spriteBack", "spriteHealthBarTe", "spriteHealthBar",
				"spriteAccelTe", "spriteAccel", "spriteBrakeTe", "spriteBrake", "spriteHandler", "spriteVNiddle", "spriteBLMT", "spriteBRMT" },
			typeof(UILabel), "lblResultScore", "lblRemainScore", "lblScoreSpeed", "lblLicence");
		Child(board, "spriteBlackMark", typeof(UISprite));
		Child(board, "spriteLicence", typeof(UISprite));
		Child(board, "ScoreUpFlash", typeof(ParticleSystem));
		return board;
	}

	public static GameObject Board, Results, Social;

	/// <summary>
	/// The main level scene: the dashboard, whose Start loads the bus, the results and social
	/// panels, the wheel particles, the bonus mark, the replay camera and the view hints.
	/// </summary>
	public static void Level()
	{
		GameObject particles = Child(null, "WheelParticles");
		particles.tag = "WLPART";
		foreach (string n in new[] { "FLParticle", "FRParticle", "BLParticle", "BRParticle" }) Child(particles, n, typeof(ParticleSystem));
		Child(null, "BonousMark", typeof(UISprite), typeof(ParticleSystem), typeof(csBonousFlash)).tag = "BonousMark";
		Child(null, "RecordCamera", typeof(Camera)).tag = "CustomCamera";
		Child(null, "Analytics", typeof(GoogleAnalytics));
		Board = Panel("Board", typeof(csBoardNGI),
			new[] { "spriteDirectionBarF", "spriteForward", "spriteDirectionBarB", "spriteBack", "spriteHealthBarTe", "spriteHealthBar",
				"spriteRoadingTimeTe", "spriteRoadingTimeBar", "spriteParkingTimeTe", "spriteParkingTimeBar", "spriteAccelTe", "spriteAccel",
				"spriteBrakeTe", "spriteBrake", "spriteHandler", "spriteVNiddle", "spriteBLMT", "spriteBRMT", "spriteRTMT", "btnKey",
				"btnLevelExit", "btnRecordView", "spriteWFFL", "spriteWFFR", "spriteWFBL", "spriteWFBR", "spriteWF_FL", "spriteWF_FR",
				"spriteWF_BL", "spriteWF_BR", "spriteWFFLTe", "spriteWFFRTe", "spriteWFBLTe", "spriteWFBRTe", "spriteWLFL", "spriteWLFR",
				"spriteWLBL", "spriteWLBR" },
			typeof(UILabel), "lblLevel", "lblExpLevel");
		Child(Board, "spriteBlackMark", typeof(UISprite));
		Child(Board, "spriteLicence", typeof(UISprite));
		csBoardNGI board = Board.GetComponent<csBoardNGI>();
		board.goTopIndicator = Child(null, "TopIndicator");
		board.goBackIndicator = Child(null, "BackIndicator");
		Results = Panel("Results", typeof(csNGUI), new string[0], typeof(UILabel),
			"lblRoadingScore", "lblParkingScore", "lblRoadingBonousScore", "lblParkingBonousScore", "lblScore", "lblAllScore",
			"lblResult", "lblRoadingTime", "lblRoadingLimitTime", "lblParkingTime", "lblParkingLimitTime");
		Social = Panel("Social", typeof(csSocialManager), new[] { "SpriteProgress" }, typeof(UIButton),
			"btnPostScreen", "btnInvite", "btnSubmitFacebook", "btnSubmitGoogle", "btnFBLogin");
		Child(Social, "lblSocialResult", typeof(UILabel));
	}

	/// <summary>The rate prompt, under the select panel that holds the saved data.</summary>
	public static GameObject Rate()
	{
		GameObject select = Child(null, "SelectPanel", typeof(csSelectPanel));
		GameObject prompt = Child(select, "RatePrompt", typeof(csRateUI));
		prompt.GetComponent<csRateUI>().Global = select.GetComponent<csSelectPanel>();
		return prompt;
	}
}
