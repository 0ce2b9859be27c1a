/*
 * Tests the comfort score on a traffic level. Speeding, running a red light and driving past a
 * no-entry sign cost points, and leaving a crossing scores the light and the blinkers. A bus
 * stop's door command runs a cut scene. Level builds three lanes joined at a lit crossing, then
 * loads and starts the player with Game.ElapsedTime choosing the light phase. CrossTheCrossing
 * sends the trigger enter and exit itself, turning the car in between, so the exit side comes from
 * its heading.
 */
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using ParkingGame.Traffic_v2;
using ParkingGame.Waypoints;
using UnityEngine;
using Xunit;

namespace Game.Tests.Traffic
{
	public class ComfortTests : TrafficTest
	{
		TrafficCrossing crossing;
		ComfortPoints comfort;
		Car player;

		/// <summary>
		/// A 50 km/h road north to a crossing with lights at z 110 (exits east and north), the GPS, the
		/// comfort score and the HUD messages; the player on the road, belted with lights on.
		/// </summary>
		void Level(float lightsTime, float startPoints, System.Action scene = null)
		{
			// An orthographic GUI camera with a DragObserver.
			GameObject cam = new GameObject("GUICamera", typeof(Camera), typeof(DragObserver));
			cam.GetComponent<Camera>().orthographic = true;
			GameObject label = new GameObject("Label", typeof(MessageLabel));
			label.SetActive(false);
			Add<MessageDisplayManager>("Messages", m => m.label = label.GetComponent<MessageLabel>());

			// South ends at z 100. North starts at z 120, and east runs along z 112, so all three
			// meet inside the crossing's box.
			TrafficLineGroup south = Lane("South", Vector3.zero, new Vector3(0f, 0f, 100f));
			TrafficLineGroup east = Lane("East", new Vector3(10f, 0f, 112f), new Vector3(110f, 0f, 112f));
			TrafficLineGroup north = Lane("North", new Vector3(0f, 0f, 120f), new Vector3(0f, 0f, 220f));
			Connect(south, east, Direction.Right);
			Connect(south, north);
			// The 20 m box centred at z 110 spans z 100 to 120 on the Crossroad layer, with the
			// south lane as its only bottom entry.
			crossing = Add<TrafficCrossing>("Crossing", c =>
			{
				c.gameObject.AddComponent<BoxCollider>().size = new Vector3(20f, 5f, 20f);
				c.gameObject.layer = LayerMask.NameToLayer("Crossroad");
				c.transform.position = new Vector3(0f, 0f, 110f);
				c.bottomSideIncomming.Add(south);
			});
			south.crossing = crossing;
			south.incomingSide = CrossroadSide.Bottom;
			Add<TrafficManager>("TrafficManager", m => m.enabledNewTraffic = true);
			Gps();
			Add<SetTargetOnVehicleLoaded>("Destination", t => t.transform.position = new Vector3(0f, 0f, 200f));
			comfort = Add<ComfortPoints>("ComfortPoints", c =>
			{
				c.objectsToDisableOnCutScene = new GameObject[0];
				c.startPoints = startPoints;
			});
			scene?.Invoke();
			PlayerLoop.Frame();

			// The player starts at x 0.5 on the south lane, 10 m in.
			player = LoadPlayer(new Vector3(0.5f, 0f, 10f));
			player.Seatbelts = true;
			player.FrontLights = 1;
			LevelLoaded();
			// The tests use 16 s, where the bottom side is red, and 32 s.
			Game.ElapsedTime = lightsTime;
			Game.StartGame();
			PlayerLoop.Frames(5);
		}

		/// <summary>Drives through the crossing: in from the south, out on the given side.</summary>
		void CrossTheCrossing(CrossroadSide exit)
		{
			// 5 m before the crossing's near edge.
			player.transform.position = new Vector3(0.5f, 0f, 95f);
			PlayerLoop.Frames(5);
			Collider crossroad = crossing.GetComponent<Collider>();
			player.SendMessage("OnTriggerEnter", crossroad);
			// Yaw 90 exits right, -90 exits left, and 0 goes straight.
			player.transform.eulerAngles = new Vector3(0f, exit == CrossroadSide.Right ? 90f : exit == CrossroadSide.Left ? -90f : 0f, 0f);
			player.SendMessage("OnTriggerExit", crossroad);
		}

		[Fact]
		public void ComfortScoreTakesSpeedingARedLightAndANoEntryAndTheLevelFailsAtTheMinimum()
		{
			// In an odd light cycle the bottom side is red.
			Level(16f, 100f);
			Assert.Equal(100f, comfort.currentPoints);

			// At 40 m/s on the 50 km/h road for 1.5 s, the score drops from 100 to 60.
			player.Rigidbody.velocity = new Vector3(0f, 0f, 40f);
			Play(1.5f);
			Assert.Equal(60f, comfort.currentPoints);
			// Stopping and playing another 0.1 s ends the speeding before the crossing.
			player.Rigidbody.velocity = Vector3.zero;
			Play(0.1f);

			// The red light costs 40 more: 60 becomes 20.
			CrossTheCrossing(CrossroadSide.Top);
			Assert.Equal(20f, comfort.currentPoints);

			// The no-entry sign stands on the north lane. Passing its start and then its end line
			// while facing north takes the last 20 points, which fails the level.
			GameObject sign = new GameObject("NoEntry", typeof(NoEntrySign));
			sign.transform.position = new Vector3(0f, 0f, 160f);
			GameObject start = Add<SignStartLineTrigger>("StartLine", t => { t.transform.SetParent(sign.transform, false); t.triggerLayer = LayerMask.GetMask("Vehicle"); }).gameObject;
			GameObject end = Add<SignEndLineTrigger>("EndLine", t => { t.transform.SetParent(sign.transform, false); t.triggerLayer = LayerMask.GetMask("Vehicle"); }).gameObject;
			player.transform.eulerAngles = Vector3.zero;
			start.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
			end.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());

			Assert.Equal(0f, comfort.currentPoints);
			Assert.Equal(GameResult.Failed, Game.GameResult);
			Assert.Equal(GameState.EndGameAnimation, Game.GameState);
		}

		/// <summary>
		/// At 16 s straight through loses 40, and at 32 s it gains 40. A right turn with the right
		/// blinker gains 80 at either time. A left turn, or a right turn with the left blinker,
		/// gains nothing. The blinkers are off after each crossing.
		/// </summary>
		[Theory]
		[InlineData(16f, CrossroadSide.Top, false, false, -40f)]
		[InlineData(32f, CrossroadSide.Top, false, false, 40f)]
		[InlineData(32f, CrossroadSide.Right, false, true, 80f)]
		[InlineData(16f, CrossroadSide.Right, false, true, 80f)]
		[InlineData(32f, CrossroadSide.Left, false, false, 0f)]
		[InlineData(32f, CrossroadSide.Right, true, false, 0f)]
		public void LeavingACrossroadScoresTheLightAndTheBlinkers(float lightsTime, CrossroadSide exit, bool left, bool right, float change)
		{
			Level(lightsTime, 500f);
			player.LeftBlinkers = left;
			player.RightBlinkers = right;

			CrossTheCrossing(exit);

			Assert.Equal(500f + change, comfort.currentPoints);
			Assert.False(player.LeftBlinkers || player.RightBlinkers);
		}

		/// <summary>
		/// A trigger stop whose camera position is its own transform.
		/// </summary>
		static BusStop Stop(string name, int index, Vector3 position)
		{
			return Add<BusStop>(name, b =>
			{
				BoxCollider box = b.gameObject.AddComponent<BoxCollider>();
				box.size = new Vector3(4f, 2f, 8f);
				box.isTrigger = true;
				b.index = index;
				b.CamPos = b.transform;
				b.transform.position = position;
			});
		}

		[Fact]
		public void OpeningTheDoorsAtTheBusStopRunsTheCutSceneAndSendsTheBusOnToTheNextStop()
		{
			BusStop first = null, second = null;
			GameObject hud = new GameObject("Hud");
			Button doors = null;
			// The callback adds the camera rig, the waypoint prefab and manager, stops at z 40 and
			// 80, and the door button, before the first frame.
			Level(0f, 500f, () =>
			{
				GameObject carCamera = new GameObject("CarCamera");
				new GameObject("Camera", typeof(Camera)).transform.parent = carCamera.transform;
				carCamera.AddComponent<CarCameras>();
				ParkingGame.Cameras.CameraSettingsManager.Instance.RegisterCabinCam(new GameObject("CabCamera", typeof(Camera)).GetComponent<Camera>());
				GameObject visual = new GameObject("waypoint", typeof(WaypointVisual), typeof(MeshRenderer));
				visual.transform.SetParent(Prefabs.transform, false);
				Resources.Register("Prefabs/Particles/waypoint", visual);
				Add<WaypointManager>("WaypointManager");
				first = Stop("FirstStop", 0, new Vector3(5f, 0f, 40f));
				second = Stop("SecondStop", 1, new Vector3(5f, 0f, 80f));
				doors = Add<Button>("ChangeDoorButton", b => b.gameObject.AddComponent<BoxCollider>());
				doors.gameObject.AddComponent<ChangeDoorCommand>();
			});
			// Set after Level because ComfortPoints was created with an empty list.
			comfort.objectsToDisableOnCutScene = new[] { hud };
			// The door button stays hidden until the bus is at a stop.
			Assert.False(doors.gameObject.activeSelf);
			Assert.Same(first, WaypointManager.Instance.ActiveWaypoint);

			player.transform.position = first.transform.position;
			first.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
			Assert.True(doors.gameObject.activeSelf);

			// Pressing the doors adds 40 points (500 becomes 540). It hides the HUD and the
			// button, marks the stop visited and makes the second stop the active waypoint.
			doors.SendMessage("HandleButtonUp", doors);
			PlayerLoop.Frame();
			Assert.Equal(540f, comfort.currentPoints);
			Assert.False(hud.activeSelf);
			Assert.False(doors.gameObject.activeSelf);
			Assert.True(first.IsVisited);
			Assert.Same(second, WaypointManager.Instance.ActiveWaypoint);

			Game.ElapsedTime = 10f;
			// After 6.5 s the cut scene is over: the HUD and the button are back, and the game is
			// still playing.
			PlayerLoop.Seconds(6.5f);
			Assert.True(hud.activeSelf);
			Assert.True(doors.gameObject.activeSelf);
			Assert.Equal(70f, comfort.NextBusStopTime);
			Assert.Equal(GameState.Playing, Game.GameState);
		}
	}
}
