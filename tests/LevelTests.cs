/*
 * Drives the main level through the Scenes helpers and checks the csGlobal on the main bus, its
 * map of tiles, the traffic, the dashboard, the results and social panels, and the save file.
 * Tests arrange saved data with Save and call Start, then move the bus with Place or
 * WalkToStraightRoad, press screen points or send button messages, run simulated time and assert.
 * The tiles come from mapList as CMapInfo road tiles between CParkMapInfo lots and are read
 * through the type-switching helpers X, Z, StartSide and EndSide. ParkAndTurnTheKey fixes the
 * times and wheel scores before turning the key, so the scoring tests get known numbers.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main level, started from its dashboard as the game starts it.</summary>
public class LevelTests : SceneTest
{
	/// <summary>
	/// Builds the level, runs a single step and returns the csGlobal of the main bus.
	/// </summary>
	csGlobal Start()
	{
		Scenes.Level();
		Scenes.Run(Scenes.Step);
		return Scenes.MainBus().GetComponent<csGlobal>();
	}

	/// <summary>
	/// Moves and turns the bus directly, then calls Sleep on its rigidbody; the heading is a yaw in
	/// degrees, with 0 facing +z, the N side in WalkToStraightRoad.
	/// </summary>
	static void Place(csGlobal g, Vector3 position, float heading)
	{
		g.transform.position = position;
		g.transform.eulerAngles = new Vector3(0, heading, 0);
		g.rigidbody.Sleep();
	}

	static object[] Tiles(csGlobal g) { return g.gMapManager.mapList.Cast<object>().ToArray(); }
	/// <summary>
	/// Each accessor casts by tile type, because mapList mixes CMapInfo and CParkMapInfo; any other
	/// type throws InvalidCastException.
	/// </summary>
	static int X(object t) { return t is CMapInfo ? ((CMapInfo)t).x : ((CParkMapInfo)t).x; }
	static int Z(object t) { return t is CMapInfo ? ((CMapInfo)t).z : ((CParkMapInfo)t).z; }
	static string StartSide(object t) { return t is CMapInfo ? ((CMapInfo)t).start : ((CParkMapInfo)t).start; }
	static string EndSide(object t) { return t is CMapInfo ? ((CMapInfo)t).end : ((CParkMapInfo)t).end; }

	[Fact]
	public void StartPlaysTheLevelTheSavedMarksOpen()
	{
		// Saved LevelMark 1 opens level index 1, reported to analytics as Level 2, with ten route
		// targets, the bus at (3, 0, −20) and no finger on any control; LevelMark 7 gives level 2.
		Save(u => u.LevelMark = 1);
		csGlobal g = Start();
		Assert.Equal(1, g.GameLevel);
		Assert.Equal("Level 2", GoogleAnalytics.instance.screens.Last());
		Assert.Equal(10, g.gScore.TargetCosList.Count);
		Assert.Equal(new Vector3(3, 0, -20), g.transform.position);
		Assert.Equal(new[] { -1, -1, -1, -1 }, new[] { g.HandleId, g.MotorId, g.TopViewId, g.HeadViewId });

		Scenes.Setup(SaveFolder);
		Save(u => u.LevelMark = 7);
		Assert.Equal(2, Start().GameLevel);
	}

	[Fact]
	public void TheRouteJoinsTileToTileBetweenTheLotsAndKeepsAWindowActive()
	{
		csGlobal g = Start();
		object[] tiles = Tiles(g);
		// Twelve tiles: the start lot, ten road tiles and an end lot whose name starts with
		// ParkingEnd; MainParkPos is the end lot's MainParkRect, and four ParkBus box colliders
		// exist.
		Assert.Equal(12, tiles.Length);
		Assert.Equal("ParkingStartSN", ((CParkMapInfo)tiles[0]).mapname);
		Assert.StartsWith("ParkingEnd", ((CParkMapInfo)tiles[11]).mapname);
		string opposite = "NSEW";
		// Each pair of neighbours differs by one grid unit in x or z, and the entry faces the
		// exit: an end of N is index 1 in SNWE, which maps to S, so the next tile must start on S.
		for (int i = 1; i < tiles.Length; i++) {
			Assert.Equal(1, System.Math.Abs(X(tiles[i]) - X(tiles[i - 1])) + System.Math.Abs(Z(tiles[i]) - Z(tiles[i - 1])));
			Assert.Equal(opposite["SNWE".IndexOf(EndSide(tiles[i - 1]))], StartSide(tiles[i])[0]);
		}
		// Counts the road tiles for which exactly one of "enters from S" and "leaves by N" holds:
		// S to E counts, while S to N or W to E does not; at most one may.
		Assert.InRange(tiles.Skip(1).Take(10).Count(t => StartSide(t) != "S" ? EndSide(t) == "N" : EndSide(t) != "N"), 0, 1);
		Assert.Equal(((CParkMapInfo)tiles[11]).parkset.transform.FindChild("MainParkRect"), g.MainParkPos);
		Assert.Equal(4, Object.FindObjectsOfType<BoxCollider>().Count(b => b.gameObject.tag == "ParkBus"));

		// Route targets are numbered tile by tile, each inside its own tile.
		for (int i = 0; i < 10; i++) Assert.True(((CMapInfo)tiles[i + 1]).PosInMap((Vector3)g.gScore.TargetCosList[i]));

		// At the start the first four tiles are active and the fifth is not; after the bus visits
		// the centres of tiles 1 to 6 (grid index × 200), tiles 2 to 9 are active, four behind and
		// three ahead of tile 6.
		Assert.Equal(new[] { true, true, true, true, false }, tiles.Take(5).Select(t => t is CMapInfo ? ((CMapInfo)t).map.activeSelf : ((CParkMapInfo)t).map.activeSelf));
		for (int i = 1; i <= 6; i++) {
			Place(g, new Vector3(X(tiles[i]) * 200, 0, Z(tiles[i]) * 200), 0);
			Scenes.Run(Scenes.Step);
		}
		Assert.Equal(Enumerable.Range(0, 12).Select(i => i >= 2 && i <= 9).ToArray(),
			tiles.Select(t => t is CMapInfo ? ((CMapInfo)t).map.activeSelf : ((CParkMapInfo)t).map.activeSelf).ToArray());
	}

	[Fact]
	public void TrafficStartsOnSpawnPointsAndDrivesFromPointToPoint()
	{
		csGlobal g = Start();
		GameObject[] cars = Object.FindObjectsOfType<csVehicleMove1>().Where(v => v.gameObject.tag == "BackCar").Select(v => v.gameObject).ToArray();
		Assert.Equal(5, cars.Length);
		GameObject[] points = GameObject.FindGameObjectsWithTag("CarPos");
		// Every car must start within 41 m of one of the CarPos points whose local x angle reads
		// 1.
		Assert.All(cars, c => Assert.Contains(points, p => p.transform.localEulerAngles.x == 1f && (p.transform.position - c.transform.position).magnitude < 41f));
		// The test reads EndPos's localScale.z as each car's current point, the same kind of value
		// the CarPos points are sorted by below, and expects it to change for all five within 12 s
		// while each car moves more than 10 m.
		float[] targets = cars.Select(c => c.transform.FindChild("EndPos").localScale.z).ToArray();
		Vector3[] start = cars.Select(c => c.transform.position).ToArray();
		bool[] handedOn = new bool[5];
		Scenes.Run(12f, () => {
			for (int i = 0; i < 5; i++) handedOn[i] |= cars[i].transform.FindChild("EndPos").localScale.z != targets[i];
		});
		Assert.Equal(new[] { true, true, true, true, true }, handedOn);
		Assert.All(Enumerable.Range(0, 5), i => Assert.True((cars[i].transform.position - start[i]).magnitude > 10f));

		GameObject[] ordered = points.OrderBy(p => p.transform.localScale.z).ToArray();
		// MoveNext with index 3 aims the car at ordered[4], written into EndPos's localPosition,
		// with 10 m/s kept as 36 in its localScale.x, 10 × 3.6.
		g.gVehicleManager.MoveNext(cars[0], 3, 10f, 0);
		Assert.Equal(ordered[4].transform.position, cars[0].transform.FindChild("EndPos").localPosition);
		Assert.Equal(36f, cars[0].transform.FindChild("EndPos").localScale.x, 2);
		// Passing the last index wraps round: the car is set on ordered[0] at ground height and
		// aimed at ordered[1].
		g.gVehicleManager.MoveNext(cars[0], ordered.Length - 1, 10f, 0);
		Assert.Equal(new Vector3(ordered[0].transform.position.x, 0, ordered[0].transform.position.z), cars[0].transform.position);
		Assert.Equal(ordered[1].transform.position, cars[0].transform.FindChild("EndPos").localPosition);
	}

	[Fact]
	public void TrafficStopsWellBehindTheBus()
	{
		csGlobal g = Start();
		GameObject[] buses = Object.FindObjectsOfType<csVehicleMove1>().Where(v => v.gameObject.tag == "BackBus").Select(v => v.gameObject).ToArray();
		// The other buses are sent 2000 m behind, so only the follower can close in on the bus.
		foreach (GameObject other in buses) other.transform.position = new Vector3(3, 0, -2000);
		GameObject follower = buses[0];
		follower.transform.position = new Vector3(3, 0, 150);
		// The follower at z 150 is sent on at 30 / 3.6 ≈ 8.33 m/s, and the bus is parked 30 m
		// ahead at z 180.
		g.gVehicleManager.MoveNext(follower, 0, 30 / 3.6f, 0);
		follower.transform.eulerAngles = Vector3.zero;
		Place(g, new Vector3(3, 0, 180), 0);
		Scenes.Run(0.2f);
		// While it closes in, it aims 15 m short of the bus.
		Assert.Equal(g.transform.position.z - 15f, follower.transform.FindChild("TempPos").localPosition.z, 1);
		Scenes.Run(5.8f);
		float gap = g.transform.position.z - follower.transform.position.z;
		// After six seconds the follower stands 15 to 25 m behind without a black mark, and the
		// gap stays the same, to two decimals, for one more second.
		Assert.InRange(gap, 15f, 25f);
		Assert.Equal(0, g.UserData.BlackMarks);
		Scenes.Run(1f);
		Assert.Equal(gap, g.transform.position.z - follower.transform.position.z, 2);
	}

	static Transform Wheel(csGlobal g, string w) { return g.transform.FindChild("Wheel/Wheel_" + w + "/Wheel_" + w + "_Collider"); }

	/// <summary>Walks the bus tile by tile, as the map expects, to the first straight road from the third on.</summary>
	static int WalkToStraightRoad(csGlobal g)
	{
		object[] tiles = Tiles(g);
		int k = 3;
		while (StartSide(tiles[k]) == "S" ? EndSide(tiles[k]) != "N" : EndSide(tiles[k]) == "N") k++;
		for (int i = 1; i <= k; i++) {
			Place(g, new Vector3(X(tiles[i]) * 200, 0, Z(tiles[i]) * 200), 0);
			Scenes.Run(Scenes.Step);
		}
		// The heading follows the exit side: N gives 0°, E gives 90°, anything else 270°; the bus
		// is then set on target k−1, which lies inside tile k.
		float heading = EndSide(tiles[k]) == "N" ? 0 : EndSide(tiles[k]) == "E" ? 90 : 270;
		Place(g, (Vector3)g.gScore.TargetCosList[k - 1], heading);
		Scenes.Run(Scenes.Step);
		return k;
	}

	[Fact]
	public void ThePedalsTheWheelAndTheViewsDriveTheBus()
	{
		// Both first-time flags are static; they are cleared so that the test can see the top and
		// back views set them.
		ConstValue.fTopShowed = ConstValue.fBackShowed = false;
		csGlobal g = Start();
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.88f);
		Scenes.Run(2f);
		// The accelerator at 95% of the width and 88% of the height gives Motor 0.8 and a
		// front-left motor torque of 12, and 2 s of it bring the bus to 4–5.5 m/s.
		Assert.Equal(0.8f, g.Motor, 2);
		Assert.Equal(12f, Wheel(g, "FL").GetComponent<WheelCollider>().motorTorque, 1);
		Assert.InRange(g.curSpeed_s, 4f, 5.5f);

		// Holding 90% of the width and 10% of the height gives the top view while the motor stays
		// at 0.8; releasing ends it, sets fTopShowed and hides the top indicator.
		Scenes.Press(Screen.width * 0.9f, Screen.height * 0.1f);
		Scenes.Run(0.2f);
		Assert.True(g.fTopView);
		Assert.Equal(0.8f, g.Motor, 2);
		Scenes.Release();
		Scenes.Run(Scenes.Step * 2);
		Assert.False(g.fTopView);
		Assert.True(ConstValue.fTopShowed);
		Assert.False(Scenes.Board.GetComponent<csBoardNGI>().goTopIndicator.activeSelf);

		// A tap at 10% of the width and 20% of the height turns the head-back view on; the same
		// tap later turns it off.
		Scenes.Press(Screen.width * 0.1f, Screen.height * 0.2f);
		Scenes.Run(0.1f);
		Scenes.Release();
		Scenes.Run(Scenes.Step * 2);
		Assert.True(g.fHeadBackView);
		Assert.True(ConstValue.fBackShowed);
		Vector2 c = g.HandleCenterPosR;
		// Five presses from 180° to 192° in 3° steps turn the wheel by 12°; the wheel sprite shows
		// 360 − 12 = 348°, and the front-left wheel turns to a positive y angle.
		for (int a = 180; a <= 192; a += 3) {
			Scenes.Press(c.x + 100 * Mathf.Cos(a * Mathf.Deg2Rad), c.y + 100 * Mathf.Sin(a * Mathf.Deg2Rad));
			Scenes.Run(Scenes.Step);
		}
		Scenes.Run(Scenes.Step);
		Assert.Equal(12f, g.curHandleSteer, 1);
		Assert.Equal(348f, Scenes.Board.transform.FindChild("spriteHandler").localEulerAngles.z, 1);
		Assert.True(Wheel(g, "FL").localEulerAngles.y > 0f);

		// Braking gives Brake 0.5, a back-left brake torque of 25 and the back light.
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.8f);
		Scenes.Run(0.1f);
		Assert.Equal(0.5f, g.Brake, 2);
		Assert.Equal(25f, Wheel(g, "BL").GetComponent<WheelCollider>().brakeTorque, 1);
		Assert.True(g.curBackLight);
		Scenes.Release();
		Scenes.Run(Scenes.Step);
		Scenes.Press(Screen.width * 0.1f, Screen.height * 0.2f);
		Scenes.Run(0.1f);
		Scenes.Release();
		Scenes.Run(Scenes.Step);
		Assert.False(g.fHeadBackView);
	}

	[Fact]
	public void WheelsScoreOnTheRightLaneAndLoseOffItOrOffTheGround()
	{
		csGlobal g = Start();
		int k = WalkToStraightRoad(g);
		// After the walk to straight tile k, the bus's current target number equals k.
		Assert.Equal(k, g.gScore.curTargetNum);
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.88f);
		Scenes.Run(2f);
		Scenes.Release();
		Assert.True(g.WLFL_Score > 3f);
		// Two seconds of driving on the right lane raise every wheel's score above 3, all four by
		// the same amount, show the front-left marker and count more than 2 s of road time.
		Assert.Equal(new[] { g.WLFL_Score, g.WLFL_Score, g.WLFL_Score }, new[] { g.WLFR_Score, g.WLBL_Score, g.WLBR_Score });
		Assert.True(g.gScore.FLPart.activeSelf);
		Assert.True(g.RoadingTime > 2f);

		float before = g.WLFL_Score;
		object tile = Tiles(g)[k];
		// Set 50 m off the tile centre in both x and z, the front-left wheel is on GROUND: its
		// score drops, the bonus is switched off with its mark hidden, and the blood overlay
		// shows.
		Place(g, new Vector3(X(tile) * 200 - 50, 0, Z(tile) * 200 - 50), g.transform.eulerAngles.y);
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.88f);
		Scenes.Run(1f);
		Scenes.Release();
		Assert.Equal("GROUND", g.groundtypeFL);
		Assert.True(g.WLFL_Score < before);
		Assert.False(g.gScore.fBonousEnable);
		Assert.False(g.gScore.goBonousMark.activeSelf);
		Assert.True(g.gBlood.BloodAlpha > 0f);

		// Airborne with a slight roll to the left is no roll-over.
		g.transform.position = g.transform.position + new Vector3(0, 3, 0);
		g.transform.eulerAngles = new Vector3(0, 0, -5);
		Scenes.Run(0.2f);
		Assert.False(g.groundedFL);
		Assert.True(g.UserData.Health > 0f);

		// Rolled 60° and lifted 3 m for 5 s, the front-left score ends at −(2000 − 50) = −1950 and
		// the front-right at −2000, and health reaches 0.
		g.transform.position = g.transform.position + new Vector3(0, 3, 0);
		g.transform.eulerAngles = new Vector3(0, 0, 60);
		Scenes.Run(5f);
		Assert.False(g.groundedFL);
		Assert.Equal(-(10 * 200 - 10 * 5f), g.WLFL_Score);
		Assert.Equal(-2000f, g.WLFR_Score);
		Assert.Equal(0f, g.UserData.Health);
	}

	[Fact]
	public void HardBrakingAndCollisionsCostHealthAndHardHitsABlackMark()
	{
		csGlobal g = Start();
		// All traffic is sent 2000 m behind, so nothing is hit while the bus speeds up.
		foreach (csVehicleMove1 v in Object.FindObjectsOfType<csVehicleMove1>()) v.transform.position = new Vector3(0, 0, -2000);
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.94f);
		Scenes.Run(9f);
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.94f);
		Scenes.Run(0.5f);
		Scenes.Release();
		// Nine seconds of full throttle, then half a second of hard braking, cost some health and
		// leave between 0.9 and 0.999.
		Assert.InRange(g.UserData.Health, 0.9f, 0.999f);

		float health = g.UserData.Health;
		GameObject car = new GameObject("car");
		car.tag = "BackCar";
		car.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		// A plain BackCar with a 2 m box 7 m ahead of the bus is hit within three steps; the speed
		// read just before sets the cost.
		car.transform.position = g.transform.position + g.transform.forward * 7 + new Vector3(0, 1, 0);
		float speed = g.curSpeed_s;
		Scenes.Run(Scenes.Step * 3);
		// A hit where speed × constCollW is above constAccidentCause counts as hard: one black
		// mark, full blood, the crash sound, health down by speed × constCollW, and the mark saved
		// at once.
		Assert.True(speed * g.constCollW > g.constAccidentCause);
		Assert.Equal(1, g.UserData.BlackMarks);
		Assert.Equal(1f, g.gBlood.BloodAlpha, 1);
		Assert.True(g.SndCrashGO.audio.isPlaying);
		Assert.Equal(health - speed * g.constCollW, g.UserData.Health, 2);
		Assert.Equal(1, Saved().BlackMarks);

		Scenes.Run(1.2f);
		health = g.UserData.Health;
		// After 1.2 s a parked bus loaded from ParkBuses/Bus1 is put 12 m ahead; the speed is read
		// one step before the hit.
		GameObject parked = Object.Instantiate(Resources.Load("ParkBuses/Bus1")) as GameObject;
		parked.transform.position = g.transform.position + g.transform.forward * 12;
		Scenes.Run(Scenes.Step * 5);
		speed = g.curSpeed_s;
		Scenes.Run(Scenes.Step);
		// Hitting the parked bus costs four times as much, speed × constCollW × 4, yet adds no
		// black mark.
		Assert.Equal(health - speed * g.constCollW * 4, g.UserData.Health, 2);
		Assert.Equal(1, g.UserData.BlackMarks);
	}

	/// <summary>
	/// Places the bus on the end lot's bay, shifted parkOffset metres along x, fixes road time 100,
	/// parking time 10 and every wheel score at 1000, then sends btnKeyClicked and runs one step.
	/// </summary>
	static void ParkAndTurnTheKey(csGlobal g, float parkOffset)
	{
		Place(g, g.MainParkPos.position + new Vector3(parkOffset, 0, 0), g.MainParkPos.eulerAngles.y);
		g.RoadingTime = 100;
		g.ParkingTime = 10;
		g.WLFL_Score = g.WLFR_Score = g.WLBL_Score = g.WLBR_Score = 1000;
		Scenes.Board.SendMessage("btnKeyClicked");
		Scenes.Run(Scenes.Step);
	}

	[Fact]
	public void TheKeyScoresTheRoadAndTheParkingAndEndsTheLevel()
	{
		// AdTime and ADFullShowTimes are static; the count is read first so that exactly one more
		// full-screen ad can be checked.
		ConstValue.AdTime = 200;
		int ads = ConstValue.ADFullShowTimes;
		csGlobal g = Start();
		ParkAndTurnTheKey(g, 0);
		// a = 10 × 400 + (2000 − 50) × 2 = 7900, so the road score is 4000 / 7900 × 150 ≈ 75.95.
		float a = 10 * 400 + (2000 - 10 * 5) * 2;
		Assert.Equal(4000 / a * 100 * 1.5f, g.RoadScore, 2);
		Assert.Equal(0f, g.RoadBonousScore);
		// Parking on the bay scores 600 with a bonus of 50; the level succeeds and opens the
		// replay, the score is saved, and LevelMark rises to 1.
		Assert.Equal(600f, g.ParkScore, 2);
		Assert.Equal(50f, g.ParkBonousScore, 2);
		Assert.True(g.fSuccessLevel && g.fRecordView);
		Assert.Equal(g.LevelScore, Saved().Score, 2);
		Assert.Equal(1, Saved().LevelMark);
		Assert.Equal("Success!\nCongratulation!\nYour Level Up!", Scenes.Find<UILabel>(Scenes.Results, "lblResult").text);
		Assert.Equal(((int)g.LevelScore).ToString(), Scenes.Find<UILabel>(Scenes.Results, "lblScore").text);
		Assert.Equal("100s", Scenes.Find<UILabel>(Scenes.Results, "lblRoadingTime").text);
		Assert.True(g.gScore.goBonousMark.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(ads + 1, ConstValue.ADFullShowTimes);
		Assert.Equal("displayInterstital", AdMobAndroid.calls.Last());

		// A bus of type 2 weighs the parking scores, and a bus off the bay fails the level.
		Scenes.Setup(SaveFolder);
		// Bus type 2 scales both parking scores by 1.4: 600 × 1.4 = 840 and 50 × 1.4 = 70.
		Save(u => { u.BusType = 2; u.LevelMark = 0; });
		g = Start();
		ParkAndTurnTheKey(g, 0);
		Assert.Equal(840f, g.ParkScore, 2);
		Assert.Equal(70f, g.ParkBonousScore, 2);

		Scenes.Setup(SaveFolder);
		float score = Saved().Score;
		g = Start();
		// Three metres off the bay, parking scores 0, the level fails and the saved score stays as
		// it was.
		ParkAndTurnTheKey(g, 3);
		Assert.Equal(0f, g.ParkScore);
		Assert.False(g.fSuccessLevel);
		Assert.Equal(score, Saved().Score);
		Assert.Equal("Failed", Scenes.Find<UILabel>(Scenes.Results, "lblResult").text);
	}

	[Fact]
	public void AnAccidentEndsTheLevelBeforeAnyScore()
	{
		// With five saved black marks, turning the key scores nothing and fails the level with the
		// lost-licence message, but the replay still opens.
		Save(u => u.BlackMarks = 5);
		csGlobal g = Start();
		ParkAndTurnTheKey(g, 0);
		Assert.Equal(0f, g.LevelScore);
		Assert.False(g.fSuccessLevel);
		Assert.True(g.fRecordView);
		Assert.False(g.gScore.goBonousMark.activeSelf);
		Assert.Equal("You lost licence!", Scenes.Find<UILabel>(Scenes.Results, "lblResult").text);
	}

	[Fact]
	public void TheReplayPutsTheBusAndTrafficWhereTheyWereRecorded()
	{
		csGlobal g = Start();
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.88f);
		Scenes.Run(2f);
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.94f);
		Scenes.Run(2f);
		Scenes.Release();
		// These are the positions the bus recorded over 4 s of driving and braking; turning the
		// key replays them.
		Vector3[] recorded = g.mainbusRecordArray.Cast<csMainBusRecordData>().Select(r => r.mainpos).ToArray();
		Scenes.Board.SendMessage("btnKeyClicked");
		Scenes.Run(Scenes.Step * 50);
		// After 50 steps the bus sits on the 50th recorded position, and the traffic frame that
		// record points to through VehicleInfoNo puts a visible bus on that frame's first bus
		// position.
		Assert.Equal(recorded[49], g.transform.position);
		csVehicleRecordData frame = (csVehicleRecordData)g.vehicleRecordArray[((csMainBusRecordData)g.mainbusRecordArray[49]).VehicleInfoNo];
		GameObject[] buses = Object.FindObjectsOfType<csVehicleMove1>().Where(v => v.gameObject.tag == "BackBus").Select(v => v.gameObject).ToArray();
		Assert.Contains(buses, b => b.transform.position == frame.buspos[0] && b.transform.FindChild("Graphics").gameObject.activeSelf);
		Assert.True(Scenes.Board.transform.FindChild("btnRecordView").gameObject.activeSelf);
		Assert.False(Scenes.Board.transform.FindChild("spriteAccel").gameObject.activeSelf);

		// Running the remaining records ends the replay on the last position, with scoring stopped
		// and the engine silent.
		Scenes.Run(recorded.Length * Scenes.Step);
		Assert.Equal(recorded.Last(), g.transform.position);
		Assert.True(g.gScore.fStopScore);
		Assert.False(g.transform.FindChild("SndEngine").GetComponent<AudioSource>().isPlaying);

		// btnRecordViewClicked restarts the replay from the first position with scoring back on.
		Scenes.Board.SendMessage("btnRecordViewClicked");
		Scenes.Run(Scenes.Step);
		Assert.Equal(recorded[0], g.transform.position);
		Assert.False(g.gScore.fStopScore);

		// Once the record view ends the gauges come back, driving forward shows only forward.
		g.fRecordView = false;
		Scenes.Run(Scenes.Step);
		Assert.True(Scenes.Board.transform.FindChild("spriteAccel").gameObject.activeSelf);
		Assert.Equal(new[] { true, true, false, false }, new[] { "spriteDirectionBarF", "spriteForward", "spriteDirectionBarB", "spriteBack" }
			.Select(n => Scenes.Board.transform.FindChild(n).gameObject.activeSelf).ToArray());
	}

	[Fact]
	public void TheReplayCameraStaysOverTheLastTileWhenTheBusLeavesEveryTile()
	{
		csGlobal g = Start();
		// At (−5000, 0, −5000) the bus is on no tile; after the whole replay the custom camera
		// stands at the record camera position of tile 0, the start lot.
		Place(g, new Vector3(-5000, 0, -5000), 0);
		Scenes.Run(Scenes.Step * 5);
		Scenes.Board.SendMessage("btnKeyClicked");
		Scenes.Run(g.mainbusRecordArray.Count * Scenes.Step);
		Assert.Equal(((CParkMapInfo)Tiles(g)[0]).GetRecordCameraPos(), GameObject.FindGameObjectsWithTag("CustomCamera")[0].transform.position);
	}

	[Fact]
	public void TheDashboardBarsFollowTheLevel()
	{
		csGlobal g = Start();
		// Health 0.4 draws the bar at 1 − 0.4 = 0.6, the share lost, and road time 75 draws its
		// bar at 0.5.
		g.UserData.Health = 0.4f;
		g.RoadingTime = 75;
		g.WLFL_Score = 975;
		g.WLFR_Score = -1000;
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.88f);
		Scenes.Run(0.5f);
		Transform b = Scenes.Board.transform;
		Assert.Equal(0.6f, b.FindChild("spriteHealthBar").localScale.x, 3);
		Assert.Equal(0.5f, b.FindChild("spriteRoadingTimeBar").localScale.x, 3);
		Assert.Equal(0.6f, b.FindChild("spriteAccel").localScale.y, 3);
		Assert.Equal(0.5f, b.FindChild("spriteWFFL").localScale.x, 3);
		Assert.Equal(0f, b.FindChild("spriteWF_FL").localScale.x);
		Assert.Equal(0.5f, b.FindChild("spriteWF_FR").localScale.x, 3);
		Assert.Equal("1", Scenes.Find<UILabel>(Scenes.Board, "lblLevel").text);
		// The key button stays hidden while accelerating and appears after a second of braking.
		Assert.False(b.FindChild("btnKey").gameObject.activeSelf);
		Scenes.Release();
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.94f);
		Scenes.Run(1f);
		Assert.True(b.FindChild("btnKey").gameObject.activeSelf);
	}

	[Fact]
	public void TheSocialButtonsAnswerOnceTheResultsShow()
	{
		// The Facebook login state is static; logging out first makes the first submit fail with
		// Not Logined!.
		GameFacebook.fLogined = false;
		FacebookAndroid.logout();
		Save(u => { u.LastUpdateScore = 3; u.Licence = 12; u.Score = 250; });
		csGlobal g = Start();
		UIButton post = Scenes.Find<UIButton>(Scenes.Social, "btnPostScreen");
		UILabel label = Scenes.Find<UILabel>(Scenes.Social, "lblSocialResult");
		// The post button is disabled until the results show, here after a failed park 3 m off the
		// bay.
		Assert.False(post.isEnabled);
		ParkAndTurnTheKey(g, 3);
		Assert.True(post.isEnabled);

		Scenes.Social.SendMessage("btnSubmitFacebookClick");
		Assert.StartsWith("Not Logined!", label.text);
		Scenes.Social.SendMessage("btnFBLoginClick");
		// After login, a submit disables posting until its answer arrives one step later.
		Scenes.Social.SendMessage("btnSubmitFacebookClick");
		Assert.False(post.isEnabled);
		Scenes.Run(Scenes.Step);
		Assert.Equal("Submitting to Facebook Success!", label.text);
		Assert.True(post.isEnabled);
		uint posted = 0;
		Prime31.Facebook.instance.graphRequest("me/scores", (error, result) => posted = (uint)((IDictionary)((IList)((IDictionary)result)["data"])[0])["score"]);
		Assert.Equal(325250u, posted);
		Scenes.Social.SendMessage("btnPostScreenClick");
		Scenes.Run(0.1f);
		Assert.Equal("Posting screen Success!", label.text);

		FacebookAndroid.logout();
		// With the user cancelling, a post while logged out fails with a retry message.
		FacebookAndroid.userCancels = true;
		Scenes.Social.SendMessage("btnPostScreenClick");
		FacebookAndroid.userCancels = false;
		Scenes.Run(Scenes.Step);
		Assert.Equal("Posting screen Failed!\nTry again", label.text);

		Scenes.Social.SendMessage("btnInviteClick");
		// An invite left processing is given up after ConstValue.SocialMaxTime: the label asks to
		// try again and the flag is cleared.
		GameFacebook.fProcessing = true;
		Scenes.Run(ConstValue.SocialMaxTime + 0.1f);
		Assert.Equal("Try again!", label.text);
		Assert.False(GameFacebook.fProcessing);

		Scenes.Social.SendMessage("btnSubmitGoogleClick");
		Scenes.Run(Scenes.Step);
		Assert.Equal("Submitting to Google Leaderboard Success!", label.text);
		// The leaderboard value is the licence times 100000 plus the whole level score, so licence
		// 12 with a score of 75 would post 1200075.
		Assert.Equal(12 * 100000 + (int)g.LevelScore, Social.scores[ConstValue.GetLeaderboardID(1)]);
	}

	[Fact]
	public void TheSoundFollowsThePedals()
	{
		csGlobal g = Start();
		AudioSource accel = g.transform.FindChild("SndAcceler").GetComponent<AudioSource>();
		AudioSource brake = g.transform.FindChild("SndBrake").GetComponent<AudioSource>();
		AudioSource engine = g.transform.FindChild("SndEngine").GetComponent<AudioSource>();
		// Accelerating plays the acceleration sound instead of the engine; braking swaps it for
		// the brake sound, and 0.1 s after release the engine plays again.
		Scenes.Press(Screen.width * 0.95f, Screen.height * 0.88f);
		Scenes.Run(2f);
		Assert.True(accel.isPlaying);
		Assert.False(engine.isPlaying);
		Scenes.Press(Screen.width * 0.85f, Screen.height * 0.8f);
		Scenes.Run(0.5f);
		Assert.True(brake.isPlaying);
		Assert.False(accel.isPlaying);
		Scenes.Release();
		Scenes.Run(0.1f);
		Assert.True(engine.isPlaying);
	}
}
