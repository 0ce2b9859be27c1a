/*
 * Flies a player airplane by driving its Rigidbody once per fixed step: throttle and steering come
 * from PlayerInput (on-screen buttons or device tilt) and become torque, direct rotation and
 * forward force, while compass and speedometer needles owned by FlightManager follow along. Start
 * subscribes to steering-type, waypoint and game start/finish events and saves the first respawn
 * data, and OnDestroy unsubscribes. Each live step takes one of these paths: respawn pinning,
 * pre-start cruising, ground handling or air handling, and air handling varies with
 * FlightManager's simulator type. Collision callbacks count wheel contacts, which decide
 * planeIsOnLand, and any other contact hides and freezes the plane. A respawn calls
 * AnotherGo_airplane to place the plane and set isRespawing, then GoAfterRespawn to clear it.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine.UI;

public class FlightSimulator : Vehicle
{
	#region Variables

	/// <summary>
	/// planeIsOnLand is recomputed every step from the wheel-contact count, levelStartInAir is set
	/// by Start when the plane begins more than 10 units above ground, and isRespawing stays true
	/// from AnotherGo_airplane until GoAfterRespawn.
	/// </summary>
	[HideInInspector]
	public bool
		planeIsOnLand,
		levelStartInAir,
		isRespawing;

	public bool
		limitLandingSpeed = true;

	/// <summary>
	/// Compared with speedRelativeToMax, a fraction of maxThrust: with 0.6, a wheel touch counts as
	/// a landing only at 60% of full thrust or less.
	/// </summary>
	public float
		maxLandingSpeed = 0.6f;

	/// <summary>
	/// Degrees used only when freeRotation is false, and the limit starts at 70% of each value:
	/// with 90, pitch or roll torque is cut beyond 63 degrees either way.
	/// </summary>
	public int
		maxRollRotationAngle = 90,
		maxPitchRotationAngle = 90;

	/// <summary>
	/// freeRotation turns off the anti-flip block in the air, and airplaneHaveASingleBackWheel
	/// turns on the nose-down torque while any wheel touches the ground.
	/// </summary>
	public	bool
		freeRotation
		, airplaneHaveASingleBackWheel;

	/// <summary>
	/// Only these layers stop the downward ray in Altitude, so ground that is not on them reads as
	/// no hit.
	/// </summary>
	public LayerMask
		altitudeCheckLayers;

	public PropellerSound
		propellerSound;

	public GameObject
		rayPoint;

	public GameObject
		airplaneVisualModel;

	[HideInInspector]
	public Transform
		thisTrans;

	[HideInInspector]
	public Rigidbody
		thisRigid;

	/// <summary>
	/// Both axes live on FlightManager.Instance, so every read and write here, including the resets
	/// in ResetRotVal, changes shared state.
	/// </summary>
	private float axisHorizontal
	{
		get
		{
			return FlightManager.Instance.axisHorizontal;
		}
		set
		{
			FlightManager.Instance.axisHorizontal = value;
		}
	}

	private float axisVertical
	{
		get	
		{
			return FlightManager.Instance.axisVertical;
		}
		set	
		{
			FlightManager.Instance.axisVertical = value;
		}
	}


	/// <summary>
	/// speedMultiplier sets maxThrust in Start (1 gives 500000, 2 gives 1000000), takeOffStrength
	/// scales the pull-up torque on the runway, yawRotationSpeed scales the yaw that follows bank,
	/// and the two PRO values scale pro-mode torque targets.
	/// </summary>
	public float
		speedMultiplier = 1f,
		takeOffStrength = 1f,
		yawRotationSpeed = 1f,
		pitchAxisSpeedPRO = 2f,
		rollAxisSpeedPRO = 2f;

	/// <summary>
	/// speedRelativeToMax is relativeSpeed divided by maxThrust, taken at the top of FixedUpdate
	/// from the previous step's relativeSpeed, so it lags by one step.
	/// </summary>
	[HideInInspector]
	public float
		speedRelativeToMax,
		altitude,
		distanceFromToLandingPlace;

	private float
		tempForce = 1f,
		dt;

	/// <summary>
	/// relativeSpeed is the forward force actually applied, in the same units as maxThrust, and
	/// speedTo is its target. takeoffSpeed is a fraction of maxThrust.
	/// </summary>
	private float
		speedTo,
		relativeSpeed,
		takeoffSpeed = 0.4f,
		throttleVal,
		vRot,
		hRot,
		vChange,
		speedLerpRate,
		maxThrust,
		rollRotCheck,
		rollRotCheckTemp,
		turnVal;

	/// <summary>
	/// Used only by OnCollisionStay and OnCollisionExit, unlike the layer masks that
	/// OnCollisionEnter checks.
	/// </summary>
	private const int
		roadLayer = 9;

	private	Vector3
		airportEndPos,
		moveRay,
		dirVector,
		forceAirPlane,
		rot_arrow_north,
		rot_arrow_compass,
		rot_speedMeter,
		startPosition_airplane,
		accel,
		vecVelocity,
		torque,
		torque2,
		currRot,
		freezePosition,
		targetWaypoint,
		additionalForce,
		onLandForce;

	[HideInInspector]
	public Vector3
		respPos;

	private Quaternion
		rotateTo,
		rotToLocal,
		startRotation_airplane,
		freezeRotation;

	[HideInInspector]
	public Quaternion
		respRot;


	private RaycastHit
		hit;

	private	GameObject
		thisAirplane,
		arrow_north,
		arrow_compass_rot_bone,
		arrow_speedMeter;

	private	Camera
		airplaneCamera;

	private	exSpriteFont
		distanceIndicator,
		altitudeIndicator;

	private AirplaneState
		airplaneState;

	private JoystickYaxeMove
		joystickYaxeMove;

	private	bool
		useJoy,
		isGameFinished,
		isGameStarted,
		landingGearHidden,
		isBreaking,
		wingTrails,
		freezeAirplane,
		_wheelsCheck,
		_roadCheck,
		waypointsVisitedAll;

	private int
		saveCount,
		numOfWheelsOnLand,
		numOfWaypoints;

	private AirplaneData
		getAirplaneData = new AirplaneData();

	private bool
		onLandRespawn;

	[HideInInspector]
	public SteeringType steeringType;

	private float _steeringSensitivity;

	#endregion


	/// <summary>
	/// Saves targetWaypoint rather than the plane's current position, so a respawn after a waypoint
	/// puts the plane at the current target, which HandleWaypointVisited raises 20 units above the
	/// waypoint visual.
	/// </summary>
	public AirplaneData GetAirplaneData
	{
		get
		{
			getAirplaneData.airplanePos = targetWaypoint;
			getAirplaneData.airplaneRot = thisTrans.rotation;
			getAirplaneData.wasOnLand = planeIsOnLand;

			return getAirplaneData;
		}
	}

	/// <summary>
	/// The getter returns the value raised to the eighth power, and that result divides the
	/// steering lerp rates in FixedUpdate: 0.9 gives about 0.43 (faster response) and 1.1 about
	/// 2.14 (slower). While it is 0 the divisions give infinity and Mathf.Lerp clamps t to 1, so
	/// targets are reached in one step.
	/// </summary>
	public override float SteeringSensitivity
	{
		get
		{
			return _steeringSensitivity;
		}

		set
		{
			Debug.Log("------------ set va; " + value);
			base.SteeringSensitivity = value; 
			_steeringSensitivity  = Mathf.Pow(value, 8); 
		}
	}

	/// <summary>
	/// Casts a ray of unlimited length straight down from rayPoint and subtracts rayPoint's local y
	/// offset from the hit distance. With no hit on altitudeCheckLayers it returns 0, so the plane
	/// then counts as being at ground level.
	/// </summary>
	float Altitude
	{
		get
		{
			var	ray = new Ray(rayPoint.transform.position, Vector3.down);
			RaycastHit hitInfo;
			if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity, altitudeCheckLayers))
				return (hitInfo.distance - rayPoint.transform.localPosition.y);
			else
				return 0;
		}
	}

	/// <summary>
	/// Each singleton is null-checked before unsubscribing, so teardown order does not matter here.
	/// </summary>
	void OnDestroy()
	{
		if (SteeringButtonsControll.Instance != null)
		{
			SteeringButtonsControll.Instance.SteeringTypeChanged -= HandleSteeringTypeChanged;
		}

		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameStarted -= HandleGameStarted;
			GameManager.Instance.GameFinished -= HandleGameFinished;
		}

		if (WaypointManager.Instance != null)
		{
			WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
		}
	}

	/// <summary>
	/// targetWaypoint is set to the start position before SaveAirplaneData, so the first saved
	/// respawn data holds the start pose and on-land flag.
	/// </summary>
	void Start()
	{
		airplaneCamera = FlightManager.Instance.CarCamera;
		FlightManager.Instance.flightSim = this;

		SteeringButtonsControll.Instance.SteeringTypeChanged += HandleSteeringTypeChanged;

		WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
		GameManager.Instance.GameFinished += HandleGameFinished;
		GameManager.Instance.GameStarted += HandleGameStarted;

		torque = Vector3.zero;
		torque2 = Vector3.zero;

		thisAirplane = gameObject;
		thisTrans = transform;
		thisRigid = GetComponent<Rigidbody>();
		maxThrust = speedMultiplier * 500000;

		// Above 10 units the level counts as starting in the air and FixedUpdate cruises forward
		// until GameStarted fires. Otherwise the game starts on the first throttle input.
		if (Altitude > 10)
		{
			airplaneState = AirplaneState.inAirSpeedUp;
			levelStartInAir = true;
		}
		else
		{
			airplaneState = AirplaneState.onLandRespawnSpeedUp;
		}

		targetWaypoint = thisTrans.position;
		FlightManager.Instance.SaveAirplaneData(GetAirplaneData);

		HandleSteeringTypeChanged(SteeringOptionsManager.Instance.CurrentType);

		arrow_north = FlightManager.Instance.arrow_north;
		arrow_compass_rot_bone = FlightManager.Instance.arrow_compass_rot_bone;
		arrow_speedMeter = FlightManager.Instance.arrow_speedMeter;

		propellerSound.sound.loop = true;
		propellerSound.sound.Play();

		startPosition_airplane = thisTrans.position; 
		startRotation_airplane = thisTrans.rotation;
	}

	/// <summary>
	/// Passing false hides the model, records the pose that FixedUpdate pins the transform to every
	/// step, and stops the propeller sound. Passing true reverses this.
	/// </summary>
	public void ManageAirplaneVisual(bool enable)
	{
		airplaneVisualModel.SetActive(enable);
		freezeAirplane = !enable;
		if(!enable)
		{
			freezePosition = thisTrans.position;
			freezeRotation = thisTrans.rotation;
			propellerSound.sound.Stop(); 
		}
		else
		{
			propellerSound.sound.Play();
		}
	}

	private void HandleGameFinished()
	{
		isGameFinished = true;
	}

	/// <summary>
	/// Once all waypoints are visited the target is the landing marker at ground height. Before
	/// that it is the active waypoint's visual raised 20 units.
	/// </summary>
	private void HandleWaypointVisited(Waypoint waypoint, bool result)
	{
		if(WaypointManager.Instance.VisitedAll)
		{
			targetWaypoint = FlightManager.Instance.landingPlaceMarker.transform.position;
			waypointsVisitedAll = true;
		}
		else
		{
			targetWaypoint = WaypointManager.Instance.ActiveWaypoint.waypointVisualInstance.transform.position;
			targetWaypoint.y += 20;
		}
	}

	/// <summary>
	/// isBreaking only matters on the ground, where it raises the slow-down lerp rate from 0.4·dt
	/// to dt.
	/// </summary>
	private void HandleBreakButtonPressedEvent(bool touchDown)
	{
		isBreaking = touchDown;
	}

	/// <summary>
	/// Clearing levelStartInAir ends the pre-start cruise block. The target here is the waypoint's
	/// own transform, without the 20-unit lift.
	/// </summary>
	private void HandleGameStarted()
	{
		levelStartInAir = false;
		isGameStarted = true;

		targetWaypoint = WaypointManager.Instance.ActiveWaypoint.transform.position;
	}

	/// <summary>
	/// Index 1 selects buttons and 2 selects tilt. Any other index leaves steeringType unchanged.
	/// </summary>
	void HandleSteeringTypeChanged(int steeringTypeIndex)
	{
		switch(steeringTypeIndex)
		{
			case(1):
			{
				steeringType = SteeringType.buttons;
				break;
			}
			case(2):
			{
				steeringType = SteeringType.tilt;
				break;
			}
		}
	}

	/// <summary>
	/// Everything reads the previous step's results (speedRelativeToMax, numOfWheelsOnLand), so a
	/// change takes effect one step later.
	/// </summary>
	void FixedUpdate()
	{
		// While frozen or paused, the transform is written back to the saved pose every step. The
		// Rigidbody velocity is not changed here.
		if(freezeAirplane || GameManager.Instance.IsPaused)
		{
			thisTrans.position = freezePosition;
			thisTrans.rotation = freezeRotation;
		}
		else
		{	
			// Recording the pose on each live step is what lets a later pause hold the plane where
			// it was.
			freezePosition = thisTrans.position;
			freezeRotation = thisTrans.rotation;
			#region Propeller
			if (propellerSound.sound.isPlaying)
			{
				propellerSound.sound.pitch = Mathf.Clamp(
					throttleVal * propellerSound.pitchMultiplier, propellerSound.pitchMin, propellerSound.pitchMax); 
			}
			#endregion

			#region Assignments

			altitude = Altitude;

			distanceFromToLandingPlace = Vector3.Distance(thisAirplane.transform.position, FlightManager.Instance.landingPlaceMarker.transform.position);

			dt = Time.fixedDeltaTime;
			currRot = thisTrans.rotation.eulerAngles;
			speedRelativeToMax = relativeSpeed / maxThrust;
			throttleVal = PlayerInput.Instance.Throttle;
			switch(steeringType)
			{
				case(SteeringType.buttons):
				{
					axisHorizontal = PlayerInput.Instance.CyclicLeftRight * -1f;
					axisVertical = PlayerInput.Instance.CyclicUpDown;
					if(FlightManager.Instance.isInputModeInvert)
					{
						axisVertical *= -1f;
					}
					break;
				}
				case(SteeringType.tilt):
				{
					// The calibration is subtracted, the result doubled and then clamped: a tilt
					// of 0.3 past calibration gives 0.6, and 0.7 gives 1.4, which is clamped to 1.
					accel = Input.acceleration - FlightManager.Instance.accelerometerDefault;
					accel *= 2;
					accel.x = Mathf.Clamp(accel.x, -1f, 1f);
					accel.y = Mathf.Clamp(accel.y, -1f, 1f);
					axisHorizontal =  accel.x * -1f;
					axisVertical = accel.y;
					if(FlightManager.Instance.isInputModeInvert)
					{
						axisVertical *= -1f;
					}
					// Tilt always counts as active input. With buttons the air-mode switch below
					// decides.
					useJoy = true;
					break;
				}
			}
			if(isGameFinished)
			{
				useJoy = false;
			}
			// Negative vertical input pulls the nose up (see the takeoff torque), so above 2000
			// units climbing input is ignored.
			if(axisVertical < 0f && altitude > 2000)
			{
				axisVertical = 0f;
			}

			// Measured from the camera, not from the plane.
			dirVector = targetWaypoint - airplaneCamera.transform.position;

			rot_arrow_north.z = (Quaternion.FromToRotation(Vector3.forward, thisAirplane.transform.forward)).eulerAngles.y;
			rot_arrow_compass.z = (Quaternion.FromToRotation(dirVector, thisAirplane.transform.forward)).eulerAngles.y;

			arrow_north.transform.rotation = Quaternion.Lerp(arrow_north.transform.rotation, 
				Quaternion.Euler(rot_arrow_north), dt * 3);
			arrow_compass_rot_bone.transform.rotation = Quaternion.Lerp(arrow_compass_rot_bone.transform.rotation,
				Quaternion.Euler(rot_arrow_compass), dt * 3);

			// Needle angle 360 at zero speed and 80 at full speed: 0.5 gives 360 − 140 = 220. The
			// clamp keeps speeds above about 1.29 of max at 0.
			rot_speedMeter.z = 360f - speedRelativeToMax * 280f;
			rot_speedMeter.z = Mathf.Clamp(rot_speedMeter.z, 0f, 360f);

			arrow_speedMeter.transform.localRotation = Quaternion.Lerp(
				arrow_speedMeter.transform.localRotation, Quaternion.Euler(rot_speedMeter), dt * 3);

			#endregion

			#region  SPEED_UP_BEFORE_START


			// Each step realigns velocity with the nose, eases tempForce toward 60% of maxThrust
			// and holds the start rotation. relativeSpeed eases toward 70% at a fixed 0.2 per
			// step, so normal speed handling carries on from there after the start.
			if (levelStartInAir && !isGameStarted)						// SPEED_UP_BEFORE_START | 
			{															// Start game with some speed

				vecVelocity = thisRigid.transform.forward.normalized * thisRigid.velocity.magnitude;
				thisRigid.velocity = vecVelocity;

				tempForce = Mathf.Lerp(tempForce, maxThrust * 0.6f, dt);
				thisRigid.AddForce(thisTrans.forward * tempForce, ForceMode.Force);
				thisTrans.rotation = startRotation_airplane;

				throttleVal = 0.7f;
				speedTo = 0.7f * maxThrust;
				relativeSpeed = Mathf.Lerp(relativeSpeed, speedTo, 0.2f);
			}
			#endregion

			#region RESPAWNING

			// While respawning the pose is overwritten every step, so physics cannot move the
			// plane until GoAfterRespawn runs.
			if(isRespawing)												// RESPAWNING
			{
				useJoy = false;

				if(FlightManager.Instance.numberOfVisitedWaypoints == 0)
				{
					thisTrans.position = startPosition_airplane;
				}
				else
				{
					thisTrans.position = respPos;
				}

				#region RESPAWNING/ROTATION

				if(airplaneVisualModel.activeSelf && 
					FlightManager.Instance.numberOfVisitedWaypoints > 0 && !FlightManager.Instance.runOutOfFuel)
				{
					thisTrans.LookAt(targetWaypoint);
				}
				else if(FlightManager.Instance.runOutOfFuel)
				{
					thisTrans.rotation = respRot;
				}
				else
				{
					thisTrans.rotation = startRotation_airplane;
				}
				#endregion

				// speedRelativeToMax is recomputed at the top of the next step, so these values
				// only reach collision callbacks that run before it.
				if(FlightManager.Instance.runOutOfFuel)
				{
					ResetRotVal();
					speedTo = 0f;
					throttleVal = 0f;
					speedRelativeToMax = 0.1f;
				}
				else
				{
					speedTo = maxThrust * 0.8f;
					throttleVal = 1f;
					speedRelativeToMax = 0.8f;
				}
			}
			#endregion

			else															
			{
				// Two or more contacts count as grounded. With exactly two and below takeoff
				// speed, vertical input is dropped so the plane cannot pitch on two wheels.
				if(numOfWheelsOnLand >= 3)						// PLANE IS ON THE GROUND
				{ 
					planeIsOnLand = true;
				}
				else if(numOfWheelsOnLand == 2)
				{
					planeIsOnLand = true;
					if(speedRelativeToMax < takeoffSpeed)		// HANDLE WHEN ONLY 2 WHALS ARE ON GROUND
					{
						axisVertical = 0f;
					}
				}
				else
				{
					planeIsOnLand = false;
				}

				// This runs after planeIsOnLand is decided, so it clears a stale contact count
				// only for the next step.
				if(altitude > 1f)
				{
					numOfWheelsOnLand = 0;
				}

				#region Uselect Joystick

				// Pro mode with buttons follows FlightManager's joystick flag, and pro with tilt
				// is always active. casual2 treats input under 0.03 on both axes as none. casual1
				// is not listed, so useJoy keeps whatever the steering switch left.
				switch(FlightManager.Instance.flightSimulatorType)
				{
					case FlightSimulatorTypes.pro:
					{
						if (steeringType == SteeringType.buttons)
						{
							useJoy = FlightManager.Instance.joystickIsInUse;
						} else
						{
							useJoy = true;
						}
						break;
					}
					case FlightSimulatorTypes.casual2:
					{
						if(Mathf.Abs(axisHorizontal) < 0.03f && Mathf.Abs(axisVertical) < 0.03f)
						{
							useJoy = false;
						}
						else
						{
							useJoy = true;
						}
						break;
					}
				}
				#endregion

				#region IF level start on the ground

				// Only a ground start waits for throttle above 0.1. An air start waits for the
				// GameStarted event.
				if(!isGameStarted)																// IF level start on the ground
				{
					if(!levelStartInAir && PlayerInput.Instance.Throttle > 0.1f)
					{
						GameManager.Instance.StartGame();
						isGameStarted = true;
					} 
				}
				#endregion

				else
				{
					if(!isGameStarted)
						return;

					#region Handling airplane behavior after taking off(AFTER THE GAME HAS STARTED)

					// Euler x above 180 or under 10 means the nose is level or up. The nose-down
					// torque then grows with speed, and pulling back above takeoff speed divides
					// it by max(1, −axisVertical·70): at −0.5 that is 35, leaving 1/35 of it.
					if(numOfWheelsOnLand > 0 && airplaneHaveASingleBackWheel)					// Handling airplane behavior after taking off 
					{
						float pitch = thisTrans.rotation.eulerAngles.x; 
						var noseDownTorque = Vector3.zero;

						if((pitch > 180 && pitch <= 360) || (pitch < 10 && pitch >= 0))
						{
							noseDownTorque = Vector3.right * 5f * speedRelativeToMax;
							if(axisVertical < 0f && speedRelativeToMax > takeoffSpeed)
							{
								// pull back to raise front landing gear 
								noseDownTorque /= Mathf.Max(1f, -axisVertical * 70f);
							}
						}
						thisRigid.AddRelativeTorque(noseDownTorque, ForceMode.VelocityChange);
					}
					#endregion

					#region PLANE IS ON LAND

					if(planeIsOnLand)																
					{
						// Positive vertical input cancels ground steering, so the plane does not
						// turn while that input is held.
						if(axisVertical > 0f)
						{
							axisHorizontal = 0f;
						}

						hRot = 0f;

						#region  animator transition

						if(speedTo > relativeSpeed)
						{
							airplaneState = AirplaneState.onLandRespawnSpeedUp;
						}
						else if(speedTo < relativeSpeed)
						{
							airplaneState = AirplaneState.onLandRespawnSpeedDown;
						}
						#endregion

						#region  handle turns on the ground

						// turnVal eases toward −axisHorizontal / speed, so slower taxiing aims at
						// sharper turns: input 0.5 at speed 0.5 gives −1, clamped to −0.25 degrees
						// per step. Above takeoffSpeed + 0.2 it eases at speed/2 per second
						// instead of speed/3. The NaN check guards the division.
						if(speedRelativeToMax < 0.01f || axisHorizontal == 0f)
						{
							turnVal = Mathf.Lerp(turnVal, 0f, dt * 0.5f);
						}
						else if(axisHorizontal != 0f) 
						{
							if(speedRelativeToMax > takeoffSpeed + 0.2f && speedRelativeToMax != 0)
							{
								turnVal = Mathf.Lerp(turnVal, -axisHorizontal / speedRelativeToMax, dt * speedRelativeToMax / 2);
							}else if(speedRelativeToMax != 0)
							{
								turnVal = Mathf.Lerp(turnVal, -axisHorizontal / speedRelativeToMax, dt * (speedRelativeToMax / 3) );
							}
						}

						turnVal = Mathf.Clamp(turnVal, -0.25f, 0.25f);
						if(speedRelativeToMax > 0.01f && turnVal != 0 && !float.IsNaN(turnVal))
						{
							thisTrans.Rotate(0f, turnVal, 0f);
						}
						#endregion

						#region add torque after takeoff

						// Above takeoff speed, pulling back eases pitch torque toward
						// axisVertical·10·takeOffStrength, which is −10 at full pull with strength
						// 1.
						if(speedRelativeToMax > takeoffSpeed && axisVertical < 0f)						// add torque after takeoff
						{
							torque.y = 0f;
							torque.z = 0f;
							torque.x =  Mathf.Lerp(torque.x, axisVertical * 10f * takeOffStrength, dt * 5);

							thisRigid.AddRelativeTorque(torque, ForceMode.VelocityChange);
						}
						#endregion

					}
					#endregion
					
					#region PLANE IS IN AIR
					else
					{
						#region animator transition

						if(speedTo > relativeSpeed)
						{
							airplaneState = AirplaneState.inAirSpeedUp;
						}
						else if(speedTo < relativeSpeed)
						{
							airplaneState = AirplaneState.inAirSpeedDown;
						}
						#endregion

						#region Calulate second roll angle(As it does not exceed 180 degrees)

						// rollRotCheck is the bank size from 0 to 180 whichever way the plane
						// leans: z = 350 gives 10.
						if(currRot.z > 180)
						{
							rollRotCheck = 360 - currRot.z;
						}
						else
						{
							rollRotCheck = currRot.z;
						}

						if(currRot.z > 360)
						{
							currRot.z %= 360;
						}
						#endregion


						Debug.Log("SteeringSensitivity: " + SteeringSensitivity);
						if(useJoy)															// MANAGE BEHAVIOUR BASED ON USING JOYSTICK/CONTROL BUTTONS
						{
							//USE_JOYSTICK
							switch(FlightManager.Instance.flightSimulatorType)
							{
								case FlightSimulatorTypes.pro:
								{
									// Pro mode steers through torque only. The lerp rates fall
									// with altitude, and below 5 units the targets drop to 70%.
									if(altitude > 15)
									{
										torque.x =  Mathf.Lerp(torque.x, axisVertical * pitchAxisSpeedPRO, dt * 15 / SteeringSensitivity);
										torque.z =  Mathf.Lerp(torque.z, axisHorizontal * rollAxisSpeedPRO, dt * 20 / SteeringSensitivity);
									}
									else if(altitude > 5)
									{
										torque.x =  Mathf.Lerp(torque.x, axisVertical * pitchAxisSpeedPRO, dt * 10 / SteeringSensitivity);
										torque.z =  Mathf.Lerp(torque.z, axisHorizontal * rollAxisSpeedPRO, dt * 10 / SteeringSensitivity);
									}
									else
									{
										torque.x =  Mathf.Lerp(torque.x, axisVertical * pitchAxisSpeedPRO * 0.7f, dt * 5 / SteeringSensitivity);
										torque.z =  Mathf.Lerp(torque.z, axisHorizontal * rollAxisSpeedPRO * 0.7f, dt * 5 / SteeringSensitivity);
									}

									break;
								}
								case FlightSimulatorTypes.casual1:
								{
									// casual1 rotates the transform directly toward Euler(vRot,
									// current yaw, hRot), with pitch easing 20 times slower than
									// roll.
									hRot =  Mathf.Lerp(hRot, axisHorizontal * 90, dt * 10 / SteeringSensitivity);
									vRot = Mathf.Lerp(vRot, axisVertical * 90f, dt * 0.5f / SteeringSensitivity);
									rotateTo = Quaternion.Euler(vRot, thisTrans.rotation.eulerAngles.y, hRot);

									if(rotateTo != thisTrans.rotation)
									{
										thisTrans.rotation = Quaternion.Lerp(thisTrans.rotation, rotateTo, dt);
									}
									break;
								}
								case FlightSimulatorTypes.casual2:
								{
									// The roll target grows with the current bank: at z = 30 or
									// 330 full input aims at 70 degrees, and past 60 or 300 at 90.
									if(currRot.z < 20 || currRot.z > 340)
									{
										hRot =  Mathf.Lerp(hRot, axisHorizontal * 60f, dt * 10 / SteeringSensitivity);
									}else if(currRot.z < 40 || currRot.z > 320)
									{
										hRot =  Mathf.Lerp(hRot, axisHorizontal * 70f, dt * 10 / SteeringSensitivity);
									}else if(currRot.z < 60 || currRot.z > 300)
									{
										hRot =  Mathf.Lerp(hRot, axisHorizontal * 80f, dt * 10 / SteeringSensitivity);
									}else
									{
										hRot =  Mathf.Lerp(hRot, axisHorizontal * 90f, dt * 10 / SteeringSensitivity);
									}

									// The pitch target range widens with altitude. Above 20 units
									// zero input still aims at −8 degrees, a slight nose-up hold.
									if(altitude < 5)
									{
										vRot =  Mathf.Lerp(vRot, axisVertical * 30f, dt * 0.5f / SteeringSensitivity);
									}else if(altitude < 15)
									{
										vRot =  Mathf.Lerp(vRot, axisVertical * 50f, dt * 0.5f / SteeringSensitivity);
									}else if(altitude < 20)
									{
										vRot =  Mathf.Lerp(vRot, axisVertical * 65f, dt * 0.5f / SteeringSensitivity);
									}
									else
									{
										vRot =  Mathf.Lerp(vRot, axisVertical * 80f - 8, dt * 0.5f / SteeringSensitivity);
									}

									// Snapping values under 0.1 to zero lets rotateTo equal the
									// current rotation, which skips the lerp.
									if(Mathf.Abs(hRot) < 0.1f)
									{
										hRot = 0f;
									}
									if(Mathf.Abs(vRot) < 0.1f)
									{
										vRot = 0f;
									}
	
									rotateTo = Quaternion.Euler(vRot, thisTrans.rotation.eulerAngles.y, hRot);

									torque = Vector3.Lerp(torque, Vector3.zero, dt * 20);	// make sure, that plane doesn't rotate only with torque

									if(rotateTo != thisTrans.rotation && !planeIsOnLand)
									{
										thisTrans.rotation = Quaternion.Lerp(thisTrans.rotation, rotateTo, dt);
									}
									break;
								}
							}
						}
						else																// DON'T USE JOYSTICK, FLATTEN OUT
						{
							//DONT_USE_JOYSTICK
							hRot =  Mathf.Lerp(hRot, 0, dt * 10 / SteeringSensitivity);

							if(currRot.x > 180)
							{
								vRot =  -(360 - currRot.x);
							}
							else
							{
								vRot =  currRot.x;
							}

							thisTrans.rotation = Quaternion.Lerp(thisTrans.rotation, Quaternion.Euler(currRot.x, currRot.y, 0), dt * 0.8f);

							thisTrans.rotation = Quaternion.Lerp(thisTrans.rotation, Quaternion.Euler(0, currRot.y, currRot.z), dt * 0.3f);

							torque = Vector3.Lerp(torque, Vector3.zero, dt * 20);	// make sure, that plane doesn't rotate only with torque
						}

						#region Prevent plane from turning over(PITCH and ROLL)

						// Torque that would push pitch or roll past 70% of its limit is removed:
						// pitch torque eases to zero quickly, and roll torque is zeroed at once.
						if(!freeRotation)
						{ 
							if(
								(	currRot.x < 360 - (maxPitchRotationAngle * 0.7f) && 
									currRot.x > maxPitchRotationAngle * 0.7f) 		&&
								( (axisVertical > 0f && currRot.x < 180) || (axisVertical < 0f && currRot.x > 180) )
								)
							{
								torque.x =  Mathf.Lerp(torque.x, 0, dt * 30);
							}

							if(currRot.z < 360 - (maxRollRotationAngle * 0.7f) && currRot.z > maxRollRotationAngle * 0.7f)
							{ 
								if(axisHorizontal > 0f && currRot.z < 180)
								{
									torque.z = 0;
								}
								if(axisHorizontal < 0f && currRot.z > 180)
								{
									torque.z = 0;
								}
							}	
						}
						#endregion

						#region Yaw rotation

						// Banking makes the plane yaw: above 2.2 degrees of bank the yaw torque
						// target is bank × 0.01 × yawRotationSpeed in pro mode (0.3 at 30 degrees)
						// or × 0.03 otherwise, with the sign set by the bank side. Only pro mode
						// applies the pitch/roll torque, and it does so in local space.
						if(FlightManager.Instance.flightSimulatorType == FlightSimulatorTypes.pro)
						{
							if(rollRotCheck < 2.2f)
							{
								torque2.y =  Mathf.Lerp(torque2.y, 0, dt * 10);
							}
							else
							{
								if(currRot.z > 180)
								{
									torque2.y =  Mathf.Lerp(torque2.y, rollRotCheck * 0.01f * yawRotationSpeed, dt * 5);
								}
								else
								{
									torque2.y =  Mathf.Lerp(torque2.y, rollRotCheck * -0.01f * yawRotationSpeed, dt * 5);
								}
							}

							thisRigid.AddRelativeTorque(torque, ForceMode.VelocityChange);
						}
						else
						{
							if(rollRotCheck < 2.2f)
							{
								torque2.y =  Mathf.Lerp(torque2.y, 0, dt * 10);
							}
							else
							{
								if(currRot.z > 180)
								{
									torque2.y =  Mathf.Lerp(torque2.y, rollRotCheck * 0.03f * yawRotationSpeed, dt * 5);
								}
								else
								{
									torque2.y =  Mathf.Lerp(torque2.y, rollRotCheck * -0.03f * yawRotationSpeed, dt * 5);
								}
							}
						}

						thisRigid.AddTorque(torque2, ForceMode.VelocityChange);
						#endregion

						#region Make sure the plane does not fall into the abyss

						// Below half speed in the air a downward velocity change builds, inversely
						// with speed clamped to at least 0.1: speed 0.2 above 5 units targets
						// 20/0.2 = 100, and at or below 5 units the base is 40. At half speed or
						// more, flying between 0.5 and 10 units adds lift of 30·speed.
						if(speedRelativeToMax < 0.5f && !planeIsOnLand && altitude > 0.3f)					// make sure the plane does not fall into the abyss
						{
							if(altitude > 5)
							{
								additionalForce = Vector3.Lerp(additionalForce, 
									Vector3.down * 20 / Mathf.Clamp(speedRelativeToMax, 0.1f, 1), dt * 0.5f);
							}
							else
							{
								additionalForce = Vector3.Lerp(additionalForce, 
									Vector3.down * 40 / Mathf.Clamp(speedRelativeToMax, 0.1f, 1), dt * 0.5f);
							}
						}
						else if(altitude < 10 && !planeIsOnLand && altitude > 0.5f)				// if the plane flies too low
						{
							additionalForce = Vector3.Lerp(additionalForce, Vector3.up * 30f * speedRelativeToMax, dt);
						}
						else
						{
							additionalForce = Vector3.Lerp(additionalForce, Vector3.zero, dt * 10);
						}
						thisRigid.AddForce(additionalForce, ForceMode.VelocityChange);
						#endregion
					}
					#endregion

					#region  MANAGE BEHAVIOUR BASED ON ANIMATOR EXIT STATE

					// States come from the ground and air branches above. On-ground slowing is
					// fastest while braking, at dt per second.
					switch(airplaneState)
					{
						case(AirplaneState.inAirSpeedDown):
						{
							speedLerpRate = dt * 0.15f;
							break;
						}
						case(AirplaneState.inAirSpeedUp):
						{
							speedLerpRate = dt * 0.1f;
							break;
						}
						case(AirplaneState.onLandRespawnSpeedDown):
						{
							if(isBreaking)
							{
								speedLerpRate = dt;
							}else
							{
								speedLerpRate = dt * 0.4f;
							}
							break;
						}
						case(AirplaneState.onLandRespawnSpeedUp):
						{
							speedLerpRate = dt * 0.1f;
							break;
						}
					}
					#endregion

					#region Handle changes in speed over time

					// In the air the target never drops below a third of maxThrust: throttle 0.1
					// gives 50000, raised to about 166667.
					speedTo = throttleVal * maxThrust;
							
					if(!planeIsOnLand)
					{
						speedTo = Mathf.Clamp(speedTo, maxThrust / 3f, maxThrust); 
					}

					relativeSpeed = Mathf.Lerp(relativeSpeed, speedTo, speedLerpRate);								// Handle changes in speed over time

					#endregion

					#region Calculate and apply force

					forceAirPlane = thisAirplane.transform.forward * relativeSpeed;

					// Near-zero speed together with near-zero throttle applies no force, so the
					// plane waits at rest.
					if(speedRelativeToMax < 0.1f && throttleVal < 0.1f)
					{
						forceAirPlane = Vector3.zero;														// freeze airplane at the start position
					}
					thisRigid.AddForce(forceAirPlane, ForceMode.Force);									// Calculate and apply force
					#endregion

					#region  Assign velocity with regard to airplane rotation
					

					// Velocity keeps its size but always points along the nose, so the plane
					// cannot slip sideways. A kinematic body is left alone.
					vecVelocity = thisRigid.transform.forward.normalized * thisRigid.velocity.magnitude;

					if(!thisRigid.isKinematic)
					{
						thisRigid.velocity = vecVelocity;
					}

					#endregion

					#region  Use if plane is on land and all waypoints have been visited

					// Runs on every step that the plane is grounded with all waypoints visited.
					if(planeIsOnLand && waypointsVisitedAll)
					{
						FlightManager.Instance.FinishLevelWithSuccess();
					}
					#endregion
				}
			}
		}
	}


	#region Collisions

	/// <summary>
	/// Counts contact points, not wheels, so one wheel touching at two points adds 2.
	/// </summary>
	public override void OnCollisionEnter(Collision coll)
	{
		var isCrash = false;
		foreach (ContactPoint contactPoint in coll.contacts)
		{
			// A contact counts as a wheel landing only if it is wheel against landing area and at
			// or below maxLandingSpeed. Any contact that is not such a wheel landing makes this
			// count as a crash.
			if(isWheelTouchingTheGround(contactPoint) && speedRelativeToMax <= maxLandingSpeed)
			{
				numOfWheelsOnLand ++;
			}
			else
			{
				isCrash = true;
			}
		}
		if(isCrash)
		{
			ManageAirplaneVisual(false);
			base.OnCollisionEnter(coll);
		}
	}

	/// <summary>
	/// First tests this collider as wheel and the other as landing area. The reverse order is tried
	/// only when the other collider is not on a landing-area layer.
	/// </summary>
	private bool isWheelTouchingTheGround(ContactPoint contactPoint)
	{
		_wheelsCheck = ((1 << contactPoint.thisCollider.gameObject.layer) & FlightManager.Instance.wheelsLayer) != 0;
		_roadCheck =  ((1 << contactPoint.otherCollider.gameObject.layer) & FlightManager.Instance.landingAreaLayer) != 0;

		if(!_roadCheck)
		{
			_wheelsCheck = ((1 << contactPoint.otherCollider.gameObject.layer) & FlightManager.Instance.wheelsLayer) != 0;
			_roadCheck =  ((1 << contactPoint.thisCollider.gameObject.layer) & FlightManager.Instance.landingAreaLayer) != 0;
		}

		if( _wheelsCheck	&& 
			_roadCheck)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Overwrites the count built up by OnCollisionEnter with this collision's contact count, for
	/// layer 9 only.
	/// </summary>
	void OnCollisionExit(Collision coll)
	{
		if(coll.gameObject.layer == roadLayer)
		{
			numOfWheelsOnLand = coll.contacts.Length;
		}
	}

	void OnCollisionStay(Collision coll)
	{
		if(coll.gameObject.layer == roadLayer)
		{
			numOfWheelsOnLand = coll.contacts.Length;
		}
	}
	#endregion

	/// <summary>
	/// Clears steering and torque state, including the shared axes on FlightManager. A zero
	/// speedLerpRate keeps relativeSpeed fixed until a state sets a rate again.
	/// </summary>
	public void ResetRotVal()
	{
		forceAirPlane = Vector3.zero;

		vRot = 0f;
		hRot = 0f;
		axisVertical = 0f;
		axisHorizontal = 0f;
		torque = Vector3.zero;
		torque2 = Vector3.zero;
		speedLerpRate = 0f;
	}

	/// <summary>
	/// Must follow AnotherGo_airplane, which stores onLandRespawn.
	/// </summary>
	public void GoAfterRespawn()
	{
		ResetRotVal();

		isRespawing = false;

		planeIsOnLand = onLandRespawn;
	}

	/// <summary>
	/// If fuel remains, the plane goes to its parent's origin with the saved rotation before any
	/// waypoint is visited. Otherwise it goes to the saved point, lifted to 35 units when it was
	/// below 10 or on land, facing the target, at maxThrust/1.3, which is about 384615 for 500000.
	/// Out of fuel only isRespawing is set, and FixedUpdate then uses respRot and zero speed.
	/// </summary>
	public void AnotherGo_airplane(AirplaneData savedData)
	{
		if(!FlightManager.Instance.runOutOfFuel)
		{
			ResetRotVal();

			if(FlightManager.Instance.numberOfVisitedWaypoints == 0)
			{
				thisTrans.localPosition = Vector3.zero;
				thisTrans.rotation = savedData.airplaneRot;
			}
			else
			{
				if(savedData.airplanePos.y < 10 || savedData.wasOnLand)
				{
					savedData.airplanePos.y = 35f;
					thisTrans.position = savedData.airplanePos;
				}
				else
				{
					thisTrans.position = savedData.airplanePos;
				}
				thisTrans.LookAt(targetWaypoint);
			}

			respPos = savedData.airplanePos;

			onLandRespawn = savedData.wasOnLand;
			planeIsOnLand = onLandRespawn;

			throttleVal = 1f;
			speedTo = maxThrust / 1.3f;
			relativeSpeed = maxThrust / 1.3f;
		}

		isRespawing = true;
	}
}
