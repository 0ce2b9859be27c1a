using UnityEngine;
using ParkingGame.Gameplay;
using System.Collections.Generic;
using ParkingGame.TrafficCommon;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// Controls traffic car behaviour & navigation
	/// </summary>
	[SelectionBase]
	public class TrafficCarBehaviour : TrafficClientBase
	{
		[Header("Steering params")]
		[Tooltip("Max steering path distance, so the car can see next the points")]
		public float maxSteeringPathDistance
			= 6;

		private List<int> _decisionsOnCrossRoad = new List<int>();
		private float _calculationStep = 0.1f;

		[Header("Velocity params")]
		[Tooltip("Maximum velocity range")]
		public Vector2 maxVelocityRange 
			= new Vector2(10, 15);

		[Tooltip("Max motoring torque")]
		public float motorTorque 
			= 600;

		[Tooltip("Max breaking torque")]
		public float brakeTorque = 4000;

		[Tooltip("Braking curve. Simple AnimationCurve, Time = speed, Value = distance")]
		public AnimationCurve brakingCurve;


		[Header("Parameters")]
		[Tooltip("The layer for checking crashes")]
		public LayerMask crashLayer;

		[Tooltip("Path correction force. It is better to make it greater than 0 and lower than 3")]
		public float pathCorrection 
			= 1;

		[Tooltip("Stop distance from havana WheelColliders")]
		public float stopDistance 
			= 2.5f;

		[Tooltip("Max path look-ahead distance")]
		public float maxLookPathDistance 
			= 15;

		[Tooltip("How often car can blow its horn (in seconds)")]
		public float timeBetweenHorn 
			= 5;

		[Tooltip("Will car go back on road after crashing?")]
		public bool backOnRoad;

		[Tooltip("How solid the car is on the road. Higher value gives more stability and puts the car closer to the ground")]
		public Vector3 centerOfMassOffset 
			= new Vector3(0f, 0f, 1f);

		[Tooltip("If car is crashed and backOnRoad is true then after timeAfterBack it will go back on road")]
		public float timeAfterBack
			= 5;

		[Tooltip("How many frames skip before we calculate raycast, 1 - every frame")]
		private int _framesPerRaycast 
			= 3;

		[Tooltip("Vehicle type")]
		public TrafficVehicleType vehicleType;

		/// <summary>
		/// Car wheel colliders (0, 1 - front wheels, 2, 3 - rear wheels)
		/// </summary>
		public List<WheelCollider> wheelColliders;

		/// <summary>
		/// Is car triggered for start?
		/// If false car will start without trigger event
		/// </summary>
		public bool TriggeredStart { get; set; }

		/// <summary>
		/// Is car triggered for start when trigger event fired
		/// Don’t work when set for false
		/// </summary>
		public bool Triggered { get; set; }

		/// <summary>
		/// Car route data
		/// </summary>
		public List<TrafficPointData> Route;

		/// <summary>
		/// Is car crashed with an object in a scene
		/// </summary>
		public bool Crashed { get; set; }

		/// <summary>
		/// Is car components initialized and car is ready to move (points is set)
		/// </summary>
		public bool Initialized { get; set; }

		/// <summary>
		/// Is car blink when met obstacle
		/// </summary>
		public bool CarBlink { get; set; }

		/// <summary>
		/// Index of the next crossroad decision to use
		/// </summary>
		public int LastDecisionIndex { get; set; }

		/// <summary>
		/// Linked route wrapper with points
		/// </summary>
		public RouteWrapperBase RouteWrapper { get; private set; }

		/// <summary>
		/// Max velocity car can reach
		/// </summary>
		public float MaxVelocity { get; set; }

		//Use these as target velocity
		/// <summary>
		/// Target velocity for a car
		/// </summary>
		public float TargetVelocity { get; set; }

		/// <summary>
		/// Current velocity  of a car
		/// </summary>
		public float CurrentVelocity { get; set; }

		/// <summary>
		/// Current steering angle
		/// </summary>
		public float CurrentSteeringAngle { get; private set; }

		/// <summary>
		/// Look ahead path distance
		/// </summary>
		public float LookAheadDistance { get; private set; }

		/// <summary>
		/// Look ahead path position
		/// </summary>
		public Vector3 LookAheadPosition { get; private set; }

		public TrafficCarBody CarBody { get; private set; }
		public Rigidbody CarRigidbody { get; private set; }
		public AudioSource HornAudioSource { get; private set; }

		/// <summary>
		/// Detected obstacle position
		/// </summary>
		public Vector3 ObstaclePosition { get; set; }

		/// <summary>
		/// Detected obstacle rigidbody
		/// </summary>
		public Rigidbody ObstacleRigidbody { get; set; }

		/// <summary>
		/// Is obstacle in front of car
		/// </summary>
		public bool ObstacleDetected { get; set; }

		/// <summary>
		/// When trafficCar has a sign
		/// True - trafficCar stopped at a sign
		/// </summary>
		public bool Sign { get; set; }

		/// <summary>
		/// For time count
		/// </summary>
		public bool CheckForSign
		{ get; set; }

		/// <summary>
		/// For time count
		/// </summary>
		public float SignTime 
		{ get; set; }

		/// <summary>
		/// Traffic car this car is waiting for
		/// </summary>
		public TrafficCarBehaviour WaitingFor { get; set; }
		
		private float _signStopTime 
			= 0.5f;

		/// <summary>
		/// Current position on path
		/// </summary>
		private Vector3 _pathPosition;

		/// <summary>
		/// Squared distance from current position to path
		/// </summary>
		private float _sqrDistanceFromPath;

		/// <summary>
		/// Current position delta on path. Used for change path position, going to next block of points or set new path
		/// </summary>
		public float _pathPositionDelta;

		/// <summary>
		/// Time when we blow a horn
		/// </summary>
		private float _lastHornTime;

		/// <summary>
		/// Marker for a minimap.
		/// </summary>
		private GameObject _minimapMarker;

		/// <summary>
		/// Optimisation, so we don't use Time.frameCount
		/// </summary>
		private int _framesCount;

		/// <summary>
		/// Time when last time crashed
		/// </summary>
		private float _lastCrashedTime;


		private int _castType;

		/// <summary>
		/// Time to notice we have reached end of the road, so we could remove it and free path for the car
		/// </summary>
		private float _timeToNoticeEnd;

		private Vector3 _roadEndPos;
		
		/// <summary>
		/// Cache results from SphereCast
		/// </summary>
		private RaycastHit[] _results = new RaycastHit[10];

		private float _startMoveDistance = 3;

		//Set while braking: all wheels get brake torque and no motor torque, and
		//TrafficCarVisualUpdate reads it for the stop lights
		public bool wheelBraking;

		protected override void Awake()
		{
			base.Awake();

			Route = new List<TrafficPointData>();
			CarBody = GetComponentInChildren<TrafficCarBody>();
			CarRigidbody = GetComponent<Rigidbody>();

			CarRigidbody.centerOfMass += this.centerOfMassOffset;

			HornAudioSource = GetComponent<AudioSource>();

			if (HornAudioSource != null)
			{
				HornAudioSource.clip = TrafficManager.Instance.GetRandomCarHornAudio();
			}

			// Random start phase spreads raycast frames across cars, so not all cars cast in the
			// same frame.
			_framesCount = Random.Range(0, _framesPerRaycast);

			MaxVelocity = Random.Range(maxVelocityRange.x, maxVelocityRange.y);

			// Starting one interval in the past lets the first horn sound immediately.
			_lastHornTime = -1 * timeBetweenHorn;

			if (TrafficGPS.Instance != null && TrafficGPS.Instance.Minimap != null)
			{
				_minimapMarker = TrafficGPS.Instance.Minimap.RegisterTrafficCar(this.CarTransform);
			}
		}

		void Update()
		{
			if (!Initialized
				|| (TriggeredStart && !Triggered)
				|| GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding
				|| (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation))
				return;

			//Back on road
			if (Crashed && backOnRoad && _lastCrashedTime + timeAfterBack <= GameManager.Instance.ElapsedTime)
			{
				Crashed = false;
				CarRigidbody.drag = 0.1f;
			}

			CarPosition = CarTransform.position;

			//If trafficCar has a sign, stop it for some time
			if (Sign && CurrentVelocity < 0.005f)
			{
				SignTime += Time.deltaTime;
				if (SignTime >= _signStopTime)
				{
					Sign = false;
					Braking = false;
				}
			}

			if (!Crashed)
			{
				DetectObstacles();

				CalculateAheadPoint();
				GetSteeringPoint();
			}
		}

		void FixedUpdate()
		{
			if (!Initialized
				|| (TriggeredStart && !Triggered)
				|| GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding
				|| (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation))
			{
				//Used for case: Init then quick disable car (Debug mode)
				wheelColliders[3].brakeTorque = wheelColliders[0].brakeTorque = wheelColliders[1].brakeTorque =
					wheelColliders[2].brakeTorque = brakeTorque;

				return;
			}


			CarPosition = CarRigidbody.position;
			CurrentVelocity = CarRigidbody.velocity.magnitude;
			_currentLocalVelocity = CarTransform.InverseTransformDirection(CarRigidbody.velocity);
			
			CalculateVelocity();

			if (!Crashed)
				CalculateTargetSteeringAngle();
		}

		void OnCollisionEnter(Collision collision)
		{
			// Only layers in crashLayer count as crashes. Higher drag then slows the car until
			// backOnRoad restores 0.1.
			if ((crashLayer.value & (1 << collision.collider.gameObject.layer)) != 0)
			{
				Crashed = true;
				CarRigidbody.drag = 0.5f;
				_lastCrashedTime = GameManager.Instance.ElapsedTime;
			}
		}

		/// <summary>
		/// Detects obstacles in front of the car.
		/// SphereCasts from different points with different depth to find possible obtsacles.
		/// </summary>
		private void DetectObstacles()
		{
			_framesCount++;
			// Casts run on one frame in _framesPerRaycast. With 3, each car casts every third
			// frame.
			if (_framesCount % _framesPerRaycast != 0 || Crashed || !Initialized)
				return;

			var castOrigin = CarPosition + CarTransform.up;
			if (_castType == 0)
				castOrigin += CarTransform.forward * 1.5f;

			var direction = (_steeringPathPosition + CarTransform.up - castOrigin).normalized;
			// The radius shrinks as the aim lines up with the car's forward: 1.5 when straight
			// ahead, capped at 3 when turning.
			var radius = Mathf.Min(3f, Mathf.Lerp(10f, 1.5f, Vector3.Dot(CarTransform.forward, direction)));
			var distance = LookAheadDistance + 2f;

			var hasObstacle = false;

			var objects =
				Physics.SphereCastNonAlloc(castOrigin, radius, direction, _results, distance, crashLayer, QueryTriggerInteraction.Collide);

			//Find rigidbodies closest to the ray
			var closestPointDistance = 100f;

			for (var i = 0; i < objects; i++)
			{
				var possibleRb = _results[i].rigidbody;

				if (possibleRb != CarRigidbody && _results[i].distance < closestPointDistance)
				{
					ObstacleRigidbody = possibleRb;
					ObstaclePosition = _results[i].point;
					closestPointDistance = _results[i].distance;
					ObstacleDetected = true;
					hasObstacle = true;
				}
			}

			if (!hasObstacle)
			{
				ObstacleRigidbody = null;
				ObstacleDetected = false;

				//Rotate
				_castType++;

				if (_castType > 1)
					_castType = 0;
			}
		}

		/// <summary>
		/// Starts the car
		/// </summary>
		public void Init(bool triggered)
		{
			RouteWrapper = GetComponent<RouteWrapperBase>();
			if (RouteWrapper == null)
				return;

			RouteWrapper.lastCrossing = null;
			
			TriggeredStart = triggered;
			Triggered = false;

			Braking = false;
			CurrentSteeringAngle = 0;
			TargetVelocity = 0;

			_decisionsOnCrossRoad.Clear();

			// The list was just cleared, so this loop has nothing to remove.
			for (var i = _decisionsOnCrossRoad.Count - 1; i >= LastDecisionIndex; i--)
			{
				_decisionsOnCrossRoad.RemoveAt(i);
			}

			_timeToNoticeEnd = 1f;
			WaitingOnCrossroad = OnCrossroad = false;
			Crashed = false;
			CarTurnDirection = Direction.None;
			_pathPositionDelta = 0;

			if (TriggeredStart)
				RouteWrapper.SetTriggeredStartEvent();

			RouteWrapper.currentGroupOnPath = 0;

			// Car is placed on the first route point and put to sleep so no leftover velocity
			// carries over.
			CarPosition = CarTransform.position = RouteWrapper.GetCurrentPoint().cachedGlobalPosition;
			CarTransform.eulerAngles = RouteWrapper.GetCurrentPoint().cachedGlobalRotation;
			CarRigidbody.drag = 0.1f;
			CarRigidbody.Sleep();

			ObstacleDetected = false;

			Sign = false;
			SignTime = 0f;

			CheckForSign = true;

			Route.Clear();
			Route.Add(RouteWrapper.GetCurrentPoint());

			CalculateAheadPoint();

			Initialized = true;

			if (_minimapMarker != null)
			{
				_minimapMarker.SetActive(true);
			}
		}

		/// <summary>
		/// Disables car and free its route points
		/// </summary>
		public void DisableCar()
		{
			Initialized = false;
			Crashed = false;

			RouteWrapper.OnDisableVehicle();
			
			WaitingOnCrossroad = OnCrossroad = false;

			if (_minimapMarker != null)
			{
				_minimapMarker.SetActive(false);
			}
		}

		/// <summary>
		/// Rewinds time
		/// </summary>
		public void InitAfterTimeRewind()
		{
			CarPosition = CarTransform.position;

			if (Initialized)
			{
				CalculateAheadPoint();
			}

			_pathPositionDelta = 0;

			CarRigidbody.drag = !Crashed ? 0.1f : 0.5f;
		}

		/// <summary>
		/// Calculates position on path, between first and second points in list
		/// When we near second point, program removes first and goes to the next point.
		/// </summary>
		private void CalculatePositionOnPath()
		{
			_pathPosition = Route[0].cachedGlobalPosition;
			_sqrDistanceFromPath = Vector3.SqrMagnitude(CarPosition - _pathPosition);

			var startDelta = _pathPositionDelta;
			var i = 0;

			if (Route.Count > i + 1)
			{
				//Comparing from from 1 to n-2
				if (Route[i + 1].transitionType == TransitionType.Line)
				{
					var roadDirection = (Route[i + 1].cachedGlobalPosition - Route[i].cachedGlobalPosition).normalized;
					var toCarVector = Route[i].cachedGlobalPosition - CarPosition;
					var lineToPoint = toCarVector - Vector3.Dot(toCarVector, roadDirection) * roadDirection;

					var squaredRadius = Vector3.SqrMagnitude(lineToPoint);

					if (squaredRadius < _sqrDistanceFromPath)
					{
						_sqrDistanceFromPath = squaredRadius;
						_pathPosition = CarPosition + lineToPoint;
						// The delta here is a ratio of squared lengths, not of lengths. A car a
						// quarter of the way along gets 0.0625, so on straight segments the 0.9
						// threshold is reached near 95 % of the segment.
						_pathPositionDelta = i + (_pathPosition - Route[i].cachedGlobalPosition).sqrMagnitude 
								/ (Route[i + 1].cachedGlobalPosition - Route[i].cachedGlobalPosition).sqrMagnitude;
					}
				}
				else
				{
					//Iterating on bezier curve to get position & distance
					if (i > 0)
					{
						//For case when car is on crossroad we should calculate new position for it
						//If we will not do it, there will be some problem when car could stop because it is trying to get to the old position
						startDelta = i;
					}

					// Samples the curve in _calculationStep steps from the last known delta.
					// Starting from the old delta means the car never snaps back to an earlier
					// part of the curve.
					for (var deltaPosition = startDelta; deltaPosition <= i + 1; deltaPosition += _calculationStep)
					{
						var bezierPosition = Vector3.zero;
						switch (Route[i + 1].transitionType)
						{
							case TransitionType.CurveBezier2:
								bezierPosition = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
									Route[i + 1].cachedGlobalPosition, Route[i + 1].curvePoint1, deltaPosition - i);
								break;
							case TransitionType.CurveBezier3:
								bezierPosition = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition,
									Route[i + 1].cachedGlobalPosition, Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
									Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1, deltaPosition - i);
								break;
						}

						var dist = Vector3.SqrMagnitude(CarPosition - bezierPosition);

						if (dist < _sqrDistanceFromPath)
						{
							_sqrDistanceFromPath = dist;
							_pathPosition = bezierPosition;
							_pathPositionDelta = deltaPosition;

							// Stop once the best match has passed the end point, since later
							// samples belong to the next segment.
							if (deltaPosition > 1)
								break;
						}
					}
				}
			}

			// Advancing drops Route[0] and resets the delta. At least three points are needed so
			// the look-ahead still has a segment after removal. With _calculationStep 0.1 the
			// switch happens once the delta reaches 0.9.
			if (_pathPositionDelta >= 1f - _calculationStep && Route.Count >= 3)
			{
				// Leaving a point that starts a new group frees the crossing it belonged to, so
				// other cars are no longer held there.
				if (Route[1].newGroup)
					RouteWrapper.RemoveFromCrossroad(Route[1].crossing);

				Route.RemoveAt(0);
				_pathPositionDelta = 0;
			}

			//Notices the end of the road so the car can be released
			if (TargetVelocity < 0.1f && (Braking == true) && !RouteWrapper.HasNextPoint() && !RouteWrapper.HasNextGroup())
			{
				if (_timeToNoticeEnd <= 0 && (CarBody == null || !CarBody.visible))
				{
					RouteWrapper.NoticeRoadEnd();
				}
				else
				{
					_timeToNoticeEnd -= Time.deltaTime;
				}
			}
		}

		public void GetCrossRoadDirection(List<GroupConnection> list)
		{
			if (RouteWrapper.nextCrossroadDirection!= -1 || list == null || list.Count == 0)
				return;

			//Random decision action order
			if (_decisionsOnCrossRoad.Count <= LastDecisionIndex)
			{
				_decisionsOnCrossRoad.Add(RouteWrapper.GetNextCrossroadDirection(list));
				LastDecisionIndex = _decisionsOnCrossRoad.Count;
			}
			else
			{
				RouteWrapper.nextCrossroadDirection = _decisionsOnCrossRoad[LastDecisionIndex];
				LastDecisionIndex++;
			}

			// Guards against a stored or returned choice that is out of range for this crossroad,
			// for example -1 or an index past the list end, by falling back to the first
			// connection.
			if (list.Count <= RouteWrapper.nextCrossroadDirection || RouteWrapper.nextCrossroadDirection == -1)
			{
				if (list.Count == 0)
					return;

				RouteWrapper.nextCrossroadDirection = 0;
			}

			CarTurnDirection = RouteWrapper.GetCrossroadDirection(list[RouteWrapper.nextCrossroadDirection]
				.group.outgoingSide);
		}

		/// <summary>
		/// Calculates the ahead path point.
		/// Look ahead distance depends on vehicle velocity.
		/// If we are in crossroad and car is to turn left or right - lookahead distance is lower than normal.
		/// </summary>
		private void CalculateAheadPoint()
		{
			if (Route.Count == 0)
			{
				Debug.LogWarning("TRAFFIC: EMPTY ROAD", this);
				return;
			}

			CalculatePositionOnPath();

			// Turning on a crossroad looks only two units past the stop offset, so the steering
			// and stop points stay close through the turn.
			if ((WaitingOnCrossroad || OnCrossroad) && CarTurnDirection != Direction.Straight)
			{
				LookAheadDistance = frontStopOffset + 2;
			}
			else
			{
				// Look-ahead grows linearly with speed. With frontStopOffset 3,
				// maxLookPathDistance 15 and half of MaxVelocity, it is 9.
				LookAheadDistance = Mathf.Lerp(frontStopOffset, maxLookPathDistance, CurrentVelocity / MaxVelocity);
			}

			_currentLookAheadDistance = 0;

			//Distance between two points of the path
			var curveDistance = 0f;

			var i = 0;
			var computeNextPoint = true;

			//Iterating through each point on the path to determine LookAheadPosition & LookAheadDistance.
			while (_currentLookAheadDistance < LookAheadDistance && computeNextPoint)
			{
				//For case when last path point now is the first because found next part, add new path part
				//If we don't have next part - stop
				if (Route.Count == i + 1)
				{
					if (RouteWrapper.HasNextPoint())
					{
						Route.Add(RouteWrapper.GetNextPoint());
					}
					else if ((!Braking && RouteWrapper.HasNextGroup() && RouteWrapper.HasGreenLight()))
					{
						Route.Add(RouteWrapper.GetNextPoint());
					}
					else
					{
						// Once braking, the end point is already set, so it is not reset every
						// frame.
						if (Braking)
							break;

						Braking = true;
						_roadEndPos = Route[Route.Count-1].cachedGlobalPosition;

						if(RouteWrapper.HasNextGroup())
						{
							GetCrossRoadDirection(RouteWrapper.GetNextGroups());

							// Unless stopping at a sign, the first point past the crossroad is
							// added so steering can already aim into the chosen exit.
							if(!Sign)
								Route.Add(RouteWrapper.GetNextPoint());
						}

						break;
					}
				}

				var prevPoint = i != 0 ? Route[i].cachedGlobalPosition : _pathPosition;

				if (Route.Count > 1)
				{
					if (Route[i + 1].transitionType == TransitionType.Line)
					{
						//For the first part use distance from car to the path
						curveDistance = i <= 0
							? Vector3.Distance(prevPoint, Route[i + 1].cachedGlobalPosition)
							: Route[i + 1].transitionLength;

						//If previous distance + current distance is lower than lookAhead we increase distance
						if (_currentLookAheadDistance + curveDistance <= LookAheadDistance)
						{
							_currentLookAheadDistance += curveDistance;
							LookAheadPosition = Route[i + 1].cachedGlobalPosition;
							i++;
						}
						else
						{
							//Calculate distance between object lookAhead position and bezier point
							var segmentFraction = 1f - (_currentLookAheadDistance + curveDistance - LookAheadDistance) / curveDistance;
							LookAheadPosition = Vector3.Lerp(prevPoint, Route[i + 1].cachedGlobalPosition, segmentFraction);
							_currentLookAheadDistance += segmentFraction * curveDistance;
							computeNextPoint = false;
						}
					}
					else
					{
						Vector3 p2;
						if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
						{
							p2 = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
								Route[i + 1].cachedGlobalPosition,
								Route[i + 1].curvePoint1, (i != 0 ? 0 : _pathPositionDelta));
						}
						else
						{
							p2 = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition, 
								Route[i + 1].cachedGlobalPosition,
								Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
								Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1, (i != 0 ? 0 : _pathPositionDelta));
						}

						//Split bezier formula in small parts
						//Sum small parts distance
						for (var deltaPosition = (i != 0 ? 0 : _pathPositionDelta); deltaPosition < 1; deltaPosition += _calculationStep)
						{
							Vector3 p3;
							if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
							{
								p3 = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
									Route[i + 1].cachedGlobalPosition,
									Route[i + 1].curvePoint1,
									deltaPosition + _calculationStep);
							}
							else
							{
								p3 = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition,
									Route[i + 1].cachedGlobalPosition,
									Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
									Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1,
									deltaPosition + _calculationStep);
							}

							curveDistance = Vector3.Distance(p2, p3);
							_currentLookAheadDistance += curveDistance;
							LookAheadPosition = p3;

							p2 = p3;

							if (_currentLookAheadDistance >= LookAheadDistance)
							{
								computeNextPoint = false;
								break;
							}
						}

						i++;
					}
				}
				else
				{
					LookAheadPosition = Route[i].cachedGlobalPosition;
					_currentLookAheadDistance = Vector3.Distance(LookAheadPosition, CarPosition);
				}
			}

			var diff = _pathPosition - CarPosition;
			// Pull the look-ahead point back toward the path when the car has drifted more than
			// half a unit and is looking far enough ahead. The shift scales with pathCorrection.
			if (diff.magnitude > 0.5f && _currentLookAheadDistance > (maxLookPathDistance - frontStopOffset) / 2f)
				LookAheadPosition += pathCorrection * diff;
		}

		/// <summary>
		/// Calculates the steering path point.
		/// Steering distance is limited by max steering path distance and look ahead distance.
		/// </summary>
		private void GetSteeringPoint()
		{
			var currentDistance = 0f;
			var maxDistance = Mathf.Min(maxSteeringPathDistance, LookAheadDistance);
			var computeNextPoint = true;
			var i = 0;
			var prevPoint = Vector3.zero;
			var distanceToLastPoint = 0f;

			//Iterating through each point on the path to determine steering position & distance.
			while (true)
			{
				//For case when last path point now is the first because found next part, add new path part
				//If we don't have next part - stop
				if (i >= Route.Count - 1 || !computeNextPoint)
				{
					return;
				}

				prevPoint = i != 0 ? Route[i].cachedGlobalPosition : _pathPosition;

				if (Route[i + 1].transitionType == TransitionType.Line)
				{
					//For the first part use distance from car to the path
					distanceToLastPoint = Vector3.Distance(prevPoint, Route[i + 1].cachedGlobalPosition);

					//If previous distance + current distance is lower than lookAhead we increase distance
					if (currentDistance + distanceToLastPoint <= maxDistance)
					{
						currentDistance += distanceToLastPoint;
						_steeringPathPosition = Route[i + 1].cachedGlobalPosition;
						i++;
					}
					else
					{
						//Calculate distance between object lookAhead position and bezier point
						break;
					}
				}
				else
				{
					Vector3 p2;
					if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
					{
						p2 = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
							Route[i + 1].cachedGlobalPosition,
							Route[i + 1].curvePoint1, (i != 0 ? 0 : _pathPositionDelta));
					}
					else
					{
						p2 = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition, 
							Route[i + 1].cachedGlobalPosition,
							Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
							Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1, (i != 0 ? 0 : _pathPositionDelta));
					}

					//Split bezier formula in small parts
					//Sum small parts distance
					for (var deltaPosition = (i != 0 ? 0 : _pathPositionDelta); deltaPosition < 1; deltaPosition += _calculationStep)
					{
						Vector3 p3;
						if (Route[i + 1].transitionType == TransitionType.CurveBezier2)
						{
							p3 = TrafficUtils.Bezier2(Route[i].cachedGlobalPosition,
								Route[i + 1].cachedGlobalPosition,
								Route[i + 1].curvePoint1,
								deltaPosition + _calculationStep);
						}
						else
						{
							p3 = TrafficUtils.Bezier3(Route[i].cachedGlobalPosition,
								Route[i + 1].cachedGlobalPosition,
								Route[i].cachedGlobalPosition + Route[i + 1].curvePoint2,
								Route[i + 1].cachedGlobalPosition + Route[i + 1].curvePoint1,
								deltaPosition + _calculationStep);
						}

						distanceToLastPoint = Vector3.Distance(p2, p3);
						currentDistance += distanceToLastPoint;
						_steeringPathPosition = p3;

						p2 = p3;

						if (currentDistance >= maxDistance)
						{
							computeNextPoint = false;
							break;
						}
					}

					i++;
				}
			}

			//Calculate distance between object lookAhead position and bezier point
			var segmentFraction = 1f - (currentDistance + distanceToLastPoint - maxDistance) / (distanceToLastPoint);
			_steeringPathPosition = Vector3.Lerp(prevPoint, Route[i + 1].cachedGlobalPosition, segmentFraction);
			currentDistance += segmentFraction * distanceToLastPoint;
		}

		private void CalculateVelocity()
		{
			var distanceToClosestObstacle = 100f; //Infinity

			if (Crashed)
			{
				TargetVelocity = 0f;
				// A crashed car releases all brakes and lets the rigidbody drag slow it.
				wheelColliders[3].brakeTorque = wheelColliders[0].brakeTorque = wheelColliders[1].brakeTorque =
					wheelColliders[2].brakeTorque = 0f;
			}
			else
			{
				//Detect distance between obstacle and car
				if (ObstacleDetected)
				{
					//Calculate distance from first wheel to car rigidbody which stuck into ObstacleRigidbody with wheel position offset
					distanceToClosestObstacle =
						Vector3.Distance(CarPosition, ObstaclePosition) - frontStopOffset;
				}

				//When waiting on the road turn only to his direction
				if (Braking)
					distanceToClosestObstacle = Mathf.Min(distanceToClosestObstacle,
						Vector3.Distance(CarPosition, _roadEndPos) - frontStopOffset);

				//Too close to collision movement radius, we should slow down car or stop it
				if (distanceToClosestObstacle < LookAheadDistance)
				{
					// Gap kept before moving again is 6 when the obstacle is the player's car,
					// otherwise 3.
					_startMoveDistance = GameManager.Instance.Vehicle.Rigidbody == ObstacleRigidbody ? 6 : 3;
					if (ObstacleRigidbody != null)
					{
						//Match traffic car = obstacle velocity (ParallelSpeeding)
						TargetVelocity = distanceToClosestObstacle > _startMoveDistance ? ObstacleRigidbody.velocity.magnitude : 0;
					}
					else
					{
						TargetVelocity = (Braking && distanceToClosestObstacle > _startMoveDistance) ? 1 : 0;
					}
				}
				else
				{
					var dot = Vector3.Dot(CarTransform.forward, (LookAheadPosition - CarPosition).normalized);
					// Curves ahead or a sharp heading change cap speed at 9. Zero obstacle
					// distance makes the braking curve trigger braking whenever speed is above
					// target.
					if (Route.Count > 1 && Route[1].transitionType != TransitionType.Line ||
					    Route.Count > 2 && Route[2].transitionType != TransitionType.Line || dot < 0.6f)
					{
						TargetVelocity = 9;
						distanceToClosestObstacle = 0;
					}
					else
					{
						TargetVelocity = MaxVelocity;
					}
				}

				//Limit velocity by max allowed speed of the current traffic group
				if (Route.Count > 0)
				{
					// The group speed limit is converted by unitToKm, so it caps every case above,
					// including following another car.
					TargetVelocity = Mathf.Min(TargetVelocity,
						TrafficManager.Instance.trafficGroups[Route[0].groupId].maxAllowedSpeed /
						GameManager.Instance.unitToKm);
				}
			}

			//Car should blow its horn if player is in front of it
			//Car could blow horn if player near and doing this not often
			if (!Braking && !Crashed && ObstacleDetected && HornAudioSource != null && ObstacleRigidbody != null &&
			    GameManager.Instance.Vehicle.Rigidbody == ObstacleRigidbody &&
			    distanceToClosestObstacle < stopDistance &&
			    Vector3.Dot(CarTransform.forward, GameManager.Instance.Vehicle.transform.forward) < 0.7f &&
			    _lastHornTime + timeBetweenHorn < GameManager.Instance.ElapsedTime)
			{
				var hornRoll = Random.Range(0, 100);
				if (hornRoll > 50 && !HornAudioSource.isPlaying)
				{
					HornAudioSource.Play();
					_lastHornTime = GameManager.Instance.ElapsedTime;
				}

				var rndBlinkChance = Random.Range(0, 100);
				if (rndBlinkChance > 50)
				{
					CarBlink = true;
					_lastHornTime = GameManager.Instance.ElapsedTime;
				}
			}



			//For motorTorque
			var motorTorque = this.motorTorque;

			//For brakeTorque
			var brakeTorque = this.brakeTorque;

			// Brake only when both over target and over the braking-curve speed for the remaining
			// distance, which lets small overspeed coast down.
			wheelBraking = CurrentVelocity > TargetVelocity && CurrentVelocity >= brakingCurve.Evaluate(distanceToClosestObstacle);

			// On an uphill segment, a stopped or rolling-back car with zero target holds its
			// brakes so it does not roll down.
			if (Route.Count > 1 && Route[1].cachedGlobalPosition.y - Route[0].cachedGlobalPosition.y > 0.1f
				&& _currentLocalVelocity.z <= 0 && TargetVelocity == 0)
			{
				wheelBraking = true;
			}
			
			// On steep climbs the rear wheels also drive, at half torque, and brakes are 1.5 times
			// stronger.
			if (Route.Count > 1 && Route[1].cachedGlobalPosition.y - Route[0].cachedGlobalPosition.y > 0.5f && !wheelBraking)
			{
				brakeTorque *= 1.5f;
				motorTorque *= 0.5f;
				wheelColliders[3].motorTorque = wheelColliders[2].motorTorque = CurrentVelocity < TargetVelocity ? motorTorque : 0;
			}
			else
			{
				wheelColliders[3].motorTorque = wheelColliders[2].motorTorque = 0;
			}

			wheelColliders[1].motorTorque = wheelColliders[0].motorTorque = CurrentVelocity < TargetVelocity && !wheelBraking ? motorTorque : 0;
			wheelColliders[3].brakeTorque = wheelColliders[2].brakeTorque = wheelColliders[1].brakeTorque =
				wheelColliders[0].brakeTorque = wheelBraking ? brakeTorque : 0;
		}

		private float _targetSteeringAngle;
		private Vector3 _steeringPathPosition;
		private float _currentLookAheadDistance;
		public Vector3 _currentLocalVelocity;
		
		private void CalculateTargetSteeringAngle()
		{
			_flatSteringPathPoint = _steeringPathPosition;
			_flatSteringPathPoint.y = CarPosition.y;
			var carToPathDirection = (_flatSteringPathPoint - CarPosition).normalized;

			var carForwardNoY = CarTransform.forward;
			carForwardNoY.y = 0;

			var angle = Vector3.Angle(carForwardNoY, carToPathDirection);
			var direction = Vector3.Cross(carForwardNoY, carToPathDirection);

			// The sign of the cross product's y gives the turn side: positive steers right,
			// negative steers left.
			_targetSteeringAngle = angle * Mathf.Sign(direction.y);
			// Smoothing over 0.15 s avoids steering jumps when the steering point moves to a new
			// segment.
			CurrentSteeringAngle = Mathf.SmoothDamp(CurrentSteeringAngle, _targetSteeringAngle, ref _smoothAngle, 0.15f);

			if (wheelColliders.Count >= 4)
				wheelColliders[1].steerAngle = wheelColliders[0].steerAngle = CurrentSteeringAngle;
		}

		public void NotifyIsGreenLight()
		{
			Braking = false;
		}
	
		private float _smoothAngle;
		private Vector3 _flatSteringPathPoint;
	}
}
