using System;
using System.Collections.Generic;
using System.Reflection;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Traffic_v2;
using UnityEngine;

namespace Game.Tests.Traffic
{
	/// <summary>
	/// Base of the traffic tests: the game scene's managers and a small road layout of lane groups,
	/// as a level would hold them. Road points lie every 20 units; lanes run along +z unless told.
	/// </summary>
	public abstract class TrafficTest : EngineTest
	{
		protected GameManager Game;
		/// <summary>Inactive holder: prefab templates under it never run, their clones do.</summary>
		protected readonly GameObject Prefabs;

		protected TrafficTest()
		{
			Prefabs = new GameObject("Prefabs");
			Prefabs.SetActive(false);
			// The GameManager awake but without its level load: the level flow is not under test.
			GameObject game = new GameObject("GameManager");
			game.SetActive(false);
			Game = game.AddComponent<GameManager>();
			Game.enabled = false;
			game.AddComponent<GameStateRecorder>();
			game.SetActive(true);
		}

		protected static T Add<T>(string name, Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T component = go.AddComponent<T>();
			setup?.Invoke(component);
			go.SetActive(true);
			return component;
		}

		/// <summary>A lane from one point to another, its points in driving order.</summary>
		protected static TrafficLineGroup Lane(string name, Vector3 from, Vector3 to, PointType type = PointType.Traffic)
		{
			TrafficLineGroup lane = new GameObject(name).AddComponent<TrafficLineGroup>();
			lane.transform.position = from;
			lane.GUID = name;
			lane.pointType = type;
			Vector3 rotation = Quaternion.LookRotation(to - from).eulerAngles;
			int count = Mathf.Max(2, Mathf.RoundToInt((to - from).magnitude / 20f) + 1);
			for (int i = 0; i < count; i++)
				lane.points.Add(new TrafficPointData((to - from) * (i / (float)(count - 1)), rotation));
			return lane;
		}

		protected static void Connect(TrafficLineGroup from, TrafficLineGroup to, Direction direction = Direction.Straight)
		{
			from.NextGroups.Add(new GroupConnection { group = to, direction = direction });
		}

		/// <summary>A traffic car prefab: body, four wheels, route wrapper and visuals.</summary>
		protected GameObject CarPrefab()
		{
			GameObject go = new GameObject("TrafficCar", typeof(Rigidbody));
			go.transform.SetParent(Prefabs.transform, false);
			go.layer = LayerMask.NameToLayer("TrafficCar");
			TrafficCarBehaviour car = go.AddComponent<TrafficCarBehaviour>();
			car.brakingCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(20f, 10f));
			car.wheelColliders = new List<WheelCollider>();
			TrafficCarVisualUpdate visual = go.AddComponent<TrafficCarVisualUpdate>();
			visual.wheelTransforms = new List<Transform>();
			for (int i = 0; i < 4; i++)
			{
				GameObject wheel = new GameObject("Wheel" + i, typeof(WheelCollider));
				wheel.transform.SetParent(go.transform, false);
				wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -1f : 1f, 0.4f, i < 2 ? 1.5f : -1.5f);
				car.wheelColliders.Add(wheel.GetComponent<WheelCollider>());
				visual.wheelTransforms.Add(new GameObject("WheelMesh" + i).transform);
				visual.wheelTransforms[i].SetParent(go.transform, false);
			}
			visual.leftLight = new GameObject("LeftLight");
			visual.rightLight = new GameObject("RightLight");
			visual.stopLights = new GameObject("StopLights");
			visual.leftLight.transform.SetParent(go.transform, false);
			visual.rightLight.transform.SetParent(go.transform, false);
			visual.stopLights.transform.SetParent(go.transform, false);
			visual.leftLight.SetActive(false);
			visual.rightLight.SetActive(false);
			visual.stopLights.SetActive(false);
			GameObject body = new GameObject("Body", typeof(TrafficCarBody));
			body.transform.SetParent(go.transform, false);
			go.AddComponent<RouteWrapperTraffic_v2>();
			return go;
		}

		/// <summary>The scene's traffic manager with a pool of the given car prefab.</summary>
		protected TrafficManager Traffic(GameObject carPrefab, int poolSize, bool allPointsOptional = false, float greenLightTime = 10f)
		{
			return Add<TrafficManager>("TrafficManager", m =>
			{
				m.enabledNewTraffic = true;
				m.greenLightTime = greenLightTime;
				m.makeAllPointsOptional = allPointsOptional;
				m.spawnCarsInView = true;
				m.vehicleData.Add(new ParkingGame.Traffic_v2.Pool.TrafficVehiclePoolData
				{
					vehicleType = ParkingGame.TrafficCommon.TrafficVehicleType.Car0,
					vehiclePrefab = carPrefab,
					defaultVehiclePool = poolSize
				});
			});
		}

		/// <summary>The scene's GPS with its road arrows and the destination marker on the minimap.</summary>
		protected TrafficGPS Gps()
		{
			GameObject arrow = new GameObject("Arrow");
			arrow.transform.SetParent(Prefabs.transform, false);
			new GameObject("Mesh", typeof(MeshRenderer)).transform.SetParent(arrow.transform, false);
			return Add<TrafficGPS>("GPS", gps =>
			{
				gps.useMap = true;
				gps.useTrafficPoints = true;
				gps.arrowPrefab = arrow;
				gps.distanceBetweenArrows = 5f;
				gps.defaultArrowMaterial = new Material((Shader)null) { color = Color.white };
				gps.highlightArrowMaterial = new Material((Shader)null) { color = Color.green };
				gps.lightArrowMaterial = new Material((Shader)null);
				gps.lightArrowMaterial2 = new Material((Shader)null);
				gps.destinationTargetMinimap = Add<GPSMarker>("TargetMarker");
			});
		}

		/// <summary>The player's car as the level places it, then GameManager's own step that finds it and raises VehicleLoaded.</summary>
		protected Car LoadPlayer(Vector3 position)
		{
			Car car = PlacedCar("Player", position, typeof(TouchScreenCarController), LayerMask.NameToLayer("Vehicle"));
			VehicleLoaded();
			return car;
		}

		/// <summary>GameManager's own step once the level has placed the vehicle: raises VehicleLoaded.</summary>
		protected void VehicleLoaded()
		{
			Invoke("OnVehicleLoaded");
		}

		/// <summary>GameManager's own step at the end of a level load: raises LevelLoaded.</summary>
		protected void LevelLoaded()
		{
			Invoke("OnLevelLoaded");
		}

		/// <summary>
		/// Runs GameManager's step with each listener of its event called in turn: a listener of
		/// another area that fails on this partial level (no level data) is logged, not let stop the rest.
		/// </summary>
		void Invoke(string method)
		{
			string gameEvent = method.Substring(2);
			FieldInfo field = typeof(GameManager).GetField(gameEvent, BindingFlags.Instance | BindingFlags.NonPublic);
			Action listeners = (Action)field.GetValue(Game);
			field.SetValue(Game, listeners == null ? null : (Action)(() => Each(listeners)));
			try
			{
				typeof(GameManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game, null);
			}
			finally
			{
				field.SetValue(Game, listeners);
			}
		}

		static void Each(Action listeners)
		{
			foreach (Action listener in listeners.GetInvocationList())
			{
				try
				{
					listener();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		/// <summary>Raises a GameManager event whose own trigger is not under test.</summary>
		protected void Raise(string gameEvent)
		{
			FieldInfo field = typeof(GameManager).GetField(gameEvent, BindingFlags.Instance | BindingFlags.NonPublic);
			((Action)field.GetValue(Game))?.Invoke();
		}

		/// <summary>Frames of play: the game clock runs as GameManager's Update runs it while playing.</summary>
		protected void Play(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / PlayerLoop.FrameStep);
			for (int i = 0; i < frames; i++)
			{
				Game.ElapsedTime += PlayerLoop.FrameStep;
				PlayerLoop.Frame();
			}
		}
	}
}
