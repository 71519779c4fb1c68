/*
 * Runs one scripted play-through of the game, chosen by the first argument, and prints what the
 * game state shows as it goes. Each scenario resets the engine through Scenes.Setup with the same
 * save folder, builds a scene, steps frames, feeds mouse presses and drags in GUI coordinates or
 * sends button messages, and prints a report line about once a simulated second. The level
 * scenario runs Level and then Leaderboard, which reuses the board that Level built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// dotnet run --project example -- bonus|level|ads|rate|traffic
/// The saved data lives in ./save, so a run loads what the one before saved.
/// </summary>
public static class Program
{
	/// <summary>
	/// Resolved against the working directory once, at startup; Setup makes it
	/// Application.persistentDataPath, so csSaveLoad reads and writes GameData.xml there from run
	/// to run.
	/// </summary>
	static string SaveFolder = Path.GetFullPath("save");

	public static int Main(string[] args)
	{
		string what = args.Length > 0 ? args[0] : "";
		switch (what) {
			case "bonus": Bonus(); break;
			// Leaderboard sends its exit message to Scenes.Board, so it must follow Level in the
			// same scene.
			case "level": Level(); Leaderboard(); break;
			case "ads": Ads(); break;
			case "rate": Rate(); break;
			case "traffic": Traffic(); break;
			// A missing or unknown argument prints the usage and returns exit code 1.
			default: Console.WriteLine("usage: bonus | level | ads | rate | traffic"); return 1;
		}
		return 0;
	}

	static void Bonus()
	{
		Scenes.Setup(SaveFolder);
		GameObject board = Scenes.Bonus();
		// One frame lets the scene's Start methods run, so the main bus and its components exist
		// before they are looked up.
		Scenes.Run(Scenes.Step);
		csBLGlobal g = Scenes.MainBus().GetComponent<csBLGlobal>();
		Action report = () => ReportBonus(g);
		// Run calls report only when Clock is within half a step of a whole second, so three
		// seconds give three report lines.
		Scenes.Run(3, report);
		Console.WriteLine("-- steering wheel: a short drag right, then left");
		// Drags around the wheel centre at radius 100 from 180 to 190 degrees in 0.3 s, then
		// releases; the next arc swings from 180 to 170.
		Scenes.Arc(g.HandleCenterPosR, 100, 180, 190, 0.3f);
		Scenes.Run(1, report);
		Scenes.Arc(g.HandleCenterPosR, 100, 180, 170, 0.3f);
		Scenes.Run(2, report);
		Console.WriteLine("-- brake pedal for a second");
		// With the 1280×720 screen from Setup, this presses GUI point (1088, 576), y counted from
		// the top.
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.8f);
		Scenes.Run(1, report);
		Scenes.Release();
		Console.WriteLine("-- direction swipe down (reverse), then up (forward)");
		Swipe(0.45f, 0.58f);
		Scenes.Run(2, report);
		Swipe(0.58f, 0.45f);
		Scenes.Run(8, report);
		Console.WriteLine("-- SOS button");
		// SendMessage calls the method of that name on the board's components, as an NGUI button
		// click would.
		board.SendMessage("btnSOSClicked");
		Scenes.Run(40, report);
		Console.WriteLine("-- exit button");
		board.SendMessage("btnExitClicked");
		PrintSaved();
	}

	/// <summary>
	/// Six presses at x 1216, moving from fromY to toY in equal steps, one frame each; for 0.45 to
	/// 0.58 the y runs from 324 to about 418.
	/// </summary>
	static void Swipe(float fromY, float toY)
	{
		for (int i = 0; i <= 5; i++) {
			Scenes.Press(Screen.width * 0.95f, Screen.height * (fromY + (toY - fromY) * i / 5));
			Scenes.Run(Scenes.Step);
		}
		Scenes.Release();
		Scenes.Run(Scenes.Step);
	}

	static void ReportBonus(csBLGlobal g)
	{
		Vector3 p = g.transform.position;
		// Each ROADR object's parent z is divided by 200 and truncated, then sorted; z 450 gives
		// 2.
		string segments = string.Join(",", GameObject.FindGameObjectsWithTag("ROADR").Select(r => (int)(r.transform.parent.position.z / 200)).OrderBy(z => z));
		Console.WriteLine("{0,3:F0}s bus z {1,7:F1} x {2,5:F1} {3,5:F1} km/h {4} | segments {5} | car {6} bus {7} | result {8:F2} score speed {9:F1} | health {10:F2} marks {11} remain {12:F0}",
			Scenes.Clock, p.z, p.x, g.curSpeed_h, g.fIsForward ? "fwd" : "rev", segments, Nearest("BackCar", p), Nearest("BackBus", p),
			g.ResultScore, g.ScoreSpeed, g.UserData.Health, g.UserData.BlackMarks, g.UserData.RemainScore);
	}

	static string Nearest(string tag, Vector3 p)
	{
		GameObject[] all = GameObject.FindGameObjectsWithTag(tag);
		// Returns "none" when nothing carries the tag; otherwise the position of the object
		// closest to p.
		if (all.Length == 0) return "none";
		GameObject n = all.OrderBy(v => (v.transform.position - p).magnitude).First();
		return string.Format("({0:F0}, {1:F0})", n.transform.position.x, n.transform.position.z);
	}

	static void PrintSaved()
	{
		// Reads the save file back, so the line shows what the exit actually stored; with no file
		// it shows a new player's data.
		csUserData u = new csSaveLoad().LoadXML();
		// Setup cleared this to empty, so any name here is a load requested during this run.
		Console.WriteLine("level asked: {0}", Application.loadedLevelName);
		Console.WriteLine("saved: score {0} health {1:F2} black marks {2} remain {3} current score {4} level mark {5} bus type {6} licence {7}",
			u.Score, u.Health, u.BlackMarks, u.RemainScore, u.CurrentScore, u.LevelMark, u.BusType, u.Licence);
	}

	static void Level()
	{
		Scenes.Setup(SaveFolder);
		Scenes.Level();
		Scenes.Run(Scenes.Step);
		GameObject bus = Scenes.MainBus();
		csGlobal g = bus.GetComponent<csGlobal>();
		csMapManager map = bus.GetComponent<csMapManager>();
		// GameLevel is zero-based, so level 0 prints as 1.
		Console.WriteLine("level {0}, route:", g.GameLevel + 1);
		foreach (object tile in map.mapList) {
			// Each route entry is either a road tile or a parking lot; the two as-casts pick
			// whichever it is.
			CMapInfo road = tile as CMapInfo;
			CParkMapInfo lot = tile as CParkMapInfo;
			Console.WriteLine("  {0} at ({1}, {2})", road != null ? road.mapname : lot.mapname, road != null ? road.x : lot.x, road != null ? road.z : lot.z);
		}
		Action report = () => ReportLevel(g);
		Scenes.Run(1, report);
		Console.WriteLine("-- throttle out of the start lot");
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.88f);
		Scenes.Run(11, report);
		Scenes.Release();
		Console.WriteLine("-- a little steering");
		Scenes.Arc(g.HandleCenterPosR, 100, 180, 186, 0.3f);
		Scenes.Arc(g.HandleCenterPosR, 100, 180, 174, 0.3f);
		Scenes.Run(1, report);
		Console.WriteLine("-- top view held, then the back view toggled");
		// Holds GUI point (1152, 72) for half a second, then taps (128, 144) for 0.1 s; the
		// printed flags show the view state after each.
		Scenes.Press(Screen.width * 0.9f, Screen.height * 0.1f);
		Scenes.Run(0.5f);
		Console.WriteLine("   top view {0}", g.fTopView);
		Scenes.Release();
		Scenes.Run(Scenes.Step);
		Scenes.Press(Screen.width * 0.1f, Screen.height * 0.2f);
		Scenes.Run(0.1f);
		Scenes.Release();
		Scenes.Run(0.5f);
		Console.WriteLine("   top view {0}, back view {1}", g.fTopView, g.fHeadBackView);
		Console.WriteLine("-- brake to a stop");
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.8f);
		// Keeps braking one step at a time until the board's btnKey child turns active, giving up
		// after 500 steps, which is 10 s.
		for (int i = 0; i < 500 && !Scenes.Board.transform.FindChild("btnKey").gameObject.activeSelf; i++) Scenes.Run(Scenes.Step, report);
		Scenes.Release();
		ReportLevel(g);
		Console.WriteLine("-- key button");
		Scenes.Board.SendMessage("btnKeyClicked");
		Scenes.Run(Scenes.Step);
		PrintResults(g);
		Console.WriteLine("-- replay of {0} steps", g.mainbusRecordArray.Count);
		// The replay length in seconds assumes one recorded entry per 0.02 s step; the extra
		// second lets it finish and report once more.
		Scenes.Run(g.mainbusRecordArray.Count * Scenes.Step + 1, () => ReportReplay(g));
		Console.WriteLine("-- replay button");
		Scenes.Board.SendMessage("btnRecordViewClicked");
		Scenes.Run(3, () => ReportReplay(g));
		foreach (string button in new[] { "btnFBLoginClick", "btnSubmitFacebookClick", "btnPostScreenClick", "btnInviteClick", "btnSubmitGoogleClick" }) {
			Scenes.Social.SendMessage(button);
			Scenes.Run(0.5f);
			Console.WriteLine("-- {0}: {1}", button, Scenes.Find<UILabel>(Scenes.Social, "lblSocialResult").text.Replace("\n", " "));
		}
	}

	static void ReportLevel(csGlobal g)
	{
		Vector3 p = g.transform.position;
		// Only vehicles whose Graphics child is active are listed, as x,z pairs.
		string traffic = string.Join(" ", GameObject.FindGameObjectsWithTag("BackCar").Concat(GameObject.FindGameObjectsWithTag("BackBus"))
			.Where(v => v.transform.FindChild("Graphics").gameObject.activeSelf).Select(v => string.Format("({0:F0},{1:F0})", v.transform.position.x, v.transform.position.z)));
		Console.WriteLine("{0,3:F0}s bus ({1:F1}, {2:F1}) {3,5:F1} km/h target {4}/{5} | wheels {6:F0} {7:F0} {8:F0} {9:F0} | health {10:F2} marks {11} | traffic {12}",
			Scenes.Clock, p.x, p.z, g.curSpeed_h, g.gScore.curTargetNum, g.gScore.TargetCosList.Count,
			g.WLFL_Score, g.WLFR_Score, g.WLBL_Score, g.WLBR_Score, g.UserData.Health, g.UserData.BlackMarks, traffic);
	}

	static void PrintResults(csGlobal g)
	{
		// Skip(1) drops the panel's own Transform, which GetComponentsInChildren returns first,
		// leaving only the labels.
		foreach (Transform label in Scenes.Results.GetComponentsInChildren<Transform>().Skip(1))
			Console.WriteLine("   {0}: {1}", label.gameObject.name, label.gameObject.GetComponent<UILabel>().text.Replace("\n", " "));
	}

	static void ReportReplay(csGlobal g)
	{
		Vector3 p = g.transform.position;
		// Reads the first CustomCamera; Scenes.Level creates exactly one, the record camera that
		// csGlobal moves during the record view.
		Console.WriteLine("{0,3:F0}s replay bus ({1:F1}, {2:F1}) {3,5:F1} km/h, camera at {4}, score stopped {5}",
			Scenes.Clock, p.x, p.z, g.curSpeed_h, GameObject.FindGameObjectsWithTag("CustomCamera")[0].transform.position, g.gScore.fStopScore);
	}

	static void Leaderboard()
	{
		GameFacebook.GetLeaderBoard();
		Console.WriteLine("-- Facebook leaderboard:");
		// The null check prints nothing when no leaderboard list was filled.
		for (int i = 0; GameFacebook.userListNames != null && i < GameFacebook.userListNames.Count; i++)
			Console.WriteLine("   {0} {1}", GameFacebook.userListNames[i], GameFacebook.userListScores[i]);
		GameFacebook.Logout();
		Console.WriteLine("-- logged out, session valid {0}", GameFacebook.loggedIn);
		Console.WriteLine("-- exit button");
		Scenes.Board.SendMessage("btnLevelExitClicked");
		PrintSaved();
	}

	static void Ads()
	{
		Action<string> show = (string call) => Console.WriteLine("{0,-22} banner created {1}, processing {2}, show times {3}, full-screen ads {4}",
			call, MyAdMobManager.fBannerCreated, MyAdMobManager.fProcessing, MyAdMobManager.ShowTimes, ConstValue.ADFullShowTimes);
		MyAdMobManager.RefreshAD(); show("RefreshAD (none yet)");
		MyAdMobManager.ShowBanner(); show("ShowBanner");
		MyAdMobManager.RefreshAD(); show("RefreshAD");
		MyAdMobManager.HideBanner(); show("HideBanner");
		MyAdMobManager.ShowBanner(); show("ShowBanner");
		MyAdMobManager.CreateBannerTop(); show("CreateBannerTop");
		MyAdMobManager.CreateBannerBottom(); show("CreateBannerBottom");
		MyAdMobManager.DestroyBanner(); show("DestroyBanner");
		// Each pass raises the full-screen counter before showing, in the same order that
		// csGlobal.FinishLevel uses.
		for (int i = 0; i < 4; i++) {
			ConstValue.ADFullShowTimes++;
			MyAdMobManager.ShowInterstital(); show("ShowInterstital");
		}
		Console.WriteLine("the ad service received:");
		foreach (string call in AdMobAndroid.calls) Console.WriteLine("   " + call);
	}

	static void Rate()
	{
		foreach (string button in new[] { "btnLateClick", "btnDontClick", "btnRateGoClick" }) {
			Scenes.Setup(SaveFolder);
			csUserData before = new csSaveLoad().LoadXML();
			// Reserve1 is reset to 0 and saved before each prompt, so every button starts from the
			// same saved value.
			before.Reserve1 = 0;
			new csSaveLoad().CreateXML(before);
			GameObject prompt = Scenes.Rate();
			Scenes.Run(Scenes.Step);
			prompt.SendMessage(button);
			// Reserve1 is reloaded from the file, so this shows what the button saved, not what it
			// held in memory.
			Console.WriteLine("{0,-15} Reserve1 saved {1}, URL opened '{2}', prompt closed {3}",
				button, new csSaveLoad().LoadXML().Reserve1, Application.openedURL, !prompt.activeSelf);
		}
	}

	static void Traffic()
	{
		Scenes.Setup(SaveFolder);
		Scenes.Level();
		Scenes.Run(Scenes.Step);
		GameObject bus = Scenes.MainBus();
		bus.GetComponent<csVehicleManager1>().InitVehicles();
		// Keeps only vehicles that finished initialising; the report prints the first six of them.
		List<csVehicleMove> movers = UnityEngine.Object.FindObjectsOfType<csVehicleMove>().Where(m => m.Inited).ToList();
		Console.WriteLine("{0} vehicles spawned on enabled waypoints:", movers.Count);
		Action report = () => {
			foreach (csVehicleMove m in movers.Take(6))
				Console.Write("{0} ({1:F0},{2:F0})->({3:F0},{4:F0}) {5:F1}m/s  ", m.VehicleName, m.transform.position.x, m.transform.position.z,
					m.tEndPos.localPosition.x, m.tEndPos.localPosition.z, m.curSpeed_s);
			Console.WriteLine();
		};
		report();
		Scenes.Run(10, report);
	}
}
