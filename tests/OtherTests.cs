/*
 * Drives the ad manager, the social login and leaderboard, the rate prompt, the waypoint traffic
 * variant, the axis-driven test script and the wheel tag tracker, checking each through recorded
 * plug-in calls, static flags, saved data or positions after scene steps. The managers keep their
 * state in statics, so each test first resets the flags it depends on. The traffic tests all begin
 * with StartTheVariant, which parks the level's own traffic and returns only the variant's
 * initialised movers. Their targets are then set directly through tEndPos, vecEndPos and positions
 * before stepping.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Ads, the Facebook leaderboard, the rate prompt, the waypoint traffic variant and the small parts.</summary>
public class OtherTests : SceneTest
{
	[Fact]
	public void OneBannerIsMadeAndRefreshedOnlyOnceItExists()
	{
		// The banner flag is static, so it is cleared first; with no banner, refresh and hide
		// record nothing.
		MyAdMobManager.fBannerCreated = false;
		AdMobAndroid.calls.Clear();
		MyAdMobManager.RefreshAD();
		MyAdMobManager.HideBanner();
		Assert.Empty(AdMobAndroid.calls);
		// These six calls give the six entries below: the first show creates the banner, later
		// shows and creates on an existing banner create nothing new, and the show after destroy
		// creates one again.
		MyAdMobManager.ShowBanner();
		MyAdMobManager.ShowBanner();
		MyAdMobManager.CreateBannerTop();
		MyAdMobManager.RefreshAD();
		MyAdMobManager.DestroyBanner();
		MyAdMobManager.ShowBanner();
		Assert.Equal(new[] { "createBanner TOP_CENTER", "hideBanner False", "refreshAd", "refreshAd", "destroyBanner", "createBanner TOP_CENTER" }, AdMobAndroid.calls);
	}

	[Fact]
	public void InterstitialsTakeTheirTwoUnitsInThreesAndAFailedLoadIsNotCounted()
	{
		// From a zero counter, six shows request units ending in 2 three times and then in 3 three
		// times, and every show is displayed.
		MyAdMobManager.ShowTimes = 0;
		AdMobAndroid.calls.Clear();
		for (int i = 0; i < 6; i++) MyAdMobManager.ShowInterstital();
		Assert.Equal(new[] { "2", "2", "2", "3", "3", "3" }, AdMobAndroid.calls.Where(c => c.StartsWith("request")).Select(c => c.Substring(c.Length - 1)));
		Assert.Equal(6, AdMobAndroid.calls.Count(c => c == "displayInterstital"));
		Assert.False(MyAdMobManager.fProcessing);

		// A failed load takes ADFullShowTimes back by one, from 5 to 4, so the failure is not
		// counted, and it releases fProcessing.
		ConstValue.ADFullShowTimes = 5;
		MyAdMobManager.fProcessing = true;
		MyAdMobManager.InterstitialFailedToReceivAdEvent("no fill");
		Assert.Equal(4, ConstValue.ADFullShowTimes);
		Assert.False(MyAdMobManager.fProcessing);
	}

	[Fact]
	public void AnActionAskedBeforeLoginRunsAfterItAndAFailedLoginDropsIt()
	{
		GameFacebook.fLogined = false;
		GameFacebook.FBLogin();
		Assert.True(GameFacebook.fLogined);
		GameFacebook.Logout();
		GameFacebook.FBLogin();
		Assert.True(GameFacebook.loggedIn);
		GameFacebook.Logout();
		GameFacebook.userListNames = null;

		// Cancelling is on only for this call, so the login that GetLeaderBoard starts fails and
		// both flags end false; the Login that follows leaves userListNames null, which shows the
		// dropped request does not run later.
		FacebookAndroid.userCancels = true;
		GameFacebook.GetLeaderBoard();
		FacebookAndroid.userCancels = false;
		Assert.False(GameFacebook.fProcessing);
		Assert.False(GameFacebook.fProcessResult);
		GameFacebook.Login();
		Assert.True(GameFacebook.loggedIn);
		Assert.Null(GameFacebook.userListNames);

		// While logged out, GetLeaderBoard logs in first and then fetches, returning only the
		// player's own name with the 42 saved before.
		GameFacebook.SaveScore(42);
		GameFacebook.Logout();
		GameFacebook.GetLeaderBoard();
		Assert.True(GameFacebook.fProcessResult);
		Assert.Equal(new[] { Prime31.Facebook.MyName }, GameFacebook.userListNames);
		Assert.Equal(new[] { 42u }, GameFacebook.userListScores);
	}

	/// <summary>
	/// Each row gives a button, the Reserve1 value it must leave in the save and the URL it must
	/// open; only the late button leaves 0, and only the go button opens a page.
	/// </summary>
	[Theory]
	[InlineData("btnLateClick", 0, "")]
	[InlineData("btnDontClick", 1, "")]
	[InlineData("btnRateGoClick", 1, "https://play.google.com/store/apps/details?id=com.bus.challenge3d")]
	public void TheRatePromptClosesAndKeepsTheAnswer(string button, int reserve, string url)
	{
		// openedURL is static, so it is emptied to tell a new open from an earlier one.
		Application.openedURL = string.Empty;
		GameObject prompt = Scenes.Rate();
		Scenes.Run(Scenes.Step);
		prompt.SendMessage(button);
		Assert.False(prompt.activeSelf);
		Assert.Equal(reserve, Saved().Reserve1);
		Assert.Equal(url, Application.openedURL);
	}

	/// <summary>
	/// Loads the level, parks its csVehicleMove1 traffic, has the bus's csVehicleManager1 build the
	/// variant, and keeps only movers that report Inited.
	/// </summary>
	static csVehicleMove[] StartTheVariant()
	{
		Scenes.Level();
		Scenes.Run(Scenes.Step);
		// The level's own traffic is sent away, so only the variant's vehicles share the road.
		foreach (csVehicleMove1 v in Object.FindObjectsOfType<csVehicleMove1>()) v.transform.position = new Vector3(0, 0, -3000);
		Scenes.MainBus().GetComponent<csVehicleManager1>().InitVehicles();
		return Object.FindObjectsOfType<csVehicleMove>().Where(m => m.Inited).ToArray();
	}

	[Fact]
	public void VariantVehiclesAreHandedOnFromPointToPointAndWrapPastTheLast()
	{
		csVehicleMove[] movers = StartTheVariant();
		Assert.Equal(20, movers.Length);
		// A point's z scale is its index, so sorting by it gives the route order that
		// tEndPos.localScale.z counts in.
		GameObject[] points = GameObject.FindGameObjectsWithTag("CarPos").OrderBy(p => p.transform.localScale.z).ToArray();
		// Every BackCar starts at the x and z of a point whose x rotation is 1.
		Assert.All(movers.Where(m => m.VehicleName == "BackCar"), m => Assert.Contains(points, p => p.transform.localEulerAngles.x == 1f && p.transform.position.x == m.transform.position.x && p.transform.position.z == m.transform.position.z));
		// A vehicle short of its target and heading off the line to it keeps it; passing it hands the vehicle on to the next point.
		// One whose target is not the last point is taken, so it is not wrapped back to the start lot behind the cars there.
		csVehicleMove next = movers.First(m => m.VehicleName == "BackCar" && m.tEndPos.localScale.z + 1 < points.Length);
		// The car is put 10 units short of its target on the line to it, then turned 20 degrees
		// off that line; Atan2(x, z) turns the direction into a heading about y.
		Vector3 target = new Vector3(next.tEndPos.localPosition.x, 0, next.tEndPos.localPosition.z);
		Vector3 way = (target - next.transform.position).normalized;
		next.transform.position = target - way * 10f;
		next.transform.eulerAngles = new Vector3(0, (float)System.Math.Atan2(way.x, way.z) * Mathf.Rad2Deg + 20f, 0);
		next.vecEndPos = target;
		float number = next.tEndPos.localScale.z;
		Scenes.Run(Scenes.Step);
		Assert.Equal(number, next.tEndPos.localScale.z);
		Vector3 last = next.transform.position;
		// The loop runs up to 500 steps until the index changes; last holds the position one step
		// before the hand-over, and the positive dot product shows the car was already past the
		// target along the line.
		for (int i = 0; i < 500 && next.tEndPos.localScale.z == number; i++) {
			last = next.transform.position;
			Scenes.Run(Scenes.Step);
		}
		Assert.True(Vector3.Dot(last - target, way) > 0f);
		Assert.Equal(number + 1, next.tEndPos.localScale.z);

		// Over one second every one of the 20 movers moves more than a unit.
		Vector3[] start = movers.Select(m => m.transform.position).ToArray();
		Scenes.Run(1f);
		Assert.All(Enumerable.Range(0, 20), i => Assert.True((movers[i].transform.position - start[i]).magnitude > 1f));

		csVehicleMove car = movers.First(m => m.VehicleName == "BackCar");
		// With the index at the last point, points.Length - 1, MoveNext wraps: the car jumps to
		// the first point at y 0, targets the second, and the first point's height is copied into
		// the target's x scale.
		car.tEndPos.localScale = new Vector3(40, 1, points.Length - 1);
		car.MoveNext();
		Assert.Equal(new Vector3(points[0].transform.position.x, 0, points[0].transform.position.z), car.transform.position);
		Assert.Equal(points[1].transform.position, car.tEndPos.localPosition);
		Assert.Equal(points[0].transform.position.y, car.tEndPos.localScale.x);
	}

	[Fact]
	public void AVariantVehicleSlowsBehindAnotherSeenByItsRays()
	{
		// With all movers parked, the bus stands 25 units ahead of one BackCar, both face +z, and
		// the car's target lies beyond the bus.
		csVehicleMove[] movers = StartTheVariant();
		foreach (csVehicleMove m in movers) m.transform.position = new Vector3(0, 0, -3000);
		GameObject bus = Scenes.MainBus();
		bus.transform.position = new Vector3(7, 0, 175);
		bus.transform.eulerAngles = Vector3.zero;
		csVehicleMove car = movers.First(m => m.VehicleName == "BackCar");
		car.transform.position = new Vector3(7, 0, 150);
		car.transform.eulerAngles = Vector3.zero;
		car.tEndPos.localPosition = new Vector3(7, 40, 250);
		car.tEndPos.localScale = new Vector3(40, 1, 0);
		car.vecEndPos = new Vector3(7, 0, 250);
		Scenes.Run(Scenes.Step);
		// A nonzero tTempPos after one step shows the bus was seen, and the speed is already under
		// 40 / 3.6, about 11.1.
		Assert.NotEqual(Vector3.zero, car.tTempPos.localPosition);
		float first = car.curSpeed_s;
		Assert.True(first < 40 / 3.6f);
		// Two seconds later the speed is under half of that and the car stands between 152 and
		// 166, short of the bus at 175, with no black mark given.
		Scenes.Run(2f);
		Assert.True(car.curSpeed_s < first / 2);
		Assert.InRange(car.transform.position.z, 152f, 166f);
		Assert.Equal(0, bus.GetComponent<csGlobal>().UserData.BlackMarks);
	}

	[Fact]
	public void AVariantVehicleBehindAnotherAtItsOwnPaceKeepsThatPace()
	{
		// Two BackCars 30 apart share a target with height and x scale 36; the rear one, cars[0],
		// sees the front one yet runs at about 10, close to 36 / 3.6, so a leader at the same pace
		// does not slow it.
		csVehicleMove[] movers = StartTheVariant();
		foreach (csVehicleMove m in movers) m.transform.position = new Vector3(0, 0, -3000);
		csVehicleMove[] cars = movers.Where(m => m.VehicleName == "BackCar").Take(2).ToArray();
		for (int i = 0; i < 2; i++) {
			cars[i].transform.position = new Vector3(0, 0, -1500 + 30 * i);
			cars[i].transform.eulerAngles = Vector3.zero;
			cars[i].tEndPos.localPosition = new Vector3(0, 36, -1200);
			cars[i].tEndPos.localScale = new Vector3(36, 1, 0);
			cars[i].vecEndPos = new Vector3(0, 0, -1200);
		}
		Scenes.Run(1f);
		Assert.NotEqual(Vector3.zero, cars[0].tTempPos.localPosition);
		Assert.InRange(cars[0].curSpeed_s, 9.5f, 10.5f);
	}

	[Fact]
	public void AVariantVehicleSlowsTowardASlowerPoint()
	{
		// The target, 30 units ahead, has height 20 against an x scale of 40; after a second the
		// speed is between 20 / 3.6 and one below 40 / 3.6, so it is falling toward the point's
		// value.
		csVehicleMove[] movers = StartTheVariant();
		foreach (csVehicleMove m in movers) m.transform.position = new Vector3(0, 0, -3000);
		csVehicleMove car = movers.First(m => m.VehicleName == "BackCar");
		car.transform.position = new Vector3(0, 0, -1500);
		car.transform.eulerAngles = Vector3.zero;
		car.tEndPos.localPosition = new Vector3(0, 20, -1470);
		car.tEndPos.localScale = new Vector3(40, 1, 0);
		car.vecEndPos = new Vector3(0, 0, -1470);
		Scenes.Run(1f);
		Assert.InRange(car.curSpeed_s, 20 / 3.6f, 40 / 3.6f - 1f);
	}

	[Fact]
	public void TheTestScriptMovesItsObjectByTheInputAxes()
	{
		// With Horizontal 1 and Vertical 0.5, two steps reach (4, 0, 2), so each step adds twice
		// the axis values on x and z.
		GameObject go = Scenes.Child(null, "mover", typeof(test));
		Input.axes["Horizontal"] = 1f;
		Input.axes["Vertical"] = 0.5f;
		Scenes.Run(Scenes.Step * 2);
		Assert.Equal(new Vector3(4, 0, 2), go.transform.position);
	}

	[Fact]
	public void AWheelKeepsTheTagItLastTouched()
	{
		// A collider with each tag is added in turn; one step later State holds that tag, and it
		// is destroyed before the next is added.
		GameObject wheel = Scenes.Child(null, "wheel", typeof(Rigidbody), typeof(BoxCollider), typeof(csWheelState));
		foreach (string tag in new[] { "ROADR", "GROUND" }) {
			GameObject ground = Scenes.Child(null, tag, typeof(BoxCollider));
			ground.tag = tag;
			Scenes.Run(Scenes.Step);
			Assert.Equal(tag, wheel.GetComponent<csWheelState>().State);
			Object.Destroy(ground);
		}
	}
}
