/*
 * Runs a four-sided intersection with timed traffic lights and decides when AI traffic cars may
 * enter it. Awake caches each side's light renderers, and Start builds per-side, per-lane lists of
 * waiting cars and of cars inside the crossing. Each frame Update advances a light cycle that
 * alternates the bottom/top pair with the right/left pair, then releases queued cars when their
 * green begins. Cars ask IsCrossroadFree before entering and are either admitted or queued, and
 * they call RemoveCarFromCrossRoad or RemoveCarFromWaiting when they leave. Admission in CanDrive
 * checks whether the target outgoing group is free, then applies turn-specific yielding rules
 * against the other sides.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// The collider is required because Awake scales its size; GetComponent would return null
	/// without it.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	public class TrafficCrossing : MonoBehaviour
	{
		/// <summary>
		/// Stored as ints in lightsStates. YellowAndRed lights both the red and yellow renderers
		/// and marks the pair that is about to turn green.
		/// </summary>
		public enum LightState {
			Red,
			Green,
			Yellow,
			YellowAndRed
		}

		[HideInInspector]
		public Transform bottomLights;
		[HideInInspector]
		public Transform rightLights;
		[HideInInspector]
		public Transform topLights;
		[HideInInspector]
		public Transform leftLights;

		/// <summary>
		/// When set, every side starts Green, the light objects are hidden, and the turn checks
		/// also yield to cars queued on the right-hand side.
		/// </summary>
		[HideInInspector]
		public bool allwaysGreen;

		/// <summary>
		/// Outer index is the side in CacheLights call order (bottom, right, top, left); inner
		/// lists hold that side's lamp renderers.
		/// </summary>
		private List<List<Renderer>> _redLights = new List<List<Renderer>>();
		private List<List<Renderer>> _yellowLights = new List<List<Renderer>>();
		private List<List<Renderer>> _greenLights = new List<List<Renderer>>();
		
		public Color gizmoColor;

		[Space]
		public Vector2 connectionRange = new Vector2(10, 10);
		public float curvePointMultipler = 1;
		public bool allowGPSPathTurnAround;
		public PavementConnectionType pavementConnectionType;

		/// <summary>
		/// One entry per side, indexed by (int)CrossroadSide; Start appends the four entries.
		/// </summary>
		[HideInInspector]
		public List<int> lightsStates = new List<int>();

		[HideInInspector]
		public List<TrafficLineGroup> leftSideIncomming = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficLineGroup> rightSideIncomming = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficLineGroup> topSideIncomming = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficLineGroup> bottomSideIncomming = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficLineGroup> leftSideOutgoing = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficLineGroup> rightSideOutgoing = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficLineGroup> topSideOutgoing = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficLineGroup> bottomSideOutgoing = new List<TrafficLineGroup>();

		[HideInInspector]
		public List<TrafficPoint> outgoingPoints = new List<TrafficPoint>();

		/// <summary>
		/// Four slots, one per side; nothing in this class reads them.
		/// </summary>
		[HideInInspector]
		public TrafficLineGroup [] pavementConnections = new TrafficLineGroup[4];
		/// <summary>
		/// Indexed [side][lane]; lane j matches position j in the sorted IncommingGroups(side).
		/// Each list keeps waiting cars in queue order, front first.
		/// </summary>
		private System.Collections.Generic.List<TrafficCarBehaviour>[][] carQueue;
		/// <summary>
		/// Same [side][lane] shape as carQueue. Holds cars admitted into the intersection that have
		/// not yet called RemoveCarFromCrossRoad.
		/// </summary>
		private System.Collections.Generic.List<TrafficCarBehaviour>[][] carsOnCrossroad;

		/// <summary>
		/// A whole number from 0 to 4 added to elapsed time, so crossings do not all switch
		/// together.
		/// </summary>
		private int _timeOffset;
		private Vector3 _crossingPosition;

		/// <summary>
		/// Also true when the player vehicle is more than sqrt(4000), about 63.2 units, away.
		/// Update then stops cycling the lights, and IsCrossroadFree treats every side as green.
		/// </summary>
		public bool AllwaysGreen => allwaysGreen || GameManager.Instance != null && GameManager.Instance.Vehicle !=null && Vector3.SqrMagnitude(_crossingPosition - GameManager.Instance.Vehicle.transform.position) > 4000;
		
		/// <summary>
		/// Right-on-red checks run once every this many frames. Awake randomizes _framesCount so
		/// crossings run these checks on different frames.
		/// </summary>
		private int _framesDelay = 3;
		private int _framesCount = 0;
		
		private void Awake()
		{
			// Random.Range with int arguments excludes the upper bound, so the result is 0 to 4.
			_timeOffset = Random.Range(0, 5);
			_framesCount = Random.Range(0, _framesDelay);
			_crossingPosition = transform.position;
			CacheLights(bottomLights);
			CacheLights(rightLights);
			CacheLights(topLights);
			CacheLights(leftLights);

			var boxCollider = GetComponent<BoxCollider>();
			// Shrinks the trigger volume to 65% on every axis.
			boxCollider.size *= 0.65f;

			// Checks the serialized field, not the distance-based property, so lights are hidden
			// only on permanently uncontrolled crossings.
			if (allwaysGreen)
			{
				if (bottomLights != null)
				{
					bottomLights.gameObject.SetActive(false);
				}

				if (rightLights != null)
				{
					rightLights.gameObject.SetActive(false);
				}

				if (topLights != null)
				{
					topLights.gameObject.SetActive(false);
				}

				if (leftLights != null)
				{
					leftLights.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Collects the lamp renderers under one side's light object, sorting them by child name:
		/// GREEN, ORANGE (treated as yellow) and RED.
		/// </summary>
		private void CacheLights(Transform light)
		{
			// Lists are added before the null check, so a missing side still takes its index and
			// later sides stay aligned with lightsStates.
			_redLights.Add(new List<Renderer>());
			_yellowLights.Add(new List<Renderer>());
			_greenLights.Add(new List<Renderer>());
			
			if (light == null)
			{
				return;
			}
			
			// The true argument includes inactive children, so lamps that are currently switched
			// off are cached as well.
			var renderers = light.GetComponentsInChildren<Renderer>(true);

			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i].gameObject.name == "GREEN") {
					_greenLights[_greenLights.Count-1].Add(renderers[i]);
				} else if (renderers[i].gameObject.name == "ORANGE") {
					_yellowLights[_yellowLights.Count - 1].Add(renderers[i]);
				}
				else if (renderers[i].gameObject.name == "RED") {
					_redLights[_redLights.Count-1].Add(renderers[i]);
				}
			}
		}

		void Start() {
			// Nulls are removed before the queue arrays are sized, so a lane index always maps to
			// a real group.
			leftSideIncomming.RemoveAll(g => g == null);
			rightSideIncomming.RemoveAll(g => g == null);
			topSideIncomming.RemoveAll(g => g == null);
			bottomSideIncomming.RemoveAll(g => g == null);

			// Sorting by groupType fixes the lane order that the turn rules compare against
			// groupType.
			leftSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));
			rightSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));
			topSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));
			bottomSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));

			// Jagged arrays: each side gets as many lanes as it has incoming groups, and a side
			// with none gets a zero-length array.
			carQueue = new List<TrafficCarBehaviour>[4][];
			carsOnCrossroad = new List<TrafficCarBehaviour>[4][];

			for (int i = 0; i < 4; i++)
			{
				// UpdateLightObjects is not called here, so the lamps keep their scene state until
				// the first phase change.
				lightsStates.Add(allwaysGreen ? (int)LightState.Green : (int)LightState.Red);

				CrossroadSide side = (CrossroadSide)i;

				carQueue[i] = new List<TrafficCarBehaviour>[IncommingGroups(side).Count];
				carsOnCrossroad[i] = new List<TrafficCarBehaviour>[IncommingGroups(side).Count];

				for (int j = 0; j < IncommingGroups(side).Count; j++)
				{
					carQueue[i][j] = new List<TrafficCarBehaviour>();
					carsOnCrossroad[i][j] = new List<TrafficCarBehaviour>();
				}
			}
			
			

			// A rewind ending in Recording rebuilds the queues, and loading a vehicle empties
			// them.
			if (GameStateRecorder.Instance != null)
			{
				GameStateRecorder.Instance.StateChanged += OnStopRewind;
			}

			if (GameManager.Instance != null)
			{
				GameManager.Instance.VehicleLoaded += Clear;
			}
		}

		/// <summary>
		/// Any value other than Left, Right or Top maps to the bottom list.
		/// </summary>
		public List<TrafficLineGroup> IncommingGroups(CrossroadSide side)
		{
			switch (side)
			{
				case CrossroadSide.Left:
					return leftSideIncomming;
				case CrossroadSide.Right:
					return rightSideIncomming;
				case CrossroadSide.Top:
					return topSideIncomming;
				default:
					return bottomSideIncomming;
			}
		}
		public List<TrafficLineGroup> OutgoingGroups(CrossroadSide side)
		{
			switch (side)
			{
				case CrossroadSide.Left:
					return leftSideOutgoing;
				case CrossroadSide.Right:
					return rightSideOutgoing;
				case CrossroadSide.Top:
					return topSideOutgoing;
				default:
					return bottomSideOutgoing;
			}
		}

		/// <summary>
		/// The last light phase applied: 0 = YellowAndRed, 1 = Yellow, 2 = Green, -1 = none.
		/// Resetting it to -1 makes the next update reapply the current phase.
		/// </summary>
		private int _currentMode = -1;

		/// <summary>
		/// Empties every lane list but leaves the cars' own OnCrossroad and WaitingOnCrossroad
		/// flags as they are.
		/// </summary>
		private void Clear()
		{

			for (int i = 0; i < 4; i++)
			{
				CrossroadSide side = (CrossroadSide)i;

				for (int j = 0; j < IncommingGroups(side).Count; j++)
				{
					 carQueue[i][j].Clear();
					carsOnCrossroad[i][j].Clear();
				}
			}
			_currentMode = -1;
		}

		/// <summary>
		/// Runs only once the recorder enters Recording. It rebuilds the lane lists from the live
		/// cars whose RouteWrapper.lastCrossing is this crossing.
		/// </summary>
		private void OnStopRewind(GameStateRecorder.RecorderState state) {
			if (state != GameStateRecorder.RecorderState.Recording) {
				return;
			}			

			Clear();

			var cars = TrafficManager.Instance.activeTrafficCars;

			for (int i = 0; i < cars.Count; i++)
			{
				if (cars[i].Route.Count == 0 || cars[i].RouteWrapper.lastCrossing != this)
				{
					continue;
				}
				
				// The car's lane comes from the first group on its route, looked up by groupId in
				// the manager's table.
				var group = TrafficManager.Instance.trafficGroups[cars[i].Route[0].groupId];

				var index = IncommingGroups(group.incomingSide).IndexOf(group);

				// Cars flagged OnCrossroad take priority over the waiting flag. Cars with neither
				// flag are left out of both lists.
				if (index != -1 && group != null)
				{
					if (cars[i].OnCrossroad)
					{
						carsOnCrossroad[(int)group.incomingSide][index].Add(cars[i]);
						cars[i].WaitingOnCrossroad = false;
					}
					else if (cars[i].WaitingOnCrossroad)
					{
						carQueue[(int)group.incomingSide][index].Add(cars[i]);
					}
				}
			}

			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < carQueue[i].Length; j++)
				{
					// Sorts each queue by distance to the crossing, nearest first, so the front of
					// the queue is the car closest to the intersection.
					carQueue[i][j].Sort((p, q) => Vector3.Distance(p.CarPosition, transform.position).CompareTo(Vector3.Distance(q.CarPosition, transform.position)));
				}
			}
			_currentMode = -1;
		}

		/// <summary>
		/// Returns a display color for side id. Any id past the list, including before Start fills
		/// it, reads as green.
		/// </summary>
		public Color GetLightColor(int id) {
			if (lightsStates == null || lightsStates.Count <= id) {
				return Color.green;
			}
			
			switch (lightsStates[id])
			{
				case (int)LightState.Red:
					return Color.red;
				case (int)LightState.Green:
					return new Color(0f,0.7f,0f);
				case (int)LightState.Yellow:
					return Color.yellow;
				case (int)LightState.YellowAndRed:
					return Color.red;
				default:
					return Color.magenta;
			}
		}

		void Update()
		{
			if (AllwaysGreen == false) {
				UpdateCrossing();
			}
		}

		private bool _evenSidesActive = true;
		private bool _notify;
		/// <summary>
		/// Worked example: cycle 20, green 12, yellow 3, offset 2. At elapsed 30, 32 % 20 = 12 is
		/// not over 12, so the phase is Green, and cycle index 1 is odd, so Right/Left go green. At
		/// elapsed 34, 36 % 20 = 16 is over 15, which gives YellowAndRed on Bottom/Top; that pair
		/// gets green at elapsed 38, when cycle index 2 is even.
		/// </summary>
		private void UpdateCrossing() {

			if (AllwaysGreen) {
				return;				
			}

			var cycleTime = (GameManager.Instance.ElapsedTime + _timeOffset) %
			                TrafficManager.Instance.TotalLightsTimeCycle;


			// Phases are checked from latest to earliest. Each phase body runs only on the first
			// frame of that phase, because of _currentMode.
			if (cycleTime > TrafficManager.Instance.greenLightTime + TrafficManager.Instance.yellowLightTime) {
				if (_currentMode != 0)
				{
					_currentMode = 0;
					_evenSidesActive = ((int)((GameManager.Instance.ElapsedTime + _timeOffset) /
					                          TrafficManager.Instance.TotalLightsTimeCycle)) % 2 == 0;
					_notify = true;

					SetLightStates(!_evenSidesActive, LightState.YellowAndRed);
				}
			} else if (cycleTime > TrafficManager.Instance.greenLightTime) {
				if (_currentMode != 1)
				{
					_currentMode = 1;
					_evenSidesActive = ((int)((GameManager.Instance.ElapsedTime + _timeOffset) /
					                          TrafficManager.Instance.TotalLightsTimeCycle)) % 2 == 0;
					_notify = true;

					SetLightStates(_evenSidesActive, LightState.Yellow);
				}
			} else {
				if (_currentMode != 2)
				{
					_currentMode = 2;
					_evenSidesActive = ((int)((GameManager.Instance.ElapsedTime + _timeOffset) / TrafficManager.Instance.TotalLightsTimeCycle)) % 2 == 0;

					SetLightStates(_evenSidesActive, LightState.Green);

					// Queued cars are released only when a yellow phase set _notify since the last
					// green. A green reached straight after Clear or a rewind therefore releases
					// nobody here.
					if (_notify && GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Rewinding)
					{
						CrossroadSide side = _evenSidesActive ? CrossroadSide.Bottom : CrossroadSide.Right;
						NotifyWaitingCars(side);
						NotifyWaitingCars(_evenSidesActive ? CrossroadSide.Top : CrossroadSide.Left);
					}
					
					_notify = false;
				}
			}

			// The frame counter and right-on-red checks pause during rewind.
			if (GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Rewinding)
			{
				_framesCount++;

				// Right turns on red are tried on the pair that is not active, which is the pair
				// SetLightStates made red or red-plus-yellow.
				if (TrafficManager.Instance.allowsGoRightOnRed && _framesCount % _framesDelay == 0)
				{
					NotifyWaitingCarsGoRight(_evenSidesActive ? CrossroadSide.Right : CrossroadSide.Bottom);
					NotifyWaitingCarsGoRight(_evenSidesActive ? CrossroadSide.Left : CrossroadSide.Top);
				}
			}
		}

		/// <summary>
		/// The active pair (Bottom/Top when evenSidesActive is true) gets color, and the other pair
		/// gets Red.
		/// </summary>
		private void SetLightStates(bool evenSidesActive, LightState color) {
			lightsStates[(int)CrossroadSide.Bottom] = evenSidesActive ? (int)color : (int)LightState.Red;
			lightsStates[(int)CrossroadSide.Top] = evenSidesActive ? (int)color : (int)LightState.Red;

			lightsStates[(int)CrossroadSide.Right] = !evenSidesActive ? (int)color : (int)LightState.Red;
			lightsStates[(int)CrossroadSide.Left] = !evenSidesActive ? (int)color : (int)LightState.Red;

			UpdateLightObjects();
		}

		/// <summary>
		/// Pairs lightsStates[i] with the renderer lists at index i, so the CacheLights order has
		/// to match the numeric order of CrossroadSide.
		/// </summary>
		private void UpdateLightObjects() {
			for (int i = 0; i < lightsStates.Count; i++)
			{
				var state = (LightState)lightsStates[i];

				if (_redLights.Count > i) {
					bool v = state == LightState.Red || state == LightState.YellowAndRed;
					for (int j = 0; j < _redLights[i].Count; j++) {
						_redLights[i][j].enabled = v;
					}
				}

				if (_greenLights.Count > i){
					bool v = state == LightState.Green;
					for (int j = 0; j < _greenLights[i].Count; j++)
					{
						_greenLights[i][j].enabled = v;
					}
				}

				if (_yellowLights.Count > i){
					bool v = state == LightState.Yellow || state == LightState.YellowAndRed;
					for (int j = 0; j < _yellowLights[i].Count; j++)
					{
						_yellowLights[i][j].enabled = v;
					}
				}
			}
		}

		/// <summary>
		/// Called by an approaching car. It returns true and registers the car as inside the
		/// crossing, or returns false and queues it. A group that is not among this crossing's
		/// incoming groups returns false without queuing.
		/// </summary>
		public bool IsCrossroadFree(TrafficLineGroup group, TrafficCarBehaviour car) {
			if (IncommingGroups(group.incomingSide).Contains(group))
			{
				int line = IncommingGroups(group.incomingSide).IndexOf(group);

				// Uses the property, so distant crossings treat every side as green whatever the
				// lamps show.
				bool isGreenLine = AllwaysGreen || lightsStates[(int)group.incomingSide] == (int)LightState.Green;

				// A car already in the lane queue is always refused here and has to wait to be
				// released by NotifyWaitingCars or NotifyWaitingCarsGoRight. register=true makes
				// the outgoing check use the car's next group.
				bool canDo = isGreenLine && !carQueue[(int)group.incomingSide][line].Contains(car) &&
				             carQueue[(int)group.incomingSide][line].IndexOf(car) < 1 &&
				             CanDrive(car, line, group.incomingSide, true);

				if (!canDo)
				{
					AddCarToQueue(car, line, group.incomingSide);
				}
				else
				{
					AddCarToCrossRoad(car, line, group.incomingSide);
				}

				return canDo;
			}

			return false;
		}

		/// <summary>
		/// Does nothing if the car is already listed in either the queue or the crossing list for
		/// that lane.
		/// </summary>
		private void AddCarToQueue(TrafficCarBehaviour car, int line, CrossroadSide side)
		{
			if (carsOnCrossroad[(int)side][line].Contains(car) == false && carQueue[(int)side][line].Contains(car) == false)
			{
				carQueue[(int)side][line].Add(car);
				car.WaitingOnCrossroad = true;
				car.OnCrossroad = false;
			}
		}

		/// <summary>
		/// Does not remove the car from its queue; each caller does that itself.
		/// </summary>
		private void AddCarToCrossRoad(TrafficCarBehaviour car, int line, CrossroadSide side)
		{
			if (carsOnCrossroad[(int)side][line].Contains(car) == false)
			{
				carsOnCrossroad[(int)side][line].Add(car);
				car.OnCrossroad = true;
				car.WaitingOnCrossroad = false;
			}
		}

		/// <summary>
		/// Releases queued cars on a green side, from the highest lane index down and front to back
		/// within a lane. It stops a lane at the first car that cannot go, so cars never overtake
		/// within a lane.
		/// </summary>
		public void NotifyWaitingCars(CrossroadSide side)
		{
			List<TrafficCarBehaviour>[] incommingLines = carQueue[(int)side];

			for (int i = IncommingGroups(side).Count - 1; i >= 0; i--)
			{
				List<TrafficCarBehaviour> waitingCarsInLine = incommingLines[i];
				for (int j = 0; j < waitingCarsInLine.Count; j++)
				{
					if (lightsStates[(int)side] != (int)LightState.Green)
					{
						break;
					}

					if (!CanDrive(waitingCarsInLine[j], i, side))
					{
						break;
					}

					AddCarToCrossRoad(waitingCarsInLine[j], i, side);
					waitingCarsInLine[j].NotifyIsGreenLight();
				}

				// Admitted cars are removed from the queue after the loop rather than during it,
				// so the index j stays valid while iterating.
				for (int j = 0; j < carsOnCrossroad[(int)side][i].Count; j++)
				{
					waitingCarsInLine.Remove(carsOnCrossroad[(int)side][i][j]);
					carsOnCrossroad[(int)side][i][j].WaitingOnCrossroad = false;
				}
			}
		}
		
		/// <summary>
		/// For each lane on a red side, lets only the front car through, and only if it turns right
		/// and passes CanDrive.
		/// </summary>
		public void NotifyWaitingCarsGoRight(CrossroadSide side)
		{
			List<TrafficCarBehaviour>[] incommingLines = carQueue[(int)side];

			for (int i = IncommingGroups(side).Count - 1; i >= 0; i--)
			{
				
				List<TrafficCarBehaviour> waitingCarsInLine = incommingLines[i];

				if (waitingCarsInLine.Count == 0)
				{
					continue;
				}
				
				var car = waitingCarsInLine[0];

				if (lightsStates[(int)side] == (int)LightState.Red && car.CarTurnDirection == Direction.Right && CanDrive(car, i, side)) {
					AddCarToCrossRoad(car, i, side);
					car.NotifyIsGreenLight();
					car.WaitingOnCrossroad = false;
					waitingCarsInLine.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Frees the car's slot and then re-runs NotifyWaitingCars for every green side, because
		/// the freed space can unblock queued cars.
		/// </summary>
		public void RemoveCarFromCrossRoad(TrafficCarBehaviour car)
		{
			if (car.OnCrossroad == false)
			{
				return;
			}

			for (int i = 0; i < 4; i++)
			{
				var sideLines = carsOnCrossroad[i];

				for (int j = 0; j < sideLines.Length; j++)
				{
					if (sideLines[j].Remove(car))
					{
						car.OnCrossroad = false;

						for (int k = 0; k < 4; k++)
						{
							if (lightsStates[k] == (int)LightState.Green)
							{
								NotifyWaitingCars((CrossroadSide)k);
							}
						}

						return;
					}
				}
			}
		}

		/// <summary>
		/// Removes the car from the first lane queue that contains it. Does nothing if its waiting
		/// flag is already false.
		/// </summary>
		public void RemoveCarFromWaiting(TrafficCarBehaviour car)
		{
			if (car.WaitingOnCrossroad == false)
			{
				return;
			}
			
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < carQueue[i].Length; j++)
				{
					if (carQueue[i][j].Remove(car))
					{
						car.WaitingOnCrossroad = false;

						return;
					}
				}
			}
		}

		/// <summary>
		/// A car already admitted in this lane always passes. Otherwise the outgoing group must be
		/// free, and then the rule for the car's turn decides. A direction other than Left, Right
		/// or Straight passes.
		/// </summary>
		private bool CanDrive(TrafficCarBehaviour car, int line, CrossroadSide side , bool register = false)
		{
			if (car.OnCrossroad && carsOnCrossroad[(int)side][line].Contains(car)) {
				return true;
			}

			if (CheckIfOutgointGroupIsFree(car, line, side, register) == false) {
				return false;
			}

			// Example: for side 0, the opposite side is 2, the side called right is 1 and the side
			// called left is 3.
			int intAnotherSide = ((int)side + 2) % 4;
			int intRightSide = ((int)side + 1) % 4;
			int intLeftSide = ((int)side + 3) % 4;

			switch (car.CarTurnDirection) {
				case Direction.Left:
					return WhileTurningLeft(car, line, side, intAnotherSide, intLeftSide, intRightSide);
				case Direction.Right:
					return WhileTurningRight(car, line, side, intAnotherSide, intLeftSide, intRightSide);
				case Direction.Straight:
					return WhileTurningStraight(car, line, side, intAnotherSide, intLeftSide, intRightSide);
			}

			return true;
		}
		
		private bool CheckIfOutgointGroupIsFree(TrafficCarBehaviour car, int line, CrossroadSide side, bool register) {
			// register true (from IsCrossroadFree) checks the group the car enters next. Re-checks
			// of queued cars use its current group instead.
			TrafficLineGroup targetGroup = null;

			// Get target group
			targetGroup = register ?((RouteWrapperTraffic_v2)car.RouteWrapper).GetNextGroup() : ((RouteWrapperTraffic_v2)car.RouteWrapper).GetCurrentGroup();

			for (int i = 0; i < 4 /* sides */; i++) {
				List<TrafficCarBehaviour>[] sideLine = carsOnCrossroad[i];

				int count = 0;

				// each line on side
				for (int j = 0; j < sideLine.Length; j++) {

					// The car's own lane is skipped, so cars in the same lane are never blocked by
					// each other here.
					if (i == (int)side && line == j) {
						count++;
						if (count >= 2) {
							return false;
						}

						continue;
					}
					
					List<TrafficCarBehaviour> listOnLine = sideLine[j];

					// Any admitted car in another lane whose current group equals the target group
					// blocks entry.
					for (int k = 0; k < listOnLine.Count; k++) {
						TrafficLineGroup otherCarGroup = ((RouteWrapperTraffic_v2)listOnLine[k].RouteWrapper).GetCurrentGroup();
						if (otherCarGroup != null && otherCarGroup == targetGroup) {
							return false;
						}
					}
				}

			}

			// WaitingFor is cleared here; the turn checks that follow set it again if another car
			// blocks.
			car.WaitingFor = null;

			return true;
		}

		#region While turning directions

		/// <summary>
		/// Each check stops at the first blocking car and stores it in WaitingFor.
		/// </summary>
		private bool WhileTurningStraight(TrafficCarBehaviour car, int line, CrossroadSide side, int intAnother, int intLeft, int intRight)
		{
			int incomingType = IncommingGroups(side)[line].groupType;

			// while turning straight
			// check right side
			for (int i = 0; i < carsOnCrossroad[intRight].Length; i++)
			{
				// Any car inside the crossing from the right-hand side blocks going straight.
				if (carsOnCrossroad[intRight][i].Count > 0)
				{
					car.WaitingFor = carsOnCrossroad[intRight][i][0];
					return false;
				}
			}

			// On uncontrolled crossings, the head of any right-hand queue also has priority unless
			// it is turning left.
			if (allwaysGreen) {
				for (int i = 0; i < carQueue[intRight].Length; i++) {
					if (carQueue[intRight][i].Count > 0 && carQueue[intRight][i][0].CarTurnDirection != Direction.Left) {
						car.WaitingFor = carQueue[intRight][i][0];
						return false;
					}
				}
			}
			
			// check another side
			for (int i = 0; i < carsOnCrossroad[intAnother].Length; i++)
			{
				// From the opposite side, only left-turners cross the straight path.
				for (int j = 0; j < carsOnCrossroad[intAnother][i].Count; j++)
				{
					if (carsOnCrossroad[intAnother][i][j].CarTurnDirection == Direction.Left)
					{
						car.WaitingFor = carsOnCrossroad[intAnother][i][j];

						return false;
					}
				}
			}

			// check left side
			for (int i = 0; i < carsOnCrossroad[intLeft].Length; i++)
			{
				for (int j = 0; j < carsOnCrossroad[intLeft][i].Count; j++)
				{
					if (carsOnCrossroad[intLeft][i][j].CarTurnDirection == Direction.Straight ||
					    carsOnCrossroad[intLeft][i][j].CarTurnDirection == Direction.Left)
					{
						car.WaitingFor = carsOnCrossroad[intLeft][i][j];

						return false;
					}
				}
			}
			
			
			// check the same side

			for (int i = 0; i < carsOnCrossroad[(int) side].Length; i++)
			{
				for (int j = 0; j < carsOnCrossroad[(int) side][i].Count; j++)
				{
					// Compares this lane's groupType with the other lane's index i: left-turners
					// from lower indices and right-turners from higher indices block.
					if (carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Left && incomingType > i ||
					    carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Right && incomingType < i)
					{
						car.WaitingFor = carsOnCrossroad[(int) side][i][j];

						return false;
					}
				}
			}

			car.WaitingFor = null;
			
			// can drive
			return true;
		}

		private bool WhileTurningRight(TrafficCarBehaviour car, int line, CrossroadSide side, int intAnother, int intLeft, int intRight)
		{
			// A right turn ignores the right-hand side.
			int incomingType = IncommingGroups(side)[line].groupType;

			// based on incoming lane type
			for (int i = 0; i < incomingType; i++)
			{
				// check the same side
				for (int j = 0; j < carsOnCrossroad[(int) side][i].Count; j++)
				{
					// Straight cars in same-side lanes with an index below this lane's groupType
					// block.
					if (carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Straight)
					{
						car.WaitingFor = carsOnCrossroad[(int) side][i][j];
						return false;
					}
				}
			}

			// Checks opposite lanes 0 to groupType for left-turners, stopping early if the side
			// has fewer lanes.
			for (int i = 0; i <= incomingType; i++)
			{
				if (i >= carsOnCrossroad[intAnother].Length)
				{
					break;
				}

				// check another side
				for (int j = 0; j < carsOnCrossroad[intAnother][i].Count; j++)
				{
					if (carsOnCrossroad[intAnother][i][j].CarTurnDirection == Direction.Left)
					{
						car.WaitingFor = carsOnCrossroad[intAnother][i][j];
						return false;
					}
				}
			}

			// Only left-side lanes up to this car's own lane index are checked for straight
			// traffic.
			for (int i = 0; i < carsOnCrossroad[intLeft].Length; i++)
			{
				if (i > line) {
					break;
				}

				for (int j = 0; j < carsOnCrossroad[intLeft][i].Count; j++)
				{
					if (carsOnCrossroad[intLeft][i][j].CarTurnDirection == Direction.Straight)
					{
						car.WaitingFor = carsOnCrossroad[intLeft][i][j];

						return false;
					}

				}
			}
			
			
			// check the same crossroad
			for (int i = 0; i < carsOnCrossroad[(int) side].Length; i++)
			{
				for (int j = 0; j < carsOnCrossroad[(int) side][i].Count; j++)
				{
					// Same-side rules as going straight, plus straight cars from lanes indexed
					// below groupType.
					if (carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Left && incomingType > i ||
					    carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Right && incomingType < i ||
					    carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Straight && incomingType > i)
					{
						car.WaitingFor = carsOnCrossroad[(int) side][i][j];

						return false;
					}
				}
			}
			
			car.WaitingFor = null;
			
			return true;
		}

		/// <summary>
		/// The strictest check: it yields to the right-hand side, to oncoming traffic and to the
		/// left side.
		/// </summary>
		private bool WhileTurningLeft(TrafficCarBehaviour car, int line, CrossroadSide side, int intAnother, int intLeft, int intRight)
		{
			int incomingType = IncommingGroups(side)[line].groupType;

			for (int i = 0; i < carsOnCrossroad[intRight].Length; i++)
			{
				if (carsOnCrossroad[intRight][i].Count > 0)
				{
					car.WaitingFor = carsOnCrossroad[intRight][i][0];

					return false;
				}
			}

			// As in WhileTurningStraight, uncontrolled crossings also yield to non-left-turning
			// cars queued on the right.
			if (allwaysGreen) {
				// check car waiting on other lines
				for (int i = 0; i < carQueue[intRight].Length; i++) {
					if (carQueue[intRight][i].Count > 0 && carQueue[intRight][i][0].CarTurnDirection != Direction.Left) {
						car.WaitingFor = carQueue[intRight][i][0];
						return false;
					}
				}
			}

			// Oncoming right-turners block only from lanes whose index is at least this car's
			// lane.
			for (int i = 0; i < carsOnCrossroad[intAnother].Length; i++)
			{
				for (int j = 0; j < carsOnCrossroad[intAnother][i].Count; j++)
				{
					if (
							carsOnCrossroad[intAnother][i][j].CarTurnDirection == Direction.Straight ||
							carsOnCrossroad[intAnother][i][j].CarTurnDirection == Direction.Left ||
							(carsOnCrossroad[intAnother][i][j].CarTurnDirection == Direction.Right && i >= line)
							)
					{
						car.WaitingFor = carsOnCrossroad[intAnother][i][j];

						return false;
					}
				}
			}
			
			// Unlike the other checks, this one also scans every queued oncoming car, not just the
			// head, and yields to any that goes straight or right.
			for (int i = 0; i < carQueue[intAnother].Length; i++)
			{
				for (int j = 0; j < carQueue[intAnother][i].Count; j++)
				{
					if (carQueue[intAnother][i][j].CarTurnDirection == Direction.Straight ||
					    carQueue[intAnother][i][j].CarTurnDirection == Direction.Right)
					{
						car.WaitingFor = carQueue[intAnother][i][j];

						return false;
					}
				}
			}

			for (int i = 0; i < carsOnCrossroad[intLeft].Length; i++)
			{
				for (int j = 0; j < carsOnCrossroad[intLeft][i].Count; j++)
				{
					if (carsOnCrossroad[intLeft][i][j].CarTurnDirection == Direction.Straight ||
					    carsOnCrossroad[intLeft][i][j].CarTurnDirection == Direction.Left)
					{
						car.WaitingFor = carsOnCrossroad[intLeft][i][j];

						return false;
					}
				}
			}
			
			
			// check the same side

			for (int i = 0; i < carsOnCrossroad[(int) side].Length; i++)
			{
				for (int j = 0; j < carsOnCrossroad[(int) side][i].Count; j++)
				{
					// The same-side straight condition is reversed from WhileTurningRight:
					// straight cars from lanes indexed above groupType block.
					if (carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Left && incomingType > i ||
					    carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Right && incomingType < i ||
					    carsOnCrossroad[(int) side][i][j].CarTurnDirection == Direction.Straight && incomingType < i)
					{
						car.WaitingFor = carsOnCrossroad[(int)side][i][j];

						return false;
					}
				}
			}
			
			car.WaitingFor = null;
			
			return true;
		}
		#endregion
	}


}
