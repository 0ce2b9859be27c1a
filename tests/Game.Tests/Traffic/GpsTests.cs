/*
 * Tests the traffic GPS on a crossroad of lanes. The route search runs from the player's car to a
 * target, either a placed destination or a click on the map. The tests then check the road arrows,
 * the drawn path, the markers, and what happens to the route when the target is unreachable or
 * cleared.
 */
using System.Linq;
using ParkingGame.Traffic_v2;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Traffic
{
	public class GpsTests : TrafficTest
	{
		/// <summary>
		/// These four lanes are set by CrossroadWithGps and compared against the GPS path.
		/// </summary>
		TrafficLineGroup south, west, east, north;

		/// <summary>A road north to a crossing at z 110 that leads west, east and on north; the GPS with its arrows.</summary>
		TrafficGPS CrossroadWithGps()
		{
			south = Lane("South", Vector3.zero, new Vector3(0f, 0f, 100f));
			west = Lane("West", new Vector3(-10f, 0f, 108f), new Vector3(-110f, 0f, 108f));
			east = Lane("East", new Vector3(10f, 0f, 112f), new Vector3(110f, 0f, 112f));
			north = Lane("North", new Vector3(0f, 0f, 120f), new Vector3(0f, 0f, 220f));
			// West is joined as a left turn and east as a right turn. North continues straight
			// from the south lane.
			Connect(south, west, Direction.Left);
			Connect(south, east, Direction.Right);
			Connect(south, north);
			Add<TrafficManager>("TrafficManager");
			return Gps();
		}

		[Fact]
		public void GpsFindsTheRouteToTheTargetLaysTheRoadArrowsAndDrawsThePath()
		{
			TrafficGPS gps = CrossroadWithGps();
			GPSPath ribbon = Add<GPSPath>("Path", p => p.gameObject.AddComponent<MeshFilter>());
			// The destination lies near the east lane's far end, so the expected route is south
			// then east.
			Add<SetTargetOnVehicleLoaded>("Destination", t => t.transform.position = new Vector3(95f, 0f, 113f));
			GPSMarkerPlayer playerMarker = Add<GPSMarkerPlayer>("PlayerMarker");
			PlayerLoop.Frame();
			Car player = LoadPlayer(new Vector3(0.5f, 0f, 10f));
			LevelLoaded();
			PlayerLoop.Frames(5);

			Assert.Equal(new[] { south, east }, gps.path);
			Assert.NotNull(player.GetComponent<GPSPlayerCar>());
			Renderer[] arrows = gps.GetComponentsInChildren<MeshRenderer>().Where(r => r.enabled).ToArray();
			Assert.NotEmpty(arrows);
			// Every enabled arrow lies either on the south lane, where x is near 0, or on the east
			// lane, where z is near 112.
			Assert.All(arrows, a => Assert.True(Mathf.Abs(a.transform.position.x) < 1f || Mathf.Abs(a.transform.position.z - 112f) < 1f));
			// The path points run from the player's position to the destination, both at height
			// 10001.
			Assert.Equal(new Vector3(0.5f, 10001f, 10f), gps.pathPointsPositions.First());
			Assert.Equal(new Vector3(95f, 10001f, 113f), gps.pathPointsPositions.Last());
			Assert.DoesNotContain(gps.pathArrowsPositions, a => a.groupId == east.GroupId && a.pointId >= 4);
			Vector3[] vertices = ribbon.GetComponent<MeshFilter>().sharedMesh.vertices;
			Assert.Contains(vertices, v => v.z > 105f && v.x > 80f);
			Assert.Equal(new Vector3(95f, 0f, 113f), gps.destinationTargetMinimap.transform.position);
			Assert.True(gps.destinationTargetMinimap.gameObject.activeSelf);

			player.transform.position = new Vector3(0.5f, 0f, 40f);
			PlayerLoop.Frame();
			// The player marker follows the car from frame to frame.
			Assert.Equal(40f, playerMarker.transform.position.z);

			// With path drawing off, the GPS stops updating but still tracks the closest road
			// point, at z 70.
			gps.drawPath = false;
			player.transform.position = new Vector3(0.5f, 0f, 70f);
			PlayerLoop.Frames(5);
			Assert.False(gps.IsUpdating);
			Assert.Equal(70f, gps.ClosestPositionOnRoad.z, 3);
		}

		[Fact]
		public void ClickOnTheMapSetsTheNearestRoadAsTargetAndAClickAwayFromRoadsClearsIt()
		{
			TrafficGPS gps = CrossroadWithGps();
			GPSMapGetTarget map = Add<GPSMapGetTarget>("Map", m => m.gameObject.AddComponent<RectTransform>());
			PlayerLoop.Frame();
			LoadPlayer(new Vector3(0.5f, 0f, 10f));
			PlayerLoop.Frame();

			// The island lane joins no other lane, so a target on it leaves the route empty and
			// the GPS idle.
			TrafficLineGroup island = Lane("Island", new Vector3(300f, 0f, 0f), new Vector3(300f, 0f, 40f));
			PlayerLoop.Frame();
			gps.SetTargetPoint(island.points[1], island.points[1].cachedGlobalPosition);
			PlayerLoop.Frames(5);
			Assert.Empty(gps.path);
			Assert.False(gps.IsUpdating);

			// A click near the north road makes the north lane the target group, giving the route
			// south then north.
			map.OnPointerClick(new PointerEventData { position = new Vector2(0.5f, 100f) });
			PlayerLoop.Frames(5);
			Assert.Same(north, gps._targetGroup);
			Assert.Equal(new[] { south, north }, gps.path);

			// A click far from any road clears the target. This hides the minimap destination,
			// empties the path and disables every arrow, and TrafficGPS must throw no exception.
			map.OnPointerClick(new PointerEventData { position = new Vector2(2000f, 2000f) });
			PlayerLoop.Frames(5);
			Assert.Null(gps.TargetPoint);
			Assert.False(gps.destinationTargetMinimap.gameObject.activeSelf);
			Assert.Empty(gps.path);
			Assert.DoesNotContain(gps.GetComponentsInChildren<MeshRenderer>(), r => r.enabled);
			Assert.DoesNotContain(PlayerLoop.Exceptions, e => e.TargetSite.DeclaringType == typeof(TrafficGPS));
		}
	}
}
