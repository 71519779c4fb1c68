using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main level, started from its dashboard as the game starts it.</summary>
public class LevelTests : SceneTest
{
	csGlobal Start()
	{
		Scenes.Level();
		Scenes.Run(Scenes.Step);
		return Scenes.MainBus().GetComponent<csGlobal>();
	}

	static void Place(csGlobal g, Vector3 position, float heading)
	{
		g.transform.position = position;
		g.transform.eulerAngles = new Vector3(0, heading, 0);
		g.rigidbody.Sleep();
	}

	static object[] Tiles(csGlobal g) { return g.gMapManager.mapList.Cast<object>().ToArray(); }
	static int X(object t) { return t is CMapInfo ? ((CMapInfo)t).x : ((CParkMapInfo)t).x; }
	static int Z(object t) { return t is CMapInfo ? ((CMapInfo)t).z : ((CParkMapInfo)t).z; }
	static string Start(object t) { return t is CMapInfo ? ((CMapInfo)t).start : ((CParkMapInfo)t).start; }
	static string End(object t) { return t is CMapInfo ? ((CMapInfo)t).end : ((CParkMapInfo)t).end; }

	[Fact]
	public void StartPlaysTheLevelTheSavedMarksOpen()
	{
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
		Assert.Equal(12, tiles.Length);
		Assert.Equal("ParkingStartSN", ((CParkMapInfo)tiles[0]).mapname);
		Assert.StartsWith("ParkingEnd", ((CParkMapInfo)tiles[11]).mapname);
		string opposite = "NSEW";
		for (int i = 1; i < tiles.Length; i++) {
			Assert.Equal(1, System.Math.Abs(X(tiles[i]) - X(tiles[i - 1])) + System.Math.Abs(Z(tiles[i]) - Z(tiles[i - 1])));
			Assert.Equal(opposite["SNWE".IndexOf(End(tiles[i - 1]))], Start(tiles[i])[0]);
		}
		Assert.InRange(tiles.Skip(1).Take(10).Count(t => Start(t) != "S" ? End(t) == "N" : End(t) != "N"), 0, 1);
		Assert.Equal(((CParkMapInfo)tiles[11]).parkset.transform.FindChild("MainParkRect"), g.MainParkPos);
		Assert.Equal(4, Object.FindObjectsOfType<BoxCollider>().Count(b => b.gameObject.tag == "ParkBus"));

		// Route targets are numbered tile by tile, each inside its own tile.
		for (int i = 0; i < 10; i++) Assert.True(((CMapInfo)tiles[i + 1]).PosInMap((Vector3)g.gScore.TargetCosList[i]));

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
		Assert.All(cars, c => Assert.Contains(points, p => p.transform.localEulerAngles.x == 1f && (p.transform.position - c.transform.position).magnitude < 41f));
		float[] targets = cars.Select(c => c.transform.FindChild("EndPos").localScale.z).ToArray();
		Vector3[] start = cars.Select(c => c.transform.position).ToArray();
		bool[] handedOn = new bool[5];
		Scenes.Run(12f, () => {
			for (int i = 0; i < 5; i++) handedOn[i] |= cars[i].transform.FindChild("EndPos").localScale.z != targets[i];
		});
		Assert.Equal(new[] { true, true, true, true, true }, handedOn);
		Assert.All(Enumerable.Range(0, 5), i => Assert.True((cars[i].transform.position - start[i]).magnitude > 10f));

		GameObject[] ordered = points.OrderBy(p => p.transform.localScale.z).ToArray();
		g.gVehicleManager.MoveNext(cars[0], 3, 10f, 0);
		Assert.Equal(ordered[4].transform.position, cars[0].transform.FindChild("EndPos").localPosition);
		Assert.Equal(36f, cars[0].transform.FindChild("EndPos").localScale.x, 2);
		g.gVehicleManager.MoveNext(cars[0], ordered.Length - 1, 10f, 0);
		Assert.Equal(new Vector3(ordered[0].transform.position.x, 0, ordered[0].transform.position.z), cars[0].transform.position);
		Assert.Equal(ordered[1].transform.position, cars[0].transform.FindChild("EndPos").localPosition);
	}

	[Fact]
	public void TrafficStopsWellBehindTheBus()
	{
		csGlobal g = Start();
		GameObject[] buses = Object.FindObjectsOfType<csVehicleMove1>().Where(v => v.gameObject.tag == "BackBus").Select(v => v.gameObject).ToArray();
		foreach (GameObject other in buses) other.transform.position = new Vector3(3, 0, -2000);
		GameObject follower = buses[0];
		follower.transform.position = new Vector3(3, 0, 150);
		g.gVehicleManager.MoveNext(follower, 0, 30 / 3.6f, 0);
		follower.transform.eulerAngles = Vector3.zero;
		Place(g, new Vector3(3, 0, 180), 0);
		Scenes.Run(6f);
		float gap = g.transform.position.z - follower.transform.position.z;
		Assert.InRange(gap, 15f, 25f);
		Assert.Equal(0, g.UserData.BlackMarks);
		Scenes.Run(1f);
		Assert.Equal(gap, g.transform.position.z - follower.transform.position.z, 2);
	}
}
