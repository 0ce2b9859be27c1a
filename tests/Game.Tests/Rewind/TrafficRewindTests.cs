/*
 * Checks that traffic cars and pedestrians taken away after some moment come back when the level
 * is rewound to that moment. The helpers build lanes and pool prefabs in which the recorder
 * component sits on a holder and the moving object is the holder's first child. The test fills
 * pools of two, sends the player 400 units away until every car and pedestrian is removed, and
 * rewinds to a time recorded earlier. The same instances must be active again at their recorded
 * positions and must still count as active after play resumes.
 */
using System.Collections.Generic;
using System.Linq;
using GameStateRecording;
using ParkingGame.Traffic_v2;
using ParkingGame.Traffic_v2.Pool;
using UnityEngine;
using Xunit;

namespace Game.Tests.Rewind
{
	public class TrafficRewindTests : RewindTest
	{
		/// <summary>A lane along +z from the point, its points every 20 units.</summary>
		static TrafficLineGroup Lane(string name, Vector3 from, float length, PointType type)
		{
			TrafficLineGroup lane = Add<TrafficLineGroup>(name, l => l.transform.position = from);
			lane.GUID = name;
			lane.pointType = type;
			// Points in lane-local space at z = 0, 20, … up to `length`; a length of 160 gives 9
			// points.
			for (int z = 0; z <= length; z += 20) lane.points.Add(new TrafficPointData(new Vector3(0f, 0f, z), Vector3.zero));
			return lane;
		}

		/// <summary>A pool prefab: the recorder on a holder, the traffic car (body, wheels, route wrapper, visuals) its first child.</summary>
		static GameObject TrafficCarPrefab()
		{
			GameObject holder = Asset("TrafficCarHolder", null, typeof(NewTrafficCarStateRecorder));
			GameObject go = Asset("TrafficCar", holder, typeof(Rigidbody));
			// This layer is the one the pedestrian prefab lists as `otherCrashLayer`.
			go.layer = LayerMask.NameToLayer("TrafficCar");
			TrafficCarBehaviour car = go.AddComponent<TrafficCarBehaviour>();
			car.brakingCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(20f, 10f));
			car.wheelColliders = new List<WheelCollider>();
			TrafficCarVisualUpdate visual = go.AddComponent<TrafficCarVisualUpdate>();
			visual.wheelTransforms = new List<Transform>();
			// Four wheel colliders and four wheel meshes, added in pairs, so index i in each list
			// refers to the same wheel.
			for (int i = 0; i < 4; i++)
			{
				car.wheelColliders.Add(Asset("Wheel" + i, go, typeof(WheelCollider)).GetComponent<WheelCollider>());
				visual.wheelTransforms.Add(Asset("WheelMesh" + i, go).transform);
			}
			visual.leftLight = Asset("LeftLight", go);
			visual.rightLight = Asset("RightLight", go);
			visual.stopLights = Asset("StopLights", go);
			Asset("Body", go, typeof(TrafficCarBody));
			go.AddComponent<RouteWrapperTraffic_v2>();
			return holder;
		}

		static GameObject PedestrianPrefab()
		{
			// Same holder-and-child shape as the car, plus a spine child one unit up with its own
			// rigidbody, box collider and renderer.
			GameObject holder = Asset("PedestrianHolder", null, typeof(PedestrianStateRecorder));
			GameObject go = Asset("Pedestrian", holder, typeof(Animator), typeof(Rigidbody), typeof(CapsuleCollider));
			PedestrianBehaviour walker = go.AddComponent<PedestrianBehaviour>();
			walker.detectionLayers = LayerMask.GetMask("Default");
			// Pedestrians react to traffic cars through the `TrafficCar` layer and to the player
			// through the `Vehicle` layer.
			walker.otherCrashLayer = LayerMask.GetMask("TrafficCar");
			walker.playerCrashLayer = LayerMask.GetMask("Vehicle");
			Asset("Spine", go, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer)).transform.localPosition = new Vector3(0f, 1f, 0f);
			return holder;
		}

		[Fact]
		public void TrafficAndPedestriansRemovedAfterTheRewoundMomentComeBackWhereTheyWere()
		{
			Scene();
			// A road along x = 0 and a pavement 30 units to its left, both running from z = 40 to
			// z = 200.
			Lane("Road", new Vector3(0f, 0f, 40f), 160f, PointType.Traffic);
			Lane("Pavement", new Vector3(-30f, 0f, 40f), 160f, PointType.Pavement);
			Add<TrafficRouteContainer>("Routes");
			TrafficManager traffic = Add<TrafficManager>("TrafficManager", m =>
			{
				m.enabledNewTraffic = true;
				m.makeAllPointsOptional = true;
				m.spawnCarsInView = true;
				m.vehicleData.Add(new TrafficVehiclePoolData { vehicleType = ParkingGame.TrafficCommon.TrafficVehicleType.Car0, vehiclePrefab = TrafficCarPrefab(), defaultVehiclePool = 2 });
			});
			PedestrianManager walkers = Add<PedestrianManager>("Pedestrians", m => m.pedestrianData.Add(new PedestrianPoolData { pedestrianPrefab = PedestrianPrefab(), defaultPedestrianPool = 2 }));
			LoadAndStart();
			// Two cars are expected active right after load; the first car and the first
			// pedestrian are the instances tracked through the rewind.
			TrafficCarBehaviour car = traffic.activeTrafficCars[0];
			PedestrianBehaviour walker = walkers.ActivePedestrians[0];
			Assert.Equal(2, traffic.activeTrafficCars.Count);
			PlayerLoop.Seconds(1f);
			// The moment to rewind to, and where both objects stood at that moment.
			float seen = Game.ElapsedTime;
			Vector3 carAt = car.transform.position, walkerAt = walker.transform.position;

			// The player is taken far away: the traffic around it is removed.
			PlayerLoop.Seconds(0.5f);
			// The move is half a second after the snapshot, so the snapshot time is recorded
			// before anything was removed.
			Game.Vehicle.transform.position = new Vector3(400f, 0f, 0f);
			PlayerLoop.Seconds(4f);
			Assert.Empty(traffic.activeTrafficCars);
			Assert.Empty(walkers.ActivePedestrians);

			Recorder.StartRewind();
			Recorder.SetTime(seen);
			Assert.True(car.gameObject.activeSelf);
			Assert.True(walker.gameObject.activeSelf);
			// Positions are expected back within 0.2 units.
			Near(carAt, car.transform.position, 0.2f);
			Near(walkerAt, walker.transform.position, 0.2f);
			Recorder.StopRewind(ParkingGame.GameStateRecorder.StopRewindMethod.Regular);
			// After the stop, both cars count as active again, the tracked pedestrian is listed as
			// active, and the car count holds for another second.
			Assert.Equal(2, traffic.activeTrafficCars.Count);
			Assert.Contains(walker, walkers.ActivePedestrians);
			PlayerLoop.Seconds(1f);
			Assert.Equal(2, traffic.activeTrafficCars.Count);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
