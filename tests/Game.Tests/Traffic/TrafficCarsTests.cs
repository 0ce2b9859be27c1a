/*
 * Runs traffic cars through whole trips on straight lanes built with the base class's helpers. A
 * TrafficManager pools cars cloned from the base's car prefab and places them on lane points or
 * predefined routes when the player vehicle loads; the cars then obey lights, stop signs, route
 * triggers and despawn rules. Move turns the front-left wheel's torques and steer angle into
 * velocity and position, and each driving loop calls it before every Play step. The shared entry,
 * exit and crossing fields are filled by CrossingRoad or by the test itself before the manager is
 * added.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Traffic_v2;
using ParkingGame.TrafficCommon;
using UnityEngine;
using Xunit;

namespace Game.Tests.Traffic
{
	public class TrafficCarsTests : TrafficTest
	{
		/// <summary>
		/// Shared lanes of the current test, set before use in each test that reads them.
		/// </summary>
		TrafficLineGroup entry, exit;
		TrafficCrossing crossing;

		/// <summary>A road north through a crossing with lights: In (z 0..100), crossing at z 110, Out (z 120..220).</summary>
		void CrossingRoad()
		{
			// Each lane is 100 units long with 6 points; the 20-unit gap at z 100..120 is covered
			// by the crossing's box, 20 units deep and centred at z 110.
			entry = Lane("In", Vector3.zero, new Vector3(0f, 0f, 100f));
			exit = Lane("Out", new Vector3(0f, 0f, 120f), new Vector3(0f, 0f, 220f));
			entry.incomingSide = CrossroadSide.Bottom;
			exit.outgoingSide = CrossroadSide.Top;
			Connect(entry, exit);
			crossing = Add<TrafficCrossing>("Crossing", c =>
			{
				c.gameObject.AddComponent<BoxCollider>().size = new Vector3(20f, 5f, 20f);
				c.transform.position = new Vector3(0f, 0f, 110f);
				// The same two lanes are registered on the crossing's bottom and top sides,
				// matching the sides set on the lanes.
				c.bottomSideIncomming.Add(entry);
				c.topSideOutgoing.Add(exit);
			});
			entry.crossing = crossing;
		}

		static TrafficRouteContainer Routes(bool triggered, int pointId, params TrafficLineGroup[] groups)
		{
			// A predefined route that despawns its car at the road's end; triggered routes hold
			// their car until a trigger fires.
			TrafficRoute route = new TrafficRoute { RouteType = RouteType.Predefined, RoadEndAction = RoadEndAction.Despawn, Triggered = triggered };
			// Groups are listed by GUID, which Lane sets to the lane's name.
			route.GroupsGUIDS.AddRange(groups.Select(g => g.GUID));
			// Car0 matches the only vehicle type the Traffic helper pools.
			route.SpawnPoints.Add(new SpawnPoint { PointId = pointId, SpawnType = SpawnType.Certain, PreferedVehicle = PreferedVehicle.Defined, VehicleType = TrafficVehicleType.Car0 });
			return Add<TrafficRouteContainer>("Routes", c => c.routes.Add(route));
		}

		/// <summary>Plain motion for the car as physics would give it from its wheel torques and steering.</summary>
		static void Move(TrafficCarBehaviour car)
		{
			Rigidbody body = car.GetComponent<Rigidbody>();
			float dt = PlayerLoop.FrameStep;
			float speed = Vector3.Dot(body.velocity, car.transform.forward);
			// Only wheel 0, the front-left one, is read: braking sheds 12 units/s per second down
			// to a floor of 0, and motor torque adds 4.
			if (car.wheelColliders[0].brakeTorque > 0f) speed = Mathf.Max(0f, speed - 12f * dt);
			else if (car.wheelColliders[0].motorTorque > 0f) speed += 4f * dt;
			float steer = Mathf.Clamp(car.wheelColliders[0].steerAngle, -40f, 40f);
			// Yaw rate is speed / 3 times the tangent of the steer angle, the wheels being 3 units
			// apart in z; at speed 3 and a full 40 degrees that is about 0.84 rad/s, about 48
			// degrees per second.
			car.transform.Rotate(0f, speed / 3f * (float)System.Math.Tan(steer * Mathf.Deg2Rad) * Mathf.Rad2Deg * dt, 0f);
			body.velocity = car.transform.forward * speed;
			// Velocity is set first so the next frame's speed reads back what this frame produced.
			car.transform.position += body.velocity * dt;
		}

		[Fact]
		public void PooledCarsSpawnAroundThePlayerAndDespawnAwayFromIt()
		{
			// Three pooled cars, and every lane point may take one.
			TrafficManager traffic = Traffic(CarPrefab(), 3, allPointsOptional: true);
			Add<TrafficRouteContainer>("Routes");
			TrafficLineGroup road = Lane("Road", Vector3.zero, new Vector3(0f, 0f, 200f));
			PlayerLoop.Frame();

			LoadPlayer(new Vector3(0f, 0f, -30f));

			Assert.Equal(3, traffic.activeTrafficCars.Count);
			Assert.Equal(3, road.ObjectsOnGroup);
			// Each car stands exactly on a point with id above 0 of the 200-unit road, which has
			// 11 points.
			Assert.All(traffic.activeTrafficCars, c => Assert.Contains(road.points, p => p.cachedGlobalPosition == c.transform.position && p.pointId > 0));

			// Moving the player 400 units away must despawn every car within two seconds.
			Game.Vehicle.transform.position = new Vector3(0f, 0f, -400f);
			Play(2f);
			Assert.Empty(traffic.activeTrafficCars);
			Assert.Equal(0, road.ObjectsOnGroup);

			Game.Vehicle.transform.position = new Vector3(0f, 0f, -30f);
			Play(2f);
			Assert.NotEmpty(traffic.activeTrafficCars);
			// Cars that come back appear only between 100 and 150 units from the player.
			Assert.All(traffic.activeTrafficCars, c => Assert.InRange((c.transform.position - Game.Vehicle.transform.position).magnitude, 100f, 150f));
		}

		[Fact]
		public void CarDrivesItsRouteWaitsAtRedGoesOnGreenAndLeavesAtTheEnd()
		{
			CrossingRoad();
			TrafficManager traffic = Traffic(CarPrefab(), 1, greenLightTime: 30f);
			Routes(false, 2, entry, exit);
			PlayerLoop.Frame();
			LoadPlayer(new Vector3(30f, 0f, 110f));
			LevelLoaded();
			TrafficCarBehaviour car = traffic.activeTrafficCars.Single();
			// Marks the car as seen, which the later OnBecameInvisible undoes.
			car.CarBody.SendMessage("OnBecameVisible");
			// A 36 s light cycle: in an odd cycle the bottom side stays red past 60 s.
			Game.ElapsedTime = 36f;
			Game.StartGame();

			bool waitedAtRed = false, enteredOnRed = false, stopLightsOn = false;
			float leftAt = -1f;
			// The loop stops once the car is despawned, or after 90 s of frames.
			for (int frame = 0; frame < 60 * 90 && traffic.activeTrafficCars.Count > 0; frame++)
			{
				// Entering the crossing while the light is not green, before reaching the
				// crossing's edge at z 100, counts as a violation.
				if (car.OnCrossroad && crossing.lightsStates[0] != (int)TrafficCrossing.LightState.Green && car.transform.position.z < 100f) enteredOnRed = true;
				if (car.WaitingOnCrossroad && car.CurrentVelocity < 0.1f)
				{
					waitedAtRed = true;
					// Any stop for the light must fall within the last 20 units before the
					// crossing.
					Assert.InRange(car.transform.position.z, 80f, 100f);
				}
				stopLightsOn |= car.GetComponent<TrafficCarVisualUpdate>().stopLights.activeSelf;
				if (car.transform.position.z > 200f && leftAt < 0f)
				{
					leftAt = Game.ElapsedTime;
					// The leftAt check makes this run once, when the car first passes z 200 near
					// the end of the exit lane.
					car.CarBody.SendMessage("OnBecameInvisible");
				}
				Move(car);
				Play(PlayerLoop.FrameStep);
			}

			Assert.True(waitedAtRed);
			Assert.False(enteredOnRed);
			Assert.True(stopLightsOn);
			Assert.True(leftAt > 0f);
			Assert.Empty(traffic.activeTrafficCars);
			Assert.Equal(0, exit.ObjectsOnGroup);
			// The car must have kept to the lane line at x 0.
			Assert.InRange(car.transform.position.x, -1f, 1f);
		}

		[Fact]
		public void CarDrivesThroughACrossingFarFromThePlayerAsIfItWereGreen()
		{
			CrossingRoad();
			TrafficManager traffic = Traffic(CarPrefab(), 1);
			Routes(false, 2, entry, exit);
			// The lights last ran in an odd cycle, red for the bottom side, before the player came.
			Game.ElapsedTime = 16f;
			PlayerLoop.Frame();
			// The player stands 300 units to the side of the crossing.
			LoadPlayer(new Vector3(300f, 0f, 110f));
			TrafficCarBehaviour car = traffic.activeTrafficCars.Single();
			Assert.NotEqual((int)TrafficCrossing.LightState.Green, crossing.lightsStates[0]);
			Game.StartGame();

			for (int frame = 0; frame < 60 * 20 && car.transform.position.z < 130f; frame++)
			{
				Move(car);
				Play(PlayerLoop.FrameStep);
			}

			// The car must clear the crossing and reach z 130 on the exit lane despite the red
			// light.
			Assert.True(car.transform.position.z >= 130f);
			Assert.Equal(1, exit.ObjectsOnGroup);
		}

		[Fact]
		public void CarWaitsAtAStopSignThenGoesOn()
		{
			entry = Lane("In", Vector3.zero, new Vector3(0f, 0f, 100f));
			exit = Lane("Out", new Vector3(0f, 0f, 110f), new Vector3(0f, 0f, 210f));
			// The lanes leave a 10-unit gap; the stop sign is on the lane before it.
			entry.stopSign = true;
			Connect(entry, exit);
			TrafficManager traffic = Traffic(CarPrefab(), 1);
			Routes(false, 0, entry, exit);
			PlayerLoop.Frame();
			LoadPlayer(new Vector3(30f, 0f, 0f));
			TrafficCarBehaviour car = traffic.activeTrafficCars.Single();
			Game.StartGame();

			bool stopped = false;
			for (int frame = 0; frame < 60 * 40 && car.transform.position.z < 130f; frame++)
			{
				// The car must come to a near-full halt at least once while its Sign flag is set.
				stopped |= car.Sign && car.CurrentVelocity < 0.01f;
				Move(car);
				Play(PlayerLoop.FrameStep);
			}

			Assert.True(stopped);
			Assert.True(car.transform.position.z >= 130f);
			Assert.Equal(1, exit.ObjectsOnGroup);
		}

		[Fact]
		public void TriggeredRouteStartsWhenThePlayerEntersItsTriggerAgainAfterARestart()
		{
			entry = Lane("Road", Vector3.zero, new Vector3(0f, 0f, 200f));
			TrafficManager traffic = Traffic(CarPrefab(), 1);
			Routes(true, 0, entry);
			// The trigger lists route id 0, the only route in the container.
			TrafficGroupTrigger trigger = Add<TrafficGroupTrigger>("Trigger", t => t.routeIds.Add(0));
			PlayerLoop.Frame();
			Car player = LoadPlayer(new Vector3(30f, 0f, 0f));
			Collider playerCollider = player.GetComponent<Collider>();
			Game.StartGame();
			TrafficCarBehaviour car = traffic.activeTrafficCars.Single();

			Play(1f);
			Assert.Equal(0f, car.wheelColliders[0].motorTorque);
			// Before the trigger the car sits with no motor torque and its full brake torque.
			Assert.Equal(car.brakeTorque, car.wheelColliders[0].brakeTorque);

			// The player's collider entering the trigger releases the route.
			trigger.SendMessage("OnTriggerEnter", playerCollider);
			Play(0.5f);
			Assert.True(car.Triggered);
			Assert.True(car.wheelColliders[0].motorTorque > 0f);
			Assert.Equal(0f, car.wheelColliders[0].brakeTorque);

			Raise("GameRestart");
			VehicleLoaded();
			// After the restart the pool reuses the same car, and both the trigger and the car are
			// reset to untriggered.
			Assert.Same(car, traffic.activeTrafficCars.Single());
			Assert.False(trigger.wasVisited);
			Assert.False(car.Triggered);
			Game.StartGame();
			Play(0.5f);
			Assert.Equal(car.brakeTorque, car.wheelColliders[0].brakeTorque);
		}

		[Fact]
		public void SavedRoutesAndDisabledGroupsLoadIntoTheLevelAndADisabledGroupGetsNoCar()
		{
			entry = Lane("Road", Vector3.zero, new Vector3(0f, 0f, 200f));
			TrafficRouteContainer saved = Routes(false, 0, entry);
			saved.disabledGroups.Add(entry.GUID);
			// Captures the serializable form of a container that disables the lane.
			var level = saved.gameObject.AddComponent<TrafficRouteSerializer>().ElementSerializable;
			// Removed at once, so the level's routes and disabled list can come only from the
			// loaded serializer.
			Object.DestroyImmediate(saved.gameObject);

			TrafficManager traffic = Traffic(CarPrefab(), 1);
			// The saved data is assigned after the object is active, before the next frame.
			Add<TrafficRouteSerializer>("LoadedRoutes", s => s.gameObject.AddComponent<TrafficRouteContainer>()).ElementSerializable = level;
			PlayerLoop.Frame();
			Assert.True(entry.Disabled);
			LoadPlayer(new Vector3(30f, 0f, 0f));
			Assert.Empty(traffic.activeTrafficCars);

			// Re-enabling the lane and loading the vehicle again places the single car on the
			// lane's first point.
			entry.Disabled = false;
			VehicleLoaded();
			Assert.Single(traffic.activeTrafficCars);
			Assert.Equal(entry.points[0].cachedGlobalPosition, traffic.activeTrafficCars[0].transform.position);
		}
	}
}
