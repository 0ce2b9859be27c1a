/*
 * Tests for the flight side modes. They cover the `FlightSimulator` plane run by `FlightManager`,
 * its landing and crash rules, the on-screen sticks and invert button, and roll direction in each
 * simulator type. They also cover the older `FlyScript` plane with its gear animations and brake
 * button, and the helicopter cyclic pad. `FlightScene` builds the shared scene and stores the
 * manager and finish monitor in fields the tests read, and `Load` runs only after the plane and
 * waypoints are placed. Contacts are delivered by sending `OnCollisionEnter` with built collisions
 * rather than by letting physics report them.
 */
using System.Collections.Generic;
using ParkingGame.Cameras;
using ParkingGame.GameConfiguration;
using ParkingGame.VehicleSettings;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;
using Xunit;

namespace Game.Tests.SideModes
{
	public class FlightTests : SideModesTest
	{
		/// <summary>
		/// Layer indices, turned into masks by shifting 1 left by the index wherever a layer mask
		/// is needed.
		/// </summary>
		const int WheelLayer = 4, RunwayLayer = 1;

		FlightManager flight;
		FlightFinishMonitor finish;

		/// <summary>The flight level's scene: steering options, the flight manager with its gauges and landing marker, the finish monitor.</summary>
		void FlightScene(FlightSimulatorTypes type)
		{
			Scene();
			WaypointVisualPrefab();
			VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings.SteeringSetup = SteeringSetupName.Airplane;
			// Three steering layouts, each a left and a right object; the airplane setup defaults
			// to index 1, and index 2 is the one expected to select tilt.
			SteeringOptionsManager.SteeringType[] layouts = new SteeringOptionsManager.SteeringType[3];
			for (int i = 0; i < layouts.Length; i++)
				layouts[i] = new SteeringOptionsManager.SteeringType { left = new GameObject("Left" + i), right = new GameObject("Right" + i) };
			Add<SteeringOptionsManager>("SteeringOptions", o => o.steeringSetups = new[]
			{
				new SteeringOptionsManager.SteeringSetup { setupName = SteeringSetupName.Airplane, defaultType = 1, steeringTypes = layouts }
			});
			new GameObject("SteeringButtons", typeof(SteeringButtonsControll));
			flight = Add<FlightManager>("FlightManager", f =>
			{
				f.flightSimulatorType = type;
				f.CarCamera = CameraRig<FlightCamera>().camera;
				f.landingPlaceMarker = new GameObject("LandingPlace");
				f.landingPlaceMarker.transform.position = new Vector3(0f, 0f, 500f);
				f.arrow_north = new GameObject("North");
				f.arrow_compass_rot_bone = new GameObject("Compass");
				f.arrow_speedMeter = new GameObject("SpeedMeter");
				f.wheelsLayer = 1 << WheelLayer;
				f.landingAreaLayer = 1 << RunwayLayer;
			});
			finish = Add<FlightFinishMonitor>("FlightFinish");
			// Crash tests here expect the plane to respawn and play to go on.
			GameConfigDataManager.Instance.Config.EndGameAtCrash = false;
		}

		/// <summary>The level loaded with the plane placed: the scene's starts, then GameManager's vehicle and level load.</summary>
		void Load()
		{
			PlayerLoop.Frame();
			Step("OnVehicleLoaded");
			Step("OnLevelLoaded");
		}

		/// <summary>
		/// The parent is set with `worldPositionStays` false, so `local` is taken relative to the
		/// parent.
		/// </summary>
		static Transform Child(Component parent, string name, Vector3 local = default, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = local;
			return go.transform;
		}

		FlightSimulator Plane(Vector3 position)
		{
			return Vehicle<FlightSimulator>(position, p =>
			{
				p.rayPoint = new GameObject("RayPoint");
				p.rayPoint.transform.SetParent(p.transform, false);
				p.airplaneVisualModel = new GameObject("Model");
				p.airplaneVisualModel.transform.SetParent(p.transform, false);
				p.propellerSound = new PropellerSound { sound = p.gameObject.AddComponent<AudioSource>() };
				p.propellerSound.sound.clip = Resources.Load<AudioClip>("Sounds/Propeller");
				p.altitudeCheckLayers = 1 << RunwayLayer;
			}, typeof(Drivetrain));
		}

		/// <summary>
		/// A 1000 × 1 × 1000 box on the runway layer centred at y; at y = -0.6 its top face is at
		/// -0.1, just under a plane at 0.
		/// </summary>
		static Collider Runway(float y)
		{
			GameObject runway = new GameObject("Runway", typeof(BoxCollider));
			runway.layer = RunwayLayer;
			runway.transform.position = new Vector3(0f, y, 0f);
			runway.GetComponent<BoxCollider>().size = new Vector3(1000f, 1f, 1000f);
			return runway.GetComponent<Collider>();
		}

		/// <summary>The plane's wheels touching the runway, as physics reports it to the plane.</summary>
		static Collision WheelsDown(FlightSimulator plane, Collider runway, int wheels)
		{
			// The wheel collider is on the wheel layer and parented to the plane.
			GameObject wheel = new GameObject("Wheel", typeof(BoxCollider));
			wheel.layer = WheelLayer;
			wheel.transform.SetParent(plane.transform, false);
			return Hit(wheel.GetComponent<Collider>(), runway, wheels);
		}

		/// <summary>A casual plane flying at full throttle over a runway, half a second into its level.</summary>
		FlightSimulator PlaneOverRunway(out Collider runway)
		{
			FlightScene(FlightSimulatorTypes.casual2);
			Element<Waypoint>("First", new Vector3(0f, 20f, 300f), Vector3.one * 20f, w => w.index = 0);
			runway = Runway(-0.6f);
			FlightSimulator plane = Plane(Vector3.zero);
			// The plane and waypoint must exist before `Load`; full throttle for half a second
			// gets the plane moving.
			Load();
			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Seconds(0.5f);
			return plane;
		}

		float Forward(FlightSimulator plane)
		{
			// Velocity along the nose: positive when the plane moves forward.
			return Vector3.Dot(plane.Rigidbody.velocity, plane.transform.forward);
		}

		[Fact]
		public void FlightLevelStartsOnThrottleRespawnsAtTheLastWaypointAfterACrashAndFinishesByLandingOnItsWheels()
		{
			FlightScene(FlightSimulatorTypes.casual2);
			Waypoint first = Element<Waypoint>("First", new Vector3(0f, 20f, 100f), Vector3.one * 20f, w => w.index = 0);
			Waypoint second = Element<Waypoint>("Second", new Vector3(0f, 20f, 300f), Vector3.one * 20f, w => w.index = 1);
			Collider runway = Runway(-0.6f);
			FlightSimulator plane = Plane(Vector3.zero);
			List<string> throttleEvents = new List<string>();
			flight.SetThrottleValEvent += (value, inAir) => throttleEvents.Add(value + ":" + inAir);
			int finished = 0;
			finish.FinishGame += () => finished++;
			Load();
			// Loading sends a single throttle event, value 0 and not in the air.
			Assert.Equal(new[] { "0:False" }, throttleEvents);
			Assert.Same(plane, flight.flightSim);

			// The game waits for throttle: a second at rest leaves it unstarted, and a second at
			// full throttle starts it and moves the plane forward.
			PlayerLoop.Seconds(1f);
			Assert.False(Game.IsGameStarted);
			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Seconds(1f);
			Assert.True(Game.IsGameStarted);
			Assert.True(Forward(plane) > 0f);
			Assert.True(plane.speedRelativeToMax > 0f);
			Assert.NotEqual(Quaternion.identity, flight.arrow_speedMeter.transform.localRotation);
			// At full throttle the propeller sound plays at pitch 0.8.
			Assert.Equal(0.8f, plane.propellerSound.sound.pitch, 3);
			Assert.True(plane.propellerSound.sound.isPlaying);
			Transform camera = CameraSettingsManager.Instance.CarCamera.transform;
			// The camera is expected behind the plane (smaller z) and more than 4 units up.
			Assert.True(camera.position.z < plane.transform.position.z && camera.position.y > 4f);

			// Passing the first waypoint counts it and saves its centre as the respawn point.
			first.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());
			Assert.Equal(1, flight.numberOfVisitedWaypoints);
			Assert.Equal(new Vector3(0f, 20f, 100f), flight.SavedAirplaneData.airplanePos);

			// Hitting a hill hides the model and starts a respawn. Within 240 frames "GO!" is
			// shown and the plane is back at the saved point, and a second later the respawn is
			// over with play going on.
			plane.SendMessage("OnCollisionEnter", Hit(plane.GetComponent<Collider>(), new GameObject("Hill", typeof(BoxCollider)).GetComponent<Collider>()));
			Assert.False(plane.airplaneVisualModel.activeSelf);
			Assert.True(plane.isRespawing);
			Assert.True(PlayerLoop.Until(() => Messages().Contains("GO!"), 240));
			Assert.True(plane.airplaneVisualModel.activeSelf);
			Assert.Equal(new Vector3(0f, 20f, 100f), plane.transform.position);
			PlayerLoop.Seconds(1f);
			Assert.False(plane.isRespawing);
			Assert.Equal(GameState.Playing, Game.GameState);

			// With every waypoint visited and throttle off for 5 s, speed settles to 30–60 % of
			// maximum. The plane is then placed over the runway near the landing marker at z =
			// 500, and a three-wheel touchdown lands it and fires the finish event once.
			second.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());
			Assert.True(WaypointManager.Instance.VisitedAll);
			PlayerInput.Instance.Throttle = 0f;
			PlayerLoop.Seconds(5f);
			Assert.InRange(plane.speedRelativeToMax, 0.3f, 0.6f);
			plane.transform.position = new Vector3(0f, 0.2f, 480f);
			plane.SendMessage("OnCollisionEnter", WheelsDown(plane, runway, 3));
			PlayerLoop.Frames(3);
			Assert.True(plane.planeIsOnLand);
			Assert.Equal(1, finished);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void LevelStartingInTheAirSaysGoThenStartsWithTheThrottleLeverFullyOpen()
		{
			FlightScene(FlightSimulatorTypes.casual2);
			Element<Waypoint>("First", new Vector3(0f, 50f, 300f), Vector3.one * 20f, w => w.index = 0);
			// The runway lies 50 units under the plane, so this level starts in the air.
			Runway(-50f);
			ThrottleController lever = Add<ThrottleController>("ThrottleLever", t =>
			{
				t.gameObject.AddComponent<BoxCollider>();
				t.gameObject.AddComponent<ObserverCollider>();
				t.leverTrans = Child(t, "Lever");
				// The lever's maximum is 20 units up in local space, and the lever is expected at
				// local y = 15 once the game has started.
				t.leverTrans_MAX = Child(t, "LeverMax", new Vector3(0f, 20f, 0f));
				t.barGreenParent = Child(t, "Bar");
			});
			FlightSimulator plane = Plane(Vector3.zero);
			PlayerInput.Instance.UseRemote = false;
			Load();
			Assert.True(plane.levelStartInAir);

			PlayerLoop.Seconds(1.1f);
			// About a second after load "GO!" is shown while the game has not started yet,
			// although the plane is already moving forward.
			Assert.Contains("GO!", Messages());
			Assert.False(Game.IsGameStarted);
			Assert.True(Forward(plane) > 0f);
			PlayerLoop.Seconds(1f);
			Assert.True(Game.IsGameStarted);
			Assert.Equal(new Vector3(0f, 15f, 0f), lever.leverTrans.localPosition);
			Assert.Equal(1f, PlayerInput.Instance.Throttle);
			// The green bar's height scale follows the plane's relative speed.
			Assert.Equal(plane.speedRelativeToMax, lever.barGreenParent.localScale.y, 3);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(true, 0.3f, true)]
		[InlineData(true, 0.8f, false)]
		[InlineData(false, 0.3f, false)]
		public void WheelsTouchingTheRunwayBelowLandingSpeedLandAndAnyOtherContactCrashes(bool onRunway, float speed, bool lands)
		{
			Collider runway;
			FlightSimulator plane = PlaneOverRunway(out runway);
			// Grass is on the default layer, outside the runway layer mask given to the manager.
			Collider ground = onRunway ? runway : new GameObject("Grass", typeof(BoxCollider)).GetComponent<Collider>();

			// Cases: runway at 0.3 lands; runway at 0.8 is too fast and crashes; grass at 0.3 is
			// not a landing area and crashes. A landing keeps the model visible, and a crash hides
			// it and respawns.
			plane.speedRelativeToMax = speed;
			plane.SendMessage("OnCollisionEnter", WheelsDown(plane, ground, 3));
			PlayerLoop.Frames(2);

			Assert.Equal(lands, plane.planeIsOnLand);
			Assert.Equal(lands, plane.airplaneVisualModel.activeSelf);
			Assert.Equal(!lands, plane.isRespawing);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void TheFuselageHittingTheRunwayAlongWithTheWheelsCrashes()
		{
			Collider runway;
			FlightSimulator plane = PlaneOverRunway(out runway);

			plane.speedRelativeToMax = 0.3f;
			// A fuselage contact, plane collider against runway, goes first in the list, ahead of
			// the three wheel contacts. Even at landing speed this must count as a crash.
			List<ContactPoint> contacts = new List<ContactPoint> { new ContactPoint(plane.transform.position, Vector3.up, plane.GetComponent<Collider>(), runway) };
			contacts.AddRange(WheelsDown(plane, runway, 3).contacts);
			plane.SendMessage("OnCollisionEnter", new Collision(runway, Vector3.zero, contacts.ToArray()));
			PlayerLoop.Frames(2);

			Assert.False(plane.planeIsOnLand);
			Assert.False(plane.airplaneVisualModel.activeSelf);
			Assert.True(plane.isRespawing);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>A HUD flight stick of the given kind: a touch area with its pad and ring, which move to the finger.</summary>
		static MonoBehaviour StickOn(System.Type type, Vector3 position)
		{
			GameObject go = new GameObject("Stick");
			go.SetActive(false);
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
			go.AddComponent<ObserverCollider>();
			// The stick type is chosen by the caller, so its fields are set by reflection. Both
			// types used here expose public fields with these names.
			MonoBehaviour stick = (MonoBehaviour)go.AddComponent(type);
			Transform total = Child(stick, "Total");
			type.GetField("joystickTotal").SetValue(stick, total.gameObject);
			type.GetField("joystickOuterRing").SetValue(stick, Child(total, "Ring", default, typeof(exSprite)).gameObject);
			type.GetField("joystickPad").SetValue(stick, Child(total, "Pad", default, typeof(exSprite)).gameObject);
			// A range of 1: the drags in these tests move 1.5, beyond the range, and the channels
			// are expected near full deflection.
			type.GetField("joystickRange").SetValue(stick, 1f);
			go.SetActive(true);
			return stick;
		}

		/// <summary>A finger put down on the GUI point and moved by the offset, then held there.</summary>
		void Drag(Vector3 from, Vector3 offset)
		{
			// No `Ended` phase is sent, so the finger stays held at the end point for the frames
			// that follow.
			Touch(from, TouchPhase.Began);
			for (int i = 0; i < 3; i++) Touch(from + offset, TouchPhase.Moved);
		}

		[Theory]
		[InlineData(typeof(FlightJoystick))]
		[InlineData(typeof(JoystickController))]
		public void OnScreenStickFeedsTheCyclicChannelsAndTheControlSurfacesUntilTheGameFinishes(System.Type type)
		{
			FlightScene(FlightSimulatorTypes.pro);
			PlayerInput.Instance.UseRemote = false;
			StickOn(type, new Vector3(-5f, -2f, 0f));
			// `useFlightManager` is off and the input curve is linear from 0 to 1, so the aileron
			// follows the cyclic directly.
			NORMENO.ControlSurface aileron = Add<NORMENO.ControlSurface>("LeftAileron", c =>
			{
				c.useFlightManager = false;
				c.modelPivot = NORMENO.ModelPivotType.PivotLAileron;
				c.InputCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			});
			PlayerLoop.Frame();

			Drag(new Vector3(-5f, -2f, 0f), new Vector3(1.5f, 1.5f, 0f));
			PlayerLoop.Seconds(1f);
			Assert.True(flight.joystickIsInUse);
			Assert.InRange(PlayerInput.Instance.CyclicLeftRight, 0.9f, 1f);
			Assert.InRange(PlayerInput.Instance.CyclicUpDown, 0.9f, 1f);
			// A full right-and-up stick deflects the aileron 25–30 degrees from up.
			Assert.InRange(Vector3.Angle(Vector3.up, aileron.transform.up), 25f, 30f);

			// After the game finishes, the stick is released and within 2 s the aileron returns to
			// within 0.5 degree of level.
			Step("OnGameFinished");
			PlayerLoop.Seconds(2f);
			Assert.False(flight.joystickIsInUse);
			Assert.InRange(Vector3.Angle(Vector3.up, aileron.transform.up), 0f, 0.5f);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void InvertButtonSavesTheInvertInputPrefAndTurnsTheStickUpsideDown()
		{
			FlightScene(FlightSimulatorTypes.pro);
			PlayerInput.Instance.UseRemote = false;
			FlightJoystick stick = (FlightJoystick)StickOn(typeof(FlightJoystick), new Vector3(-5f, -2f, 0f));
			InvertJoystickButton button = Add<InvertJoystickButton>("InvertButton", b =>
			{
				b.transform.position = new Vector3(5f, 3f, 0f);
				b.gameObject.AddComponent<BoxCollider>();
				b.gameObject.AddComponent<ObserverCollider>();
				b.visON = new GameObject("On");
				b.visOFF = new GameObject("Off");
			});
			PlayerLoop.Frame();
			// With 100 as the default, only a stored 0 passes this check.
			Assert.Equal(0, PluginAgents.RemotePrefsAgent.GetInt("invertInput", 100));
			Assert.False(button.visON.activeSelf);

			// Tapping stores 1, shows the "on" visual and turns inversion on in both the manager
			// and the stick.
			Tap(new Vector3(5f, 3f, 0f));
			Assert.Equal(1, PluginAgents.RemotePrefsAgent.GetInt("invertInput", 100));
			Assert.True(button.visON.activeSelf);
			Assert.False(button.visOFF.activeSelf);
			Assert.True(flight.isInputModeInvert);
			Assert.True(stick.isInvert);
			Drag(new Vector3(-5f, -2f, 0f), new Vector3(0f, 1.5f, 0f));
			PlayerLoop.Seconds(1f);
			// With inversion on, an upward drag drives the up-down channel to -0.9 … -1.
			Assert.InRange(PlayerInput.Instance.CyclicUpDown, -1f, -0.9f);

			// The finger is lifted before the button is tapped again; the second tap stores 0 and
			// turns inversion off.
			Touch(new Vector3(-5f, -0.5f, 0f), TouchPhase.Ended);
			Tap(new Vector3(5f, 3f, 0f));
			Assert.Equal(0, PluginAgents.RemotePrefsAgent.GetInt("invertInput", 100));
			Assert.False(flight.isInputModeInvert);
			Assert.False(stick.isInvert);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(FlightSimulatorTypes.pro, false)]
		[InlineData(FlightSimulatorTypes.casual2, false)]
		[InlineData(FlightSimulatorTypes.casual1, true)]
		public void StickOrTiltToTheRightRollsThePlaneRightInEveryMode(FlightSimulatorTypes type, bool tilt)
		{
			// Storing 2 for the airplane steering type before the scene is built selects tilt; the
			// other cases keep the default layout and steer with the stick.
			if (tilt) PluginAgents.RemotePrefsAgent.SetInt(PrefNamesInt.SteeringType.ToString() + SteeringSetupName.Airplane, 2);
			FlightScene(type);
			Element<Waypoint>("First", new Vector3(0f, 50f, 300f), Vector3.one * 20f, w => w.index = 0);
			Runway(-50f);
			StickOn(typeof(FlightJoystick), new Vector3(-5f, -2f, 0f));
			FlightSimulator plane = Plane(Vector3.zero);
			Load();
			PlayerLoop.Seconds(2.1f);
			Assert.True(Game.IsGameStarted);
			Assert.Equal(tilt ? SteeringType.tilt : SteeringType.buttons, plane.steeringType);

			PlayerInput.Instance.UseRemote = false;
			// A device tilt with positive x stands for a tilt to the right; otherwise the stick is
			// dragged 1.5 to the right.
			if (tilt) Input.acceleration = new Vector3(0.5f, -0.5f, -0.5f);
			else Drag(new Vector3(-5f, -2f, 0f), new Vector3(1.5f, 0f, 0f));
			PlayerLoop.Seconds(1f);

			// A right input reads as a horizontal axis below -0.9. `pro` shows it as a negative
			// roll rate about z, and the casual modes as a bank angle between 270 and 350 degrees,
			// a right roll of 10–90 degrees.
			Assert.True(flight.axisHorizontal < -0.9f);
			if (type == FlightSimulatorTypes.pro) Assert.True(plane.Rigidbody.angularVelocity.z < 0f);
			else Assert.InRange(plane.transform.eulerAngles.z, 270f, 350f);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		static bool Playing(Animation animation, string clip)
		{
			// Reads the non-public `Playing` property of the named clip's `AnimationState` by
			// reflection.
			return (bool)typeof(AnimationState).GetProperty("Playing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(animation[clip]);
		}

		[Fact]
		public void OlderPlaneRetractsItsGearAfterTheFirstWaypointShowsItForLandingBrakesFromTheBrakeButtonAndExplodesOnAHill()
		{
			Scene();
			Waypoint first = Element<Waypoint>("First", new Vector3(0f, 20f, 100f), Vector3.one * 20f, w => w.index = 0);
			Waypoint last = Element<Waypoint>("Last", new Vector3(0f, 20f, 300f), Vector3.one * 20f, w => w.index = 1);
			new GameObject("ArrowPP");
			exSpriteFont speed = new GameObject("_PPSpeedIndicator", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
			exSpriteFont altitude = new GameObject("_PPAltitudeIndicator", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
			Animation gear = new GameObject("GearAnims", typeof(Animation)).GetComponent<Animation>();
			// Two one-second clips for hiding and showing the gear.
			foreach (string clip in new[] { "HideGear", "ShowGear" }) gear.AddClip(new AnimationClip { length = 1f }, clip);
			Add<LandingGearAnimation>("LandingGear", g => g.LandingGearAnim = gear);
			GameObject brake = Add<BreakButton>("BreakButton", b =>
			{
				b.transform.position = new Vector3(5f, -3f, 0f);
				b.gameObject.AddComponent<BoxCollider>();
				b.gameObject.AddComponent<ObserverCollider>();
			}).gameObject;
			// The plane starts 10 up; a centre-of-mass child one unit below and a mass of 20000
			// are set before the first frame.
			FlyScript plane = Vehicle<FlyScript>(new Vector3(0f, 10f, 0f), p =>
			{
				p.centerOfMass = Child(p, "CenterOfMass", Vector3.down).gameObject;
				p.explosion = new GameObject("Explosion");
				p.GetComponent<Rigidbody>().mass = 20000f;
			});
			Collider wheels = Child(plane, "Wheels", Vector3.down, typeof(BoxCollider), typeof(AirPlaneDestroyCollider)).GetComponent<Collider>();
			Animation wings = Add<WignAnim>("Wings", w => w.gameObject.AddComponent<Animation>(), plane.transform).GetComponent<Animation>();
			int brakeEvents = 0;
			FlyScript.breakButtonEvent += () => brakeEvents++;
			PlayerLoop.Frame();
			Assert.False(brake.activeSelf);
			// The child's offset is applied as the rigidbody's centre of mass.
			Assert.Equal(Vector3.down, plane.GetComponent<Rigidbody>().centerOfMass);

			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Seconds(1f);
			Assert.True(Vector3.Dot(plane.GetComponent<Rigidbody>().velocity, plane.transform.forward) > 0f);
			Assert.StartsWith("SPEED: ", speed.text);
			// Altitude shows the starting height of 10.
			Assert.Equal("ALTITUDE: 10", altitude.text);
			Assert.InRange(wings["wing"].speed, 0.6f, 1.2f);
			// Starting the game shows the landing speed limit message.
			Game.StartGame();
			Assert.Contains("For landing your speed \nmust be below 170 km/h", Messages());
			PlayerLoop.Seconds(2f);

			// The first waypoint hides the gear; the last shows it and stops the hide clip, and
			// "LANDING" is shown.
			first.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());
			Assert.True(Playing(gear, "HideGear"));
			last.SendMessage("OnTriggerEnter", plane.GetComponent<Collider>());
			Assert.True(Playing(gear, "ShowGear") && !Playing(gear, "HideGear"));
			Assert.Contains("LANDING", Messages());

			PlayerInput.Instance.Throttle = 0f;
			GameObject road = new GameObject("Road", typeof(BoxCollider));
			road.layer = plane.roadLayer;
			// Wheels touching the plane's road layer with throttle off bring up the brake button
			// within three frames; tapping it raises the brake event once while the plane stays
			// active.
			plane.SendMessage("OnCollisionEnter", Hit(wheels, road.GetComponent<Collider>()));
			PlayerLoop.Frames(3);
			Assert.True(brake.activeSelf);
			Tap(new Vector3(5f, -3f, 0f));
			Assert.Equal(1, brakeEvents);
			Assert.True(plane.gameObject.activeSelf);

			// The hull hitting a hill deactivates the plane and puts the explosion where the plane
			// was.
			plane.SendMessage("OnCollisionEnter", Hit(plane.GetComponent<Collider>(), new GameObject("Hill", typeof(BoxCollider)).GetComponent<Collider>()));
			Assert.False(plane.gameObject.activeSelf);
			Assert.Equal(plane.transform.position, plane.explosion.transform.position);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void HelicopterPadFeedsTheCyclicWhileAHelicopterFliesAndShowsWhereTheFingerIs(bool helicopter)
		{
			Scene();
			PlayerInput.Instance.UseRemote = false;
			// The helicopter object is the only difference between the two cases.
			if (helicopter) new GameObject("Helicopter", typeof(HeliController));
			GameObject pad = new GameObject("Pad"), knob = new GameObject("Knob");
			CyclicController cyclic = Add<CyclicController>("Cyclic", c =>
			{
				DynamicDpad dpad = c.gameObject.AddComponent<DynamicDpad>();
				dpad.touchCamera = Gui;
				// The touch area is the left half of the screen in viewport units, which takes in
				// the touch at x = -4.
				dpad.touchArea = new Rect(0f, 0f, 0.5f, 1f);
				c.gameObject.AddComponent<ExampleDpadRendering>().dynamicDpad = dpad;
				c.GetComponent<ExampleDpadRendering>().dpad = pad;
				c.GetComponent<ExampleDpadRendering>().dpadKnob = knob;
			});
			PlayerLoop.Frame();
			Assert.False(pad.activeSelf);

			Vector3 down = new Vector3(-4f, 0f, 0f);
			Touch(down, TouchPhase.Began);
			// The finger moves 0.5 right and 0.25 down, so the pad's x axis is positive and its y
			// axis negative.
			Touch(down + new Vector3(0.5f, -0.25f, 0f), TouchPhase.Moved);
			PlayerLoop.Frame();
			DynamicDpad input = cyclic.GetComponent<DynamicDpad>();
			Assert.True(input.HasTouch);
			Assert.True(pad.activeSelf && knob.activeSelf);
			// The pad is shown where the finger first touched and the knob where it is now.
			Assert.Equal(down.x, pad.transform.position.x, 3);
			Assert.Equal(down.x + 0.5f, knob.transform.position.x, 3);
			// The pad's axes reach the cyclic channels only when a helicopter exists; otherwise
			// the channels stay 0.
			Assert.Equal(helicopter ? input.Axes.x : 0f, PlayerInput.Instance.CyclicLeftRight);
			Assert.Equal(helicopter ? input.Axes.y : 0f, PlayerInput.Instance.CyclicUpDown);
			Assert.True(input.Axes.x > 0.1f && input.Axes.y < -0.1f);

			// Lifting the finger ends the touch, hides the pad and knob, and sets the left-right
			// channel back to 0.
			Touch(down, TouchPhase.Ended);
			PlayerLoop.Frame();
			Assert.False(input.HasTouch);
			Assert.False(pad.activeSelf || knob.activeSelf);
			Assert.Equal(0f, PlayerInput.Instance.CyclicLeftRight);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
