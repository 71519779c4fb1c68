/*
 * Drives the bonus level through the Scenes helpers and checks the csBLGlobal on the main bus, its
 * dashboard, the save file and the level loaded next. Each test arranges saved data with Save,
 * calls Start, then moves the bus, presses screen points or sets fields directly, runs simulated
 * time with Scenes.Run and asserts on the result. When a test needs a second start, it calls
 * Scenes.Setup(SaveFolder) before saving and starting again. The static flags and the culture that
 * a test changes are set back before it ends.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The bonus level, started from its dashboard as the game starts it.</summary>
public class BonusTests : SceneTest
{
	/// <summary>
	/// The dashboard built by Scenes.Bonus; the dashboard test finds its sprites and labels in it
	/// and sends it button messages.
	/// </summary>
	GameObject board;

	/// <summary>
	/// Builds the level, runs a single Scenes.Step and returns the csBLGlobal of the main bus, so
	/// any saved data must be arranged with Save before this is called.
	/// </summary>
	csBLGlobal Start()
	{
		board = Scenes.Bonus();
		Scenes.Run(Scenes.Step);
		return Scenes.MainBus().GetComponent<csBLGlobal>();
	}

	static int[] Segments()
	{
		// Turns each ROADR object's parent z into a segment index by dividing by 200 and rounding,
		// then sorts the indexes; a parent at z = -800 gives -4.
		return GameObject.FindGameObjectsWithTag("ROADR").Select(r => (int)System.Math.Round(r.transform.parent.position.z / 200)).OrderBy(z => z).ToArray();
	}

	[Fact]
	public void StartRestoresTheSavedScoreAndStartsEveryPart()
	{
		// The saved value packs score and speed together: 1234.056 comes back as a score of 1234
		// and a speed of 56, the three digits after the point.
		Save(u => { u.CurrentScore = 1234.056; u.Licence = 2; });
		// The flag is static, so it is set only around Start and cleared right after; with it set,
		// Start is expected to end with a hideBanner call.
		MyAdMobManager.fBannerCreated = true;
		csBLGlobal g = Start();
		MyAdMobManager.fBannerCreated = false;
		Assert.Equal(1234f, g.ResultScore);
		Assert.Equal(56f, g.ScoreSpeed);
		// The distance is worked back from score and speed: 1234 × 180 / (0.001 × 56 × 3) = 222120
		// / 0.168 ≈ 1322143, checked to whole units.
		Assert.Equal(1234f * 180f / (0.001f * 56f * 3), g.AllDist, 0);
		Assert.Equal("hideBanner True", AdMobAndroid.calls.Last());
		Assert.Equal("Bonus Level", GoogleAnalytics.instance.screens.Last());
		// 350 km/h in metres per second: 350000 / 3600 ≈ 97.222.
		Assert.Equal(350 * 1000 / 3600f, g.MaxSpeed_s, 3);
		// All four control slots start at -1, held by no finger.
		Assert.Equal(new[] { -1, -1, -1, -1 }, new[] { g.HandleId, g.MotorId, g.DirectionId, g.TopViewId });
		Assert.True(g.gMapManager.Inited);
		Scenes.Run(1.1f);
		// After 1.1 s the restored score is still 1234 to whole units, so running the level does
		// not reset it.
		Assert.Equal(1234f, g.ResultScore, 0);

		// Bus type 1 saved its score with the bus weight, which comes back out of the distance.
		Scenes.Setup(SaveFolder);
		Save(u => u.BusType = 1);
		// With bus type 1 the score is first divided by 1.2: 1234 / 1.2 ≈ 1028.33, and 1028.33 ×
		// 180 / 0.168 ≈ 1101786.
		Assert.Equal(1234f / 1.2f * 180f / (0.001f * 56f * 3), Start().AllDist, 0);
	}

	[Fact]
	public void ANewRunTakesTheReserveFromTheScoreAndABadSaveWarns()
	{
		// Only the plain score is saved here, with no CurrentScore: it becomes the reserve of 300
		// and the run starts from a score of 0.
		Save(u => u.Score = 300);
		csBLGlobal g = Start();
		Assert.Equal(300f, g.UserData.RemainScore);
		Assert.Equal(0f, g.ResultScore);

		Scenes.Setup(SaveFolder);
		// A save file that is not valid data sends the game to the Warning level instead of the
		// bonus run.
		File.WriteAllText(Path.Combine(SaveFolder, "GameData.xml"), "garbage");
		Start();
		Assert.Equal("Warning", Application.loadedLevelName);
	}

	[Fact]
	public void TheRoadKeepsNineOfTwentySegmentsAroundTheBus()
	{
		csBLGlobal g = Start();
		// Twenty RoadSN segments exist while nine carry ROADR. The later windows match nine
		// indexes around the bus's z / 200 rounded: z 150 gives 0.75, so 1 and -3..5; z -50 gives
		// -0.25, so 0 and -4..4 again.
		Assert.Equal(20, Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "RoadSN"));
		Assert.Equal(Enumerable.Range(-4, 9), Segments());
		g.transform.position = new Vector3(0, 0, 150);
		Scenes.Run(Scenes.Step);
		Assert.Equal(Enumerable.Range(-3, 9), Segments());
		g.transform.position = new Vector3(0, 0, -50);
		Scenes.Run(Scenes.Step);
		Assert.Equal(Enumerable.Range(-4, 9), Segments());
	}

	[Fact]
	public void TrafficWrapsAroundTheBusFiveNearestActiveAndStopsAndGoesAtTheModeSwitch()
	{
		csBLGlobal g = Start();
		csBLVehicleManager traffic = g.gVehicleManager;
		// Five cars and five buses start in two lanes, the cars at x = -3 and the buses at x = 3.
		Assert.Equal(5, GameObject.FindGameObjectsWithTag("BackCar").Length);
		Assert.Equal(5, GameObject.FindGameObjectsWithTag("BackBus").Length);
		Assert.All(GameObject.FindGameObjectsWithTag("BackCar"), c => Assert.Equal(-3f, c.transform.position.x));
		Assert.All(GameObject.FindGameObjectsWithTag("BackBus"), c => Assert.Equal(3f, c.transform.position.x));

		g.transform.position = new Vector3(0, 0, 2500);
		Scenes.Run(Scenes.Step);
		// With the bus moved to z 2500, one step later every vehicle lies within 2000 m of it,
		// between 500 and 4500.
		Assert.All(Object.FindObjectsOfType<csVehicleMove1>(), v => Assert.InRange(v.transform.position.z, 500f, 4500f));

		// With the speed timer set to 30 s, one step later the traffic speeds are expected in
		// their ranges: 90 to 180 km/h for cars and 60 to 120 for buses.
		traffic.ChangeSpeedTimeStep = 30f;
		Scenes.Run(Scenes.Step);
		Assert.InRange(traffic.curCarSpeed_h, 90f, 180f);
		Assert.InRange(traffic.curBusSpeed_h, 60f, 120f);

		// With the mode timer at 180 s the blood overlay passes 0.4 alpha within 0.5 s; by 1.1 s
		// the timer reads 0 and the cars hold still for the following second.
		traffic.ChangeModeTimeStep = 180f;
		Scenes.Run(0.5f);
		Assert.True(g.gBlood.BloodAlpha > 0.4f);
		Scenes.Run(0.6f);
		Assert.Equal(0f, traffic.ChangeModeTimeStep, 0);
		// The positions are sorted so that the comparison does not depend on the order in which
		// the tag search returns the cars.
		float[] stopped = GameObject.FindGameObjectsWithTag("BackCar").Select(c => c.transform.position.z).OrderBy(z => z).ToArray();
		Scenes.Run(1f);
		Assert.Equal(stopped, GameObject.FindGameObjectsWithTag("BackCar").Select(c => c.transform.position.z).OrderBy(z => z).ToArray());

		// A second switch from 180 s is expected to set the cars moving again within 1.5 s.
		traffic.ChangeModeTimeStep = 180f;
		Scenes.Run(1.5f);
		float[] moving = GameObject.FindGameObjectsWithTag("BackCar").Select(c => c.transform.position.z).OrderBy(z => z).ToArray();
		Scenes.Run(0.5f);
		Assert.NotEqual(moving, GameObject.FindGameObjectsWithTag("BackCar").Select(c => c.transform.position.z).OrderBy(z => z).ToArray());
	}

	[Fact]
	public void TheWheelPedalsAndSwipeDriveTheBus()
	{
		csBLGlobal g = Start();
		Scenes.Run(1f);
		Vector2 c = g.HandleCenterPosR;
		// Eleven presses 100 px from the wheel centre walk from 180° to 210° in 3° steps, dragging
		// the wheel round by 30°; the handle model follows to 30° of local y.
		for (int a = 180; a <= 210; a += 3) {
			Scenes.Press(c.x + 100 * Mathf.Cos(a * Mathf.Deg2Rad), c.y + 100 * Mathf.Sin(a * Mathf.Deg2Rad));
			Scenes.Run(Scenes.Step);
		}
		Assert.Equal(30f, g.curHandleSteer, 1);
		Assert.True(g.curWheelSteer > 0f);
		Assert.Equal(30f, g.gEngineController.Handler.localEulerAngles.y, 1);
		Scenes.Run(0.5f);
		Scenes.Release();
		Scenes.Run(0.5f);
		Assert.Equal(0f, g.curHandleSteer);
		// After release the steering goes back to 0, and the turning so far has swung the bus by
		// more than 0.05° but less than 10°.
		Assert.True(g.transform.eulerAngles.y > 0.05f && g.transform.eulerAngles.y < 10f);

		// A press at 85% of the width and 80% of the height is the brake: Brake 0.5 and a brake
		// torque of 25 on the back-left wheel collider.
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.8f);
		Scenes.Run(0.1f);
		Assert.Equal(0.5f, g.Brake, 2);
		Assert.Equal(25f, g.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").GetComponent<WheelCollider>().brakeTorque, 1);
		Scenes.Release();

		// Three presses at 95% of the width, moving from 45% to 55% of the height, make a swipe
		// that puts the bus in reverse, after which the front-left motor torque reads -15.
		foreach (float y in new[] { 0.45f, 0.5f, 0.55f }) {
			Scenes.Press(Screen.width * 0.95f, Screen.height * y);
			Scenes.Run(Scenes.Step);
		}
		Scenes.Release();
		Scenes.Run(Scenes.Step * 2);
		Assert.False(g.fIsForward);
		Assert.Equal(-15f, g.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").GetComponent<WheelCollider>().motorTorque);

		// The forward camera's viewport covers 0.9 of the width, and no camera tagged tagNGUICam
		// is in the camera list.
		Assert.Equal(new Rect(0f, 0f, 0.9f, 1f), g.gCamera.Forward.rect);
		Assert.DoesNotContain(Camera.allCameras, cam => cam.gameObject.tag == "tagNGUICam");
	}

	[Fact]
	public void TheBusHoldsItsTopSpeed()
	{
		csBLGlobal g = Start();
		// With the top speed lowered to 5 m/s, the bus is between 4 and 5.5 m/s after 4 s.
		g.MaxSpeed_s = 5f;
		Scenes.Run(4f);
		Assert.InRange(g.curSpeed_s, 4f, 5.5f);
	}

	[Fact]
	public void AFingerHeldByOneControlCannotTakeAnother()
	{
		csBLGlobal g = Start();
		// With the platform set to Android the test feeds fingers through Input.touches; finger 0
		// at 95% of the width and 80% of the height takes the motor slot, id 0.
		Application.platform = RuntimePlatform.Android;
		Input.touches.Add(Finger(0, Screen.width * 0.95f, Screen.height * 0.8f));
		Scenes.Run(Scenes.Step);
		Assert.Equal(0, g.MotorId);

		Input.touches.Clear();
		// Finger 0 slides onto the wheel while the motor still holds it, so the wheel stays free
		// at -1, while finger 1 at the right edge takes the direction slot.
		Input.touches.Add(Finger(0, g.HandleCenterPosR.x - 100, g.HandleCenterPosR.y));
		Input.touches.Add(Finger(1, Screen.width * 0.95f, Screen.height * 0.5f));
		Scenes.Run(Scenes.Step);
		Assert.Equal(-1, g.HandleId);
		Assert.Equal(1, g.DirectionId);

		// Ending finger 0 frees the motor slot; a new finger 2 at the same place can then take the
		// wheel.
		Input.touches[0] = Finger(0, g.HandleCenterPosR.x - 100, g.HandleCenterPosR.y, TouchPhase.Ended);
		Scenes.Run(Scenes.Step);
		Assert.Equal(-1, g.MotorId);
		Input.touches[0] = Finger(2, g.HandleCenterPosR.x - 100, g.HandleCenterPosR.y);
		Scenes.Run(Scenes.Step);
		Assert.Equal(2, g.HandleId);
		Application.platform = RuntimePlatform.LinuxPlayer;
	}

	[Fact]
	public void DistanceScoresOnTheRoadAndLeavingItOrHittingTrafficCostsHealth()
	{
		csBLGlobal g = Start();
		Scenes.Run(3f);
		Assert.True(g.fScoreUp);
		Assert.True(g.AllDist > 5f);
		// ScoreSpeed is the average speed in km/h, metres over seconds times 3.6, so 100 m in 10 s
		// gives 36.
		Assert.Equal(g.AllDist / g.AllTime * 3.6f, g.ScoreSpeed, 2);
		// The score is the distance in kilometres weighted by speed / 180: 1000 m at 90 km/h gives
		// 1 × 0.5 = 0.5.
		Assert.Equal(g.AllDist * 0.001f * (g.ScoreSpeed / 180f), g.ResultScore, 4);

		// At x = 11 the bus is off the road: one step later health reads 0 and the bus is back at
		// x = 0.
		g.transform.position = new Vector3(11, 0, g.transform.position.z);
		Scenes.Run(Scenes.Step);
		Assert.Equal(0f, g.UserData.Health);
		Assert.Equal(0f, g.transform.position.x, 1);

		Scenes.Run(1.1f);
		// A plain object tagged BackBus with a 2 m box is put 6 m ahead and 1 m up, in the bus's
		// path.
		GameObject bus = new GameObject("bus ahead");
		bus.tag = "BackBus";
		bus.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		bus.transform.position = g.transform.position + new Vector3(0, 1, 6);
		float speed = g.curSpeed_s;
		Scenes.Run(0.3f);
		Assert.True(g.SndCrashGO.audio.isPlaying);
		// Health was 0, so the crash takes it below zero and one black mark adds 1 back: 1 − speed
		// × constCollW, as in the DownHealth test below.
		Assert.Equal(-speed * g.constCollW + 1, g.UserData.Health, 1);
		Assert.Equal(1, g.UserData.BlackMarks);
	}

	[Fact]
	public void LostHealthSpendsBlackMarksThenTheReserveThenEndsTheLevel()
	{
		csBLGlobal g = Start();
		// A loss below zero is paid first by a black mark worth 1 health: from 1, 1 − 1.5 = −0.5,
		// plus 1 gives 0.5, and the marks go from 4 to 5.
		g.UserData.BlackMarks = 4;
		g.DownHealth(1.5f);
		Assert.Equal(5, g.UserData.BlackMarks);
		Assert.Equal(0.5f, g.UserData.Health, 3);

		// With five marks the reserve pays instead, 100 per unit of health: 0.5 − 1.5 = −1, and
		// 100 of the 150 brings it back to 0, leaving 50.
		g.UserData.RemainScore = 150;
		g.DownHealth(1.5f);
		Assert.Equal(50f, g.UserData.RemainScore);
		Assert.Equal(0f, g.UserData.Health, 3);

		// A reserve too small for the loss is spent in full: 0 − 0.5 = −0.5, and 40 of reserve
		// adds 0.4, leaving −0.1 without ending the level.
		g.UserData.RemainScore = 40;
		g.DownHealth(0.5f);
		Assert.Equal(0f, g.UserData.RemainScore);
		Assert.Equal(-0.1f, g.UserData.Health, 3);
		Assert.False(g.fBonousLevelDone);

		// One more loss with no reserve left ends the level, which loads BonousLevelDone on the
		// next step with the five marks saved.
		g.DownHealth(0.1f);
		Assert.True(g.fBonousLevelDone);
		Scenes.Run(Scenes.Step);
		Assert.Equal("BonousLevelDone", Application.loadedLevelName);
		Assert.Equal(5, Saved().BlackMarks);
	}

	[Fact]
	public void TheDashboardShowsTheBusAndItsButtonsSaveAndReset()
	{
		csBLGlobal g = Start();
		Scenes.Run(2f);
		g.UserData.BlackMarks = 2;
		g.UserData.Licence = 3;
		g.UserData.Health = 0.75f;
		g.fIsForward = false;
		Scenes.Run(Scenes.Step);
		// The speed needle turns back from 3°: at 20 km/h it reads 360 − 20 + 3 = 343°.
		Assert.Equal(360f - g.curSpeed_h + 3f, board.transform.FindChild("spriteVNiddle").localEulerAngles.z, 2);
		// The health bar shows the health lost, 1 − 0.75 = 0.25.
		Assert.Equal(0.25f, board.transform.FindChild("spriteHealthBar").localScale.x, 3);
		Assert.Equal(string.Format("{0:F2}", g.ResultScore), Scenes.Find<UILabel>(board, "lblResultScore").text);
		Assert.Equal("BlackMark2", Scenes.Find<UISprite>(board, "spriteBlackMark").spriteName);
		// Licence 3 shows the sprite BiType and two black marks the sprite BlackMark2; reverse
		// shows spriteBack and hides spriteForward.
		Assert.Equal("BiType", Scenes.Find<UISprite>(board, "spriteLicence").spriteName);
		Assert.True(board.transform.FindChild("spriteBack").gameObject.activeSelf);
		Assert.False(board.transform.FindChild("spriteForward").gameObject.activeSelf);

		g.transform.position = new Vector3(4, 0, g.transform.position.z);
		// SOS brings the bus from x = 4 back to x = 0 at the price of one black mark, 2 → 3, and
		// leaves health at 0.75.
		board.SendMessage("btnSOSClicked");
		Assert.Equal(0.75f, g.UserData.Health, 3);
		Assert.Equal(3, g.UserData.BlackMarks);
		Assert.Equal(0f, g.transform.position.x);

		board.SendMessage("btnExitClicked");
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		// Exit saves score and speed packed as the whole score, a point and the speed in three
		// digits: 12 and 45 give 12.045.
		Assert.Equal(double.Parse((int)g.ResultScore + "." + ((int)g.ScoreSpeed).ToString("000")), Saved().CurrentScore);
	}

	[Fact]
	public void BrakingPlaysTheBrakeAndFadesTheEngineOut()
	{
		csBLGlobal g = Start();
		Scenes.Run(1f);
		AudioSource engine = g.transform.FindChild("SndEngine").GetComponent<AudioSource>();
		AudioSource brake = g.transform.FindChild("SndBrake").GetComponent<AudioSource>();
		Assert.True(engine.isPlaying);
		Assert.False(brake.isPlaying);

		// Braking starts the brake sound and fades the engine, which is still playing below full
		// volume after 0.1 s and stopped after 0.4 s.
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.8f);
		Scenes.Run(0.1f);
		Assert.True(brake.isPlaying);
		Assert.True(engine.isPlaying && engine.volume < 1f);
		Scenes.Run(0.3f);
		Assert.False(engine.isPlaying);
		Scenes.Release();
		// Two steps after release the engine plays again at volume 1.
		Scenes.Run(Scenes.Step * 2);
		Assert.True(engine.isPlaying);
		Assert.Equal(1f, engine.volume);
	}

	[Fact]
	public void TheLevelSavesEveryThirtySeconds()
	{
		csBLGlobal g = Start();
		// Nothing is saved before 30 s of running; just past that, the saved value carries the
		// whole part of the current score.
		Scenes.Run(29.9f);
		Assert.Equal(0f, Saved().CurrentScore);
		Scenes.Run(0.2f);
		Assert.True(Saved().CurrentScore > 0f);
		Assert.Equal((int)g.ResultScore, (int)Saved().CurrentScore);
	}

	[Fact]
	public void ALargeScoreAndASpeedEndingInZeroComeBackUnderACommaLocale()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		// A German culture writes decimals with a comma; the pair 234567 and 40 packs to
		// 234567.040, whose trailing zero is the speed's last digit, and whose nine significant
		// digits are more than a float holds.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			csBLGlobal g = Start();
			g.ResultScore = 234567f;
			g.ScoreSpeed = 40f;
			g.SaveData();
			Scenes.Setup(SaveFolder);
			g = Start();
			Assert.Equal(new[] { 234567f, 40f }, new[] { g.ResultScore, g.ScoreSpeed });
		} finally {
			CultureInfo.CurrentCulture = before;
		}
	}
}
