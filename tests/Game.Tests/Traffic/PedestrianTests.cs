/*
 * Checks the pedestrian system on small hand-built levels. A PedestrianManager pools walkers
 * cloned from the prefab built here and places them on lanes of Pavement point type once the
 * player vehicle is loaded; they then walk, wait at lit crossings, react to crashes and start the
 * game's crash flow. Each test follows the same order: lanes and manager first, one frame, the
 * player loaded through the base class's GameManager step, then the game started. Play time then
 * advances frame by frame before the asserts read group occupancy, position, animator flags and
 * game state.
 */
using System.Linq;
using System.Reflection;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using ParkingGame.Traffic_v2.Pool;
using UnityEngine;
using Xunit;

namespace Game.Tests.Traffic
{
	public class PedestrianTests : TrafficTest
	{
		/// <summary>
		/// Hash of the full state path, used to force the walker's animator into Idle before its
		/// Fear trigger is checked.
		/// </summary>
		static readonly int IdleState = Animator.StringToHash("Base.Idle");

		/// <summary>A walker with its animator, body, a ragdoll bone and a renderer.</summary>
		GameObject PedestrianPrefab()
		{
			GameObject go = new GameObject("Pedestrian", typeof(Animator), typeof(Rigidbody), typeof(CapsuleCollider));
			go.transform.SetParent(Prefabs.transform, false);
			PedestrianBehaviour walker = go.AddComponent<PedestrianBehaviour>();
			// The two crash masks match what the tests touch the walker with: the player's
			// collider sits on the Vehicle layer, and the crashing car built in the last test sits
			// on the TrafficCar layer.
			walker.detectionLayers = LayerMask.GetMask("Default");
			walker.otherCrashLayer = LayerMask.GetMask("TrafficCar");
			walker.playerCrashLayer = LayerMask.GetMask("Vehicle");
			// One child body with its own collider and renderer, placed one unit above the root.
			GameObject bone = new GameObject("Spine", typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer));
			bone.transform.SetParent(go.transform, false);
			bone.transform.localPosition = new Vector3(0f, 1f, 0f);
			return go;
		}

		PedestrianManager Pedestrians(int pool)
		{
			// One pool entry, so the manager holds at most pool walkers, all from a fresh prefab.
			return Add<PedestrianManager>("Pedestrians", m => m.pedestrianData.Add(new PedestrianPoolData { pedestrianPrefab = PedestrianPrefab(), defaultPedestrianPool = pool }));
		}

		[Fact]
		public void PedestriansSpawnOnPavementsWalkAndThePlayerHittingOneRaisesTheCrash()
		{
			PedestrianManager manager = Pedestrians(2);
			// A 100-unit pavement gives 100 / 20 + 1 = 6 points; the road uses the default Traffic
			// point type, so walkers must not be placed on it.
			TrafficLineGroup pavement = Lane("Pavement", new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 100f), PointType.Pavement);
			TrafficLineGroup road = Lane("Road", Vector3.zero, new Vector3(0f, 0f, 100f));
			PlayerLoop.Frame();
			Car player = LoadPlayer(new Vector3(30f, 0f, 0f));
			Collider playerCollider = player.GetComponent<Collider>();

			// Walkers are already out after the vehicle load, before StartGame.
			Assert.Equal(2, manager.ActivePedestrians.Count);
			Assert.All(manager.ActivePedestrians, p => Assert.Same(pavement, p.CurrentGroup));
			Assert.Equal(2, pavement.ObjectsOnGroup);
			Assert.Equal(0, road.ObjectsOnGroup);

			Game.StartGame();
			PedestrianBehaviour walker = manager.ActivePedestrians[0];
			float start = walker.transform.position.z;
			// Four seconds of play; the walker must gain more than 2 units along +z, the
			// pavement's direction.
			Play(4f);
			Assert.True(walker.transform.position.z > start + 2f);
			Assert.True(walker.Controller.GetBool("Move"));

			// The player's collider is on the Vehicle layer, which playerCrashLayer covers, so
			// this hit counts as the player's.
			walker.SendMessage("OnTriggerEnter", playerCollider);
			Assert.True(walker.Crashed);
			Assert.Equal(GameState.CheckingContinue, Game.GameState);
		}

		[Fact]
		public void TheNextLevelsPedestriansSpawnOnItsOwnPavements()
		{
			// GameManager's own step as it is, so that what the manager subscribes while it runs stays subscribed.
			void VehicleLoadedStep() => typeof(GameManager).GetMethod("OnVehicleLoaded", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game, null);
			PedestrianManager manager = Pedestrians(2);
			TrafficLineGroup first = Lane("Pavement", new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 100f), PointType.Pavement);
			PlayerLoop.Frame();
			PlacedCar("Player", new Vector3(30f, 0f, 0f), typeof(TouchScreenCarController), LayerMask.NameToLayer("Vehicle"));
			// First vehicle load, done through the local step so the manager's subscriptions made
			// during it survive; the base class's Invoke restores the listeners it saved in its
			// finally block and would drop them.
			VehicleLoadedStep();
			Assert.Equal(2, manager.ActivePedestrians.Count);

			// The next level: its data reloaded, the old pavement gone and the new one placed, then the vehicle loaded.
			Raise("LevelDataReloaded");
			// Destroy is deferred, so the old pavement is only gone after the following frame has
			// run.
			Object.Destroy(first.gameObject);
			TrafficLineGroup next = Lane("NextPavement", new Vector3(-10f, 0f, 0f), new Vector3(-10f, 0f, 100f), PointType.Pavement);
			PlayerLoop.Frame();
			VehicleLoadedStep();

			Assert.Equal(2, manager.ActivePedestrians.Count);
			Assert.All(manager.ActivePedestrians, p =>
			{
				Assert.Same(next, p.CurrentGroup);
				// Each walker must stand on the new pavement's line at x -10, within two decimal
				// places.
				Assert.Equal(-10f, p.transform.position.x, 2);
			});
			Assert.Equal(2, next.ObjectsOnGroup);
		}

		[Fact]
		public void PedestrianWaitsAtRedToCrossAndWalksOnGreen()
		{
			// Thirty units round to 2 segments, giving 3 points; the 2-unit kerb still gets the
			// minimum of 2 points; the crossing lane runs toward -x.
			TrafficLineGroup pavement = Lane("Pavement", new Vector3(10f, 0f, 70f), new Vector3(10f, 0f, 100f), PointType.Pavement);
			TrafficLineGroup kerb = Lane("Kerb", new Vector3(10f, 0f, 100f), new Vector3(10f, 0f, 102f), PointType.PavementConnector);
			TrafficLineGroup across = Lane("Across", new Vector3(10f, 0f, 102f), new Vector3(-10f, 0f, 102f), PointType.PavementConnector);
			Connect(pavement, kerb);
			Connect(kerb, across);
			TrafficCrossing crossing = Add<TrafficCrossing>("Crossing", c =>
			{
				c.gameObject.AddComponent<BoxCollider>();
				c.transform.position = new Vector3(0f, 0f, 110f);
				c.pavementConnectionType = PavementConnectionType.Lights;
			});
			// Only the kerb is tied to the crossing, so the walker is held there and not on the
			// pavement before it.
			kerb.crossing = crossing;
			kerb.incomingSide = CrossroadSide.Bottom;
			// A 36 s light cycle: in an odd cycle the bottom side stays red past 60 s.
			Add<TrafficManager>("TrafficManager", m => { m.enabledNewTraffic = true; m.greenLightTime = 30f; });
			PedestrianManager manager = Pedestrians(1);
			PlayerLoop.Frame();
			LoadPlayer(new Vector3(30f, 0f, 110f));
			PedestrianBehaviour walker = manager.ActivePedestrians.Single();
			// The clock is set before the start so the lights begin in the cycle the comment below
			// describes.
			Game.ElapsedTime = 36f;
			Game.StartGame();

			Play(15f);
			// After 15 s the walker has reached the kerb and stands still while the first light
			// state is not green.
			Assert.Same(kerb, walker.CurrentGroup);
			Assert.Equal(0f, walker.Velocity);
			Assert.NotEqual((int)TrafficCrossing.LightState.Green, crossing.lightsStates[0]);

			// Until does not go through Play, so the lambda advances the game clock itself each
			// frame; it gives up after 60 * 40 frames.
			Assert.True(PlayerLoop.Until(() => { Game.ElapsedTime += PlayerLoop.FrameStep; return walker.CurrentGroup == across; }, 60 * 40));
			Assert.Equal((int)TrafficCrossing.LightState.Green, crossing.lightsStates[0]);
			// The walker counts as moved from the kerb to the crossing lane.
			Assert.Equal(1, across.ObjectsOnGroup);
			Assert.Equal(0, kerb.ObjectsOnGroup);
		}

		[Fact]
		public void PedestrianStopsAtACrashedOneAndPlaysFear()
		{
			PedestrianManager manager = Pedestrians(2);
			TrafficLineGroup pavement = Lane("Pavement", new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 60f), PointType.Pavement);
			PlayerLoop.Frame();
			LoadPlayer(new Vector3(30f, 0f, 0f));
			Game.StartGame();
			PedestrianBehaviour behind = manager.ActivePedestrians.OrderBy(p => p.transform.position.z).First();
			PedestrianBehaviour ahead = manager.ActivePedestrians.OrderBy(p => p.transform.position.z).Last();
			GameObject car = new GameObject("TrafficCar", typeof(BoxCollider));
			car.layer = LayerMask.NameToLayer("TrafficCar");
			// The front walker is put 3 units ahead of the other so it lies in the rear walker's
			// path.
			ahead.transform.position = behind.transform.position + new Vector3(0f, 0f, 3f);
			// A collider on the TrafficCar layer, which otherCrashLayer covers.
			ahead.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
			Assert.True(ahead.Crashed);

			Play(0.2f);
			Assert.Same(ahead, behind.DetectedPedestrian);
			Assert.False(behind.Controller.GetBool("Move"));
			// The animator is forced into Idle before the Fear trigger is read 0.1 s later.
			behind.Controller.Play(IdleState, 0);
			Play(0.1f);
			Assert.True(behind.Controller.IsTriggerSet("Fear"));
		}
	}
}
