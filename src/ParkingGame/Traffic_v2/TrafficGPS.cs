/*
 * Guides the player vehicle along the traffic network to a chosen destination and shows the route
 * as pooled arrows on the road, plus a polyline for the map. SetTargetPoint records the target and
 * its group, then asks for the road segment nearest the vehicle, found through a quad tree built
 * over TrafficGPSPointsData. A new segment is committed one frame later by PathUpdate. Assigning
 * StartGroup there runs a cheapest-cost search over TrafficLineGroup links, rebuilds path and
 * PathPoints, and resamples arrow data. Update projects the vehicle onto the committed segment
 * each frame and places the arrows, while ArrowsEffect keeps cycling their highlight. Search costs
 * and parent links are stored on the group objects themselves, so each search overwrites the
 * previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	public class TrafficGPS : MonoBehaviour
	{
		#region Singleton

		/// <summary>
		/// Resolved lazily: the first read of Instance that finds it null searches the scene with
		/// FindObjectOfType.
		/// </summary>
		private static TrafficGPS _instance;

		/// <summary>
		/// Raised after the map polyline is rebuilt in PathUpdate, and by the StartGroup setter
		/// when no route to the target exists.
		/// </summary>
		public Action onPatchChanged;

		public static TrafficGPS Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<TrafficGPS>();
				}

				return _instance;
			}
		}

		#endregion

		/// <summary>
		/// When true, PathUpdate also rebuilds pathPointsPositions over the following frames and
		/// then raises onPatchChanged.
		/// </summary>
		public bool useMap;

		/// <summary>
		/// When true, GetPathToTarget stops at the first time the target group leaves the open set,
		/// instead of draining the whole queue.
		/// </summary>
		public bool firstMatchEnds;

		/// <summary>
		/// While true, Update returns at once. It is set when a new candidate segment is accepted
		/// and cleared at the end of PathUpdate.
		/// </summary>
		public bool IsUpdating { get; set; }

		/// <summary>
		/// Enables lane alternatives through SideLines: extra searches in the StartGroup setter,
		/// side-line expansion in GetPathToTarget, and the neighbor handling in ReconstructPath and
		/// GetPathPointsPositions.
		/// </summary>
		public bool useTrafficPoints;

		public bool drawPath = true;

		#region PathPoints

		/// <summary>
		/// Half the edge of the cube used to find nearby points; Awake builds it with side 2 ×
		/// value, so 50 gives a 100-unit cube centred on the vehicle.
		/// </summary>
		public float closestPointSearchDistance = 50f;

		/// <summary>
		/// Update searches for the nearest segment only on frames where _currentFrame % rate == 0,
		/// so 3 means every third frame; zero makes the integer modulo throw.
		/// </summary>
		public int updatePlayerPositionRate = 3;

		/// <summary>
		/// Start point of the road segment the vehicle is on. It is copied from the candidate in
		/// PathUpdate, never directly from a search.
		/// </summary>
		public TrafficPointData ClosestPoint { get; set; }
		private TrafficPointData _closestNextPoint;
		/// <summary>
		/// Fraction of the committed segment already driven: the distance from ClosestPoint to the
		/// vehicle's projection, divided by the next point's transitionLength.
		/// </summary>
		public float TimeOnCurve { get; set; }
		public Vector3 ClosestPositionOnRoad { get; set; }

		#endregion

		#region PathAndPointsToTarget

		/// <summary>
		/// Its pointId is compared with ClosestPoint.pointId to detect a vehicle that is already
		/// past the target on the target's own group.
		/// </summary>
		public TrafficPointData TargetPoint { get; set; }
		/// <summary>
		/// The group holding TargetPoint; GetPathToTarget treats it as the goal.
		/// </summary>
		public TrafficLineGroup _targetGroup;

		/// <summary>
		/// Length of pathArrowsPositions, allocated in HandleLevelLoaded, so it must be set before
		/// VehicleLoaded fires; zero leaves ArrowsEffect idling.
		/// </summary>
		public int MaxSinlePathPoints { get; set; }

		public GPSMarker destinationTargetMinimap;
		public GPSMarker destinationTargetMap;

		#endregion

		private int _currentFrame;

		private TrafficLineGroup _startGroup;

		#region ArrowPool

		/// <summary>
		/// Number of pooled arrow objects, and therefore the most arrows drawn at once.
		/// </summary>
		public int gpsArrowPoosSize = 10;
		/// <summary>
		/// Spacing, along PathPoints, between consecutive sampled arrow positions.
		/// </summary>
		public float distanceBetweenArrows = 1f;

		/// <summary>
		/// Assigning a group may leave the route untouched or rebuild it. On a rebuild it clears
		/// path and PathPoints, searches from the group, and, with useTrafficPoints, searches again
		/// from each side line at one extra unit of cost. A side line whose cost is strictly lower
		/// becomes the stored start group. The winning chain is then handed to ReconstructPath.
		/// </summary>
		public TrafficLineGroup StartGroup
		{
			get => _startGroup;
			set
			{
				bool isNeighbor = TrafficUtils.IsNeighbor(value, _startGroup);
				bool isNeighborToTarget = TrafficUtils.IsNeighbor(value, _targetGroup);

				//Keep the current path if the new group is the start group or its neighbor,
				//unless it leads onto the target group while the closest point is past the target point
				if (_startGroup != null && (_startGroup == value || isNeighbor) &&
					!((value == _targetGroup || isNeighborToTarget) &&
					  ClosestPoint != null && TargetPoint != null && ClosestPoint.pointId > TargetPoint.pointId))
				{
					// The old path and the old _startGroup both stay as they were.
					return;
				}


				// The path is cleared before the null checks below. Assigning null, or having no
				// target, leaves an empty path while the earlier _startGroup value is kept.
				path.Clear();
				PathPoints.Clear();


				if (_targetGroup == null || value == null)
				{
					return;
				}

				_startGroup = value;

				// On success, AStarParent links lead from the returned goal back to value.
				TrafficLineGroup goal = GetPathToTarget(value);

				if (useTrafficPoints && goal != null)
				{
					// Cost of the direct route; a side line must beat it strictly, so a tie keeps
					// the direct route.
					float lowCost = goal.AStarCost;

					TrafficLineGroup currentPathGroup = goal;

					bool isFirst = true;

					// Moves the chain from AStarParent into FinalAStarParent, because the
					// side-line searches below overwrite AStarParent. The goal check stops the
					// walk if the chain ever returns to the goal.
					while (currentPathGroup != null && (isFirst || currentPathGroup != goal))
					{
						currentPathGroup.FinalAStarParent = currentPathGroup.AStarParent;
						currentPathGroup.AStarParent = null;

						currentPathGroup = currentPathGroup.FinalAStarParent;

						isFirst = false;
					}

					for (int i = 0; i < value.SideLines.Count; i++)
					{
						// The additional cost of 1 makes a lane change slightly dearer than
						// staying in lane.
						TrafficLineGroup sideLineGoal = GetPathToTarget(value.SideLines[i], 1);

						if (sideLineGoal == null || lowCost <= sideLineGoal.AStarCost)
						{
							continue;
						}

						lowCost = sideLineGoal.AStarCost;
						currentPathGroup = sideLineGoal;
						goal = sideLineGoal;

						bool startAtSideLineGoal = true;

						// Saves the winning side-line chain the same way, before the next
						// side-line search can overwrite its parents.
						while (currentPathGroup != null && (startAtSideLineGoal || currentPathGroup != goal))
						{
							currentPathGroup.FinalAStarParent = currentPathGroup.AStarParent;
							currentPathGroup.AStarParent = null;

							currentPathGroup = currentPathGroup.FinalAStarParent;

							startAtSideLineGoal = false;
						}

						_startGroup = value.SideLines[i];
					}
				}

				// Without a goal, the map polyline is emptied and listeners are told, since
				// ReconstructPath will not run.
				if (goal != null)
				{
					ReconstructPath(goal);
				}
				else
				{
					pathPointsPositions.Clear();

					onPatchChanged?.Invoke();
				}
			}
		}

		/// <summary>
		/// Index-aligned with _arrowPoolRenderers: entry i holds the transform whose first child
		/// owns renderer i.
		/// </summary>
		private List<Transform> _arrowPool = new List<Transform>();
		private List<Renderer> _arrowPoolRenderers = new List<Renderer>();

		#endregion

		/// <summary>
		/// Groups from start to target, filled front-first by ReconstructPath.
		/// </summary>
		public List<TrafficLineGroup> path = new List<TrafficLineGroup>();
		/// <summary>
		/// For each path group, the Direction of the link to the following group as an int; the
		/// final entry is always Straight.
		/// </summary>
		public List<int> pathDirections = new List<int>();
		/// <summary>
		/// Per-group driving lengths. Entry 0 is refreshed to the distance left on the start group,
		/// and the last entry runs up to the target point.
		/// </summary>
		public List<float> pathLenghts = new List<float>();

		/// <summary>
		/// Every point indexed by the quad tree; it must be filled before BuildTrafficQuadTree
		/// runs.
		/// </summary>
		public List<TrafficPointData> TrafficGPSPointsData { get; set; }
		/// <summary>
		/// Points along path from start to target, with extra moved copies inserted where the route
		/// leaves a crossing back to its incoming side.
		/// </summary>
		public List<TrafficPointData> PathPoints { get; set; }

		/// <summary>
		/// Map polyline: the vehicle position, then path points, ending at the exact destination;
		/// every vertex is given the same fixed height.
		/// </summary>
		public List<Vector3> pathPointsPositions = new List<Vector3>();

		public GameObject arrowPrefab;
		public Material defaultArrowMaterial;
		/// <summary>
		/// The two light materials are recoloured continuously by ColorFade. They are assigned as
		/// sharedMaterial, so every arrow using them changes together.
		/// </summary>
		public Material lightArrowMaterial;
		public Material lightArrowMaterial2;
		public Material highlightArrowMaterial;

		/// <summary>
		/// Captured in Awake, before ColorFade starts rewriting the light materials.
		/// </summary>
		private Color baseArrowColor;
		private Color highlightArrowColor;

		public TrafficQuadTree trafficQuadTree;

		/// <summary>
		/// Arrow samples along PathPoints; only the first _currentPathArrowCount entries are valid
		/// after GetPathArrowPositions.
		/// </summary>
		public GPSArrowData[] pathArrowsPositions;

		private int _currentPathArrowCount;

		/// <summary>
		/// Index into pathArrowsPositions of the arrow drawn with the highlight material.
		/// </summary>
		private int _currentHighlightArrow;

		/// <summary>
		/// While true, a candidate segment is accepted only if it lies on path[0] (possibly running
		/// into path[1]) or wholly on path[1].
		/// </summary>
		public bool isPlayerOnCrossroad;

		public bool isPlayerDrivingUpstream;

		/// <summary>
		/// Shared result buffer for both quad tree queries, cleared before each query.
		/// </summary>
		private List<TrafficPointData> _result = new List<TrafficPointData>();

		/// <summary>
		/// _searchBounds has a fixed size and only moves its centre, while _targetSearchBounds is
		/// resized on every FindClosestTrafficPoint call.
		/// </summary>
		private Bounds _searchBounds;
		private Bounds _targetSearchBounds;

		public GPSMiniMap Minimap { get; set; }

		public Camera minimapCamera;

		/// <summary>
		/// Set once the quad tree exists; Update does nothing before that.
		/// </summary>
		private bool _initialized;

		/// <summary>
		/// Point at the exact destination with group and point ids of -1. It marks the end of
		/// sampling in GetPathArrowPositions and is the last vertex in GetPathPointsPositions.
		/// </summary>
		private TrafficPointData _currentTarget = new TrafficPointData();

		/// <summary>
		/// Reused by every GetPathToTarget call; both are cleared at its start.
		/// </summary>
		private PriorityQueue _openSet = new PriorityQueue();
		private List<TrafficLineGroup> _closedSet = new List<TrafficLineGroup>();

		/// <summary>
		/// Needs GameManager.Instance to exist during Awake. The arrow pool and both bounds are
		/// prepared here, while the quad tree waits for VehicleLoaded.
		/// </summary>
		private void Awake()
		{
			baseArrowColor = defaultArrowMaterial.GetColor("_Color");
			highlightArrowColor = highlightArrowMaterial.GetColor("_Color");

			TrafficGPSPointsData = new List<TrafficPointData>();
			PathPoints = new List<TrafficPointData>();

			CreateArrowsPool();

			_searchBounds = new Bounds
			{
				size = new Vector3(closestPointSearchDistance, closestPointSearchDistance, closestPointSearchDistance) * 2
			};

			_targetSearchBounds = new Bounds();

			GameManager.Instance.VehicleLoaded += HandleLevelLoaded;
		}

		/// <summary>
		/// Runs on each VehicleLoaded. StopAllCoroutines ends any running ArrowsEffect and
		/// PathUpdate, so that only the ArrowsEffect started at the end keeps running.
		/// </summary>
		private void HandleLevelLoaded()
		{
			path.Clear();
			PathPoints.Clear();

			isPlayerOnCrossroad = false;

			StopAllCoroutines();

			if (GameManager.Instance.Vehicle != null)
			{
				GPSPlayerCar gpsCar = GameManager.Instance.Vehicle.GetComponent<GPSPlayerCar>();

				if (gpsCar == null)
				{
					GameManager.Instance.Vehicle.gameObject.AddComponent<GPSPlayerCar>();
				}
			}

			// Reallocated on each load, so arrow data from the previous vehicle is discarded.
			pathArrowsPositions = new GPSArrowData[MaxSinlePathPoints];

			BuildTrafficQuadTree();

			StartCoroutine(ArrowsEffect());
		}

		private void OnDestroy()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
			}
		}

		/// <summary>
		/// Child 0 of the prefab must carry a Renderer. Each renderer starts disabled until
		/// DrawPathOnRoad shows it.
		/// </summary>
		private void CreateArrowsPool()
		{
			for (int i = 0; i < gpsArrowPoosSize; i++)
			{
				GameObject arrow = Instantiate(arrowPrefab);

				_arrowPool.Add(arrow.transform);

				arrow.transform.parent = transform;

				Renderer rend = arrow.transform.GetChild(0).GetComponent<Renderer>();

				rend.enabled = false;
				_arrowPoolRenderers.Add(rend);
			}
		}

		private void BuildTrafficQuadTree()
		{
			Bounds bounds = new Bounds();

			// Centring on the first point keeps Encapsulate from also taking in the origin, which
			// a default Bounds would contribute. With no points, the tree covers a 0.1-expanded
			// box at the origin.
			bounds.center = TrafficGPSPointsData.Count > 0 ? TrafficGPSPointsData[0].cachedGlobalPosition : Vector3.zero;

			for (int i = 0; i < TrafficGPSPointsData.Count; i++)
			{
				bounds.Encapsulate(TrafficGPSPointsData[i].cachedGlobalPosition);
			}

			bounds.Expand(0.1f);

			trafficQuadTree = new TrafficQuadTree(bounds);

			for (int i = 0; i < TrafficGPSPointsData.Count; i++)
			{
				trafficQuadTree.Insert(TrafficGPSPointsData[i]);
			}

			_initialized = true;
		}

		/// <summary>
		/// Returns the nearest indexed point inside a cube of edge 2 × maxSearchDistance, or null
		/// if there is none or no tree. The cube allows more than maxSearchDistance: with 10, a
		/// point offset (9, 9, 0) lies about 12.7 away yet can be returned.
		/// </summary>
		public TrafficPointData FindClosestTrafficPoint(Vector3 position, float maxSearchDistance)
		{
			if (trafficQuadTree == null)
			{
				return null;
			}

			_targetSearchBounds.center = position;
			_targetSearchBounds.size = Vector3.one * 2 * maxSearchDistance;

			_result.Clear();

			trafficQuadTree.QueryRange(_targetSearchBounds, ref _result);

			TrafficPointData closestTrafficPoint = null;
			float closestTrafficPointDistance = float.PositiveInfinity;

			for (int i = 0; i < _result.Count; i++)
			{
				// Squared distances rank points in the same order as true distances, without a
				// square root.
				float distance = (_result[i].cachedGlobalPosition - position).sqrMagnitude;

				if (distance < closestTrafficPointDistance)
				{
					closestTrafficPointDistance = distance;
					closestTrafficPoint = _result[i];
				}
			}

			return closestTrafficPoint;
		}

		/// <summary>
		/// A null point clears the destination and hides both markers. Otherwise the target group
		/// is looked up by groupId and a new route is forced. In both branches _startGroup is
		/// nulled first, so the StartGroup setter cannot keep the old route.
		/// </summary>
		public void SetTargetPoint(TrafficPointData point, Vector3 position)
		{
			TargetPoint = point;

			_currentTarget.groupId = -1;
			_currentTarget.pointId = -1;

			_currentTarget.cachedGlobalPosition = position;
			// The synthetic end point's transition covers the gap from the target traffic point to
			// the exact destination.
			_currentTarget.transitionLength = point != null ? Vector3.Distance(position, point.cachedGlobalPosition) : 0f;
			_currentTarget.transitionType = TransitionType.Line;

			if (TargetPoint != null && TrafficManager.Instance != null)
			{
				_targetGroup = TrafficManager.Instance.trafficGroups[TargetPoint.groupId];

				if (destinationTargetMinimap != null)
				{
					destinationTargetMinimap.gameObject.SetActive(true);
					destinationTargetMinimap.SetTargetPosition(position);
				}

				if (destinationTargetMap != null)
				{
					destinationTargetMap.gameObject.SetActive(true);
					destinationTargetMap.SetTargetPosition(position);
				}

				_startGroup = null;
				FindClosestTrafficPointsToPlayer(true);
			}
			else
			{
				_targetGroup = null;
				_startGroup = null;
				FindClosestTrafficPointsToPlayer(true);

				if (destinationTargetMinimap != null)
				{
					destinationTargetMinimap.gameObject.SetActive(false);
				}

				if (destinationTargetMap != null)
				{
					destinationTargetMap.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Computes a candidate segment for the vehicle and restarts PathUpdate when forceNew is
		/// set, or when the accepted candidate differs from ClosestPoint and the vehicle is not
		/// heading against it.
		/// </summary>
		private void FindClosestTrafficPointsToPlayer(bool forceNew = false)
		{
			if (GameManager.Instance.Vehicle == null)
			{
				return;
			}

			bool shouldUpdate = forceNew;

			FindClosestTrafficPoints(GameManager.Instance.Vehicle.transform.position, true);

			if (_candidateClosestPoint != null && _candidateClosestNextPoint != null &&
				(!isPlayerOnCrossroad || path == null || path.Count == 0 ||
				 (path.Count > 0 && _candidateClosestPoint.groupId == path[0].GroupId && (_candidateClosestNextPoint.groupId == path[0].GroupId || (path.Count > 1 && _candidateClosestNextPoint.groupId == path[1].GroupId))) ||
				 (path.Count > 1 && _candidateClosestPoint.groupId == path[1].GroupId && _candidateClosestNextPoint.groupId == path[1].GroupId)))
			{
				//in crossroad and player came to incoming line from road
				//to prevent wrong clickest point detect
				if (ClosestPoint != null && _closestNextPoint != null && ClosestPoint.groupId != _closestNextPoint.groupId && _candidateClosestPoint.groupId != _candidateClosestNextPoint.groupId)
				{
					return;
				}

				if (ClosestPoint == null || _candidateClosestPoint != ClosestPoint)
				{
					// Upstream means the dot product is below -0.1, roughly more than 95.7 degrees
					// between the vehicle's forward and the segment direction; in that case
					// nothing is restarted.
					bool drivingUpstream = Vector3.Dot((_candidateClosestNextPoint.cachedGlobalPosition - _candidateClosestPoint.cachedGlobalPosition).normalized,
						GameManager.Instance.Vehicle.transform.forward) < -0.1f;

					isPlayerDrivingUpstream = drivingUpstream;

					IsUpdating = !drivingUpstream;
					shouldUpdate = !drivingUpstream;
				}
			}

			if (shouldUpdate)
			{
				// Stopping by name requires that PathUpdate was started by name. It drops a
				// pending run so that only the newest request commits.
				StopCoroutine("PathUpdate");
				StartCoroutine("PathUpdate");
			}
		}

		/// <summary>
		/// Waits one frame, then commits whatever candidate fields are current; a later
		/// FindClosestTrafficPoints call in that frame replaces what gets committed. Map work is
		/// spread over two further frames.
		/// </summary>
		private IEnumerator PathUpdate()
		{
			yield return null;

			ClosestPoint = _candidateClosestPoint;
			_closestNextPoint = _candidateClosestNextPoint;

			// Assigning StartGroup triggers the search and the rebuild inside its setter.
			StartGroup = ClosestPoint == null ? null : TrafficManager.Instance.trafficGroups[ClosestPoint.groupId];

			if (drawPath)
			{
				GetPathArrowPositions();
			}

			IsUpdating = false;

			if (useMap)
			{
				yield return null;

				GetPathPointsPositions();

				yield return null;

				onPatchChanged?.Invoke();
			}
		}

		private TrafficPointData _candidateClosestPoint;
		private TrafficPointData _candidateClosestNextPoint;

		/// <summary>
		/// For each point in the search cube, tests its segment to the next point of its group, its
		/// segment from the previous point, and, at a group's last point, the links to following
		/// groups. The segment with the smallest squared sideways offset wins. Starting min at
		/// 100000 ignores offsets above about 316 units.
		/// </summary>
		public TrafficPointData FindClosestTrafficPoints(Vector3 position, bool checkForLineWidth)
		{
			_candidateClosestPoint = null;
			_candidateClosestNextPoint = null;

			if (trafficQuadTree == null)
			{
				return null;
			}

			_searchBounds.center = position;

			_result.Clear();

			trafficQuadTree.QueryRange(_searchBounds, ref _result);

			float min = 100000f;

			TrafficLineGroup currentGroup = null;

			for (int i = 0; i < _result.Count; i++)
			{
				currentGroup = TrafficManager.Instance.trafficGroups[_result[i].groupId];

				if (_result[i].pointId < currentGroup.points.Count - 1)
				{
					min = CheckSection(currentGroup, _result[i],
						currentGroup.points[_result[i].pointId + 1], _searchBounds.center, min, checkForLineWidth);
				}
				else if (_result[i].pointId == currentGroup.points.Count - 1)
				{
					for (int j = 0; j < currentGroup.NextGroups.Count; j++)
					{
						// Once path has two or more groups, only the link from path[0] into
						// path[1] is tested, so links out of other groups never become candidates.
						if (path.Count < 2 || (path[0] == currentGroup && path[1] == currentGroup.NextGroups[j].group))
						{
							min = CheckSection(currentGroup, _result[i],
								currentGroup.NextGroups[j].group.points[0], _searchBounds.center, min, checkForLineWidth,
								currentGroup.NextGroups[j]);
						}
					}
				}

				if (_result[i].pointId > 0)
				{
					min = CheckSection(currentGroup, currentGroup.points[_result[i].pointId - 1],
						_result[i], _searchBounds.center, min, checkForLineWidth);
				}
			}

			return _candidateClosestPoint;
		}

		/// <summary>
		/// Only accepts a target whose projection falls within the segment, meaning both
		/// endpoint-angle dots are non-negative. It then keeps the squared perpendicular distance
		/// if it beats min. With the width check, a lineWidth of 3 allows a squared offset up to
		/// 12, about 3.46 units.
		/// </summary>
		private float CheckSection(TrafficLineGroup group, TrafficPointData p1, TrafficPointData p2,
						Vector3 target, float min, bool checkForLineWidth, GroupConnection connection = null)
		{
			Vector3 dir1 = (p2.cachedGlobalPosition - p1.cachedGlobalPosition).normalized;
			Vector3 dir2 = target - p1.cachedGlobalPosition;

			Vector3 dir3 = (p1.cachedGlobalPosition - p2.cachedGlobalPosition).normalized;
			Vector3 dir4 = (target - p2.cachedGlobalPosition).normalized;

			if (Vector3.Dot(dir1, dir2.normalized) >= 0 && Vector3.Dot(dir3, dir4) >= 0)
			{
				float sqrOffset = float.PositiveInfinity;

				// Removes the along-segment part of the vector from p1 to the target, leaving the
				// perpendicular offset.
				Vector3 offsetFromLine = (-1 * dir2) - (Vector3.Dot(-1 * dir2, dir1)) * dir1;

				sqrOffset = offsetFromLine.sqrMagnitude;

				if (sqrOffset < min)
				{
					if (!checkForLineWidth || sqrOffset <= group.lineWidth * group.lineWidth + group.lineWidth)
					{
						min = sqrOffset;
						_candidateClosestPoint = p1;

						_candidateClosestNextPoint = p2;
					}
				}
			}

			return min;
		}

		private void OnDrawGizmos()
		{
			TrafficUtils.DrawGLCube(ClosestPositionOnRoad, 3, Color.red);

			if (ClosestPoint != null)
			{
				TrafficUtils.DrawGLCube(ClosestPoint.cachedGlobalPosition, 2, Color.white);
			}

			if (_closestNextPoint != null)
			{
				TrafficUtils.DrawGLCube(_closestNextPoint.cachedGlobalPosition, 2, Color.green);
			}

			if (TargetPoint != null)
			{
				TrafficUtils.DrawGLCube(TargetPoint.cachedGlobalPosition, 2, Color.magenta);
			}
		}

		/// <summary>
		/// Runs forever. Each cycle waits for one colour fade, moves the highlight one arrow
		/// further, wraps it back to the first arrow ahead of the vehicle, and copies arrow states
		/// onto the pooled renderers.
		/// </summary>
		private IEnumerator ArrowsEffect()
		{
			while (true)
			{
				if (pathArrowsPositions.Length == 0 || StartGroup == null)
				{
					yield return null;
				}
				else
				{
					float speed = 0;

					if (GameManager.Instance.Vehicle != null)
					{
						// At a velocity of 45 or more this gives 45×45/2560×0.25 ≈ 0.198, so the
						// fade lasts about 0.002 s instead of 0.2 s at rest, and stays positive.
						speed = Mathf.Min(GameManager.Instance.Vehicle.Velocity, 45f) * 45 / 2560 * 0.25f;
					}

					yield return StartCoroutine(ColorFade(0.2f - speed));

					if (StartGroup == null)
					{
						continue;
					}

					if (_currentHighlightArrow - 1 >= 0)
					{
						pathArrowsPositions[_currentHighlightArrow - 1].state = ArrowState.Default;
					}

					pathArrowsPositions[_currentHighlightArrow].state = ArrowState.Default;

					if (_currentHighlightArrow + 1 < pathArrowsPositions.Length)
					{
						pathArrowsPositions[_currentHighlightArrow + 1].state = ArrowState.Default;
					}

					_currentHighlightArrow++;

					int start = 0;

					// Arrows on the start group before ClosestPoint, or on it with time below
					// TimeOnCurve, are behind the vehicle. start becomes the first arrow that is
					// not; if every arrow is behind, it stays 0.
					for (int i = 0; i < pathArrowsPositions.Length && i < _currentPathArrowCount; i++)
					{
						if ((pathArrowsPositions[i].groupId == StartGroup.GroupId &&
							pathArrowsPositions[i].pointId <= ClosestPoint.pointId) &&
							!(pathArrowsPositions[i].pointId == ClosestPoint.pointId &&
							pathArrowsPositions[i].time >= TimeOnCurve))
							continue;

						start = i;

						break;
					}

					// The highlight cycles within a window of gpsArrowPoosSize arrows starting at
					// start, and never past the valid arrow count.
					if (_currentHighlightArrow >= gpsArrowPoosSize + start || _currentHighlightArrow >= _currentPathArrowCount)
					{
						_currentHighlightArrow = start;
					}

					if (_currentHighlightArrow - 1 >= 0)
					{
						pathArrowsPositions[_currentHighlightArrow - 1].state = ArrowState.Midlight;
					}

					pathArrowsPositions[_currentHighlightArrow].state = ArrowState.Highlight;

					if (_currentHighlightArrow + 1 < pathArrowsPositions.Length)
					{
						pathArrowsPositions[_currentHighlightArrow + 1].state = ArrowState.MidlightAfter;
					}

					// Renderer i shows data entry i + _arrowsOffsetToData, the same mapping
					// DrawPathOnRoad uses.
					for (int i = 0; i < _currentPathArrowCount && i < _arrowPoolRenderers.Count &&
									i + _arrowsOffsetToData < pathArrowsPositions.Length; i++)
					{
						switch (pathArrowsPositions[i + _arrowsOffsetToData].state)
						{
							case ArrowState.Default:
								_arrowPoolRenderers[i].sharedMaterial = defaultArrowMaterial;
								break;
							case ArrowState.Midlight:
								_arrowPoolRenderers[i].sharedMaterial = lightArrowMaterial;
								break;
							case ArrowState.Highlight:
								_arrowPoolRenderers[i].sharedMaterial = highlightArrowMaterial;
								break;
							case ArrowState.MidlightAfter:
								_arrowPoolRenderers[i].sharedMaterial = lightArrowMaterial2;
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// t advances by deltaTime/time, so a time of 0.2 at 60 fps reaches 1 after about 12
		/// frames. One light material fades from highlight to base while the other does the
		/// reverse.
		/// </summary>
		private IEnumerator ColorFade(float time)
		{
			float t = 0;

			lightArrowMaterial.SetColor("_Color", highlightArrowColor);
			lightArrowMaterial2.SetColor("_Color", baseArrowColor);

			while (t < 1f)
			{
				t += Time.deltaTime / time;

				lightArrowMaterial.SetColor("_Color", Color.Lerp(highlightArrowColor, baseArrowColor, t));
				lightArrowMaterial2.SetColor("_Color", Color.Lerp(baseArrowColor, highlightArrowColor, t));

				yield return null;
			}
		}

		/// <summary>
		/// The projection updates TimeOnCurve and ClosestPositionOnRoad only while it lies strictly
		/// between the segment ends; otherwise both keep their last values.
		/// </summary>
		private void Update()
		{
			if (GameManager.Instance.Vehicle == null || !_initialized || IsUpdating)
			{
				return;
			}

			if ((_currentFrame % updatePlayerPositionRate) == 0)
			{
				FindClosestTrafficPointsToPlayer();
			}

			if (ClosestPoint != null && _closestNextPoint != null)
			{
				Vector3 point = TrafficUtils.ClosestPointOnLine(ClosestPoint.cachedGlobalPosition,
										_closestNextPoint.cachedGlobalPosition, GameManager.Instance.Vehicle.transform.position);

				Vector3 dir1 = (_closestNextPoint.cachedGlobalPosition - ClosestPoint.cachedGlobalPosition).normalized;
				Vector3 dir2 = (point - ClosestPoint.cachedGlobalPosition).normalized;
				Vector3 dir3 = (point - _closestNextPoint.cachedGlobalPosition).normalized;

				if (Vector3.Dot(dir1, dir2) > 0 && Vector3.Dot(-1 * dir1, dir3) > 0)
				{
					ClosestPositionOnRoad = point;

					// For example, a projection 4 units past ClosestPoint on a segment whose
					// transitionLength is 10 gives 0.4.
					TimeOnCurve = (Vector3.Distance(ClosestPoint.cachedGlobalPosition, point) /
						_closestNextPoint.transitionLength);
				}

				if (drawPath)
				{
					DrawPathOnRoad();
				}

				UpdateFirstPointLength();
			}

			_currentFrame++;
		}

		#region Pathfindig

		/// <summary>
		/// Uniform-cost search over groups, ordered by accumulated lineDistance. The start cost
		/// includes its own length plus additionalCost. Costs and parents are written onto the
		/// groups, and the target group is returned, or null if it is unreachable. When the target
		/// is the start group, ClosestPoint and TargetPoint must be non-null.
		/// </summary>
		public TrafficLineGroup GetPathToTarget(TrafficLineGroup start, float additionalCost = 0)
		{
			_closedSet.Clear();
			_openSet.Clear();

			start.AStarCost = start.lineDistance + additionalCost;
			start.AStarParent = null;

			_openSet.Insert(start);

			bool isFirst = true;

			TrafficLineGroup goalResult = null;

			float minCost = float.PositiveInfinity;

			do
			{
				TrafficLineGroup current = _openSet.RemoveRoot();

				_closedSet.Add(current);

				//current == goal && !(isStart group && target group are same && ensure selected first point is on road and not near target)

				if (current == _targetGroup)
				{
					if (current == start && ClosestPoint.pointId > TargetPoint.pointId && isFirst)
					{
						// The vehicle is already past the target on its own group, so the start is
						// reopened. It can then be reached again as a goal through a loop of later
						// groups, at the cost of that loop.
						_closedSet.Remove(current);
					}
					else if (goalResult == null || current.AStarCost < minCost)
					{
						goalResult = current;

						minCost = current.AStarCost;

						if (firstMatchEnds)
						{
							break;
						}
					}
				}

				isFirst = false;

				for (int i = 0; i < current.NextGroups.Count; i++)
				{
					// A group that is entered or improved also offers its side lines at one unit
					// more, with the group itself recorded as their parent.
					if (AddGroupToCheap(current, current.NextGroups[i].group,
							current.AStarCost + current.NextGroups[i].group.lineDistance))
					{
						if (useTrafficPoints)
						{
							for (int j = 0; j < current.NextGroups[i].group.SideLines.Count; j++)
							{
								AddGroupToCheap(current.NextGroups[i].group, current.NextGroups[i].group.SideLines[j],
									current.AStarCost + current.NextGroups[i].group.lineDistance + 1.0f);
							}
						}
					}
				}

			} while (_openSet.heap.Count > 0);

			return goalResult;
		}

		/// <summary>
		/// Returns true when newGroup is queued for the first time or gets a cheaper cost, and then
		/// records current as its parent. Closed groups are always rejected, and groups without
		/// points are never queued.
		/// </summary>
		private bool AddGroupToCheap(TrafficLineGroup current, TrafficLineGroup newGroup, float cost)
		{
			if (_closedSet.Contains(newGroup))
			{
				return false;
			}

			bool isChanged = false;

			if (!_openSet.heap.Contains(newGroup) && newGroup.points.Count > 0)
			{
				newGroup.AStarCost = cost;
				_openSet.Insert(newGroup);
				isChanged = true;
			}
			else if (cost < newGroup.AStarCost)
			{
				isChanged = true;
			}

			if (!isChanged)
			{
				return false;
			}

			newGroup.AStarCost = cost;
			newGroup.AStarParent = current;
			// The priority was lowered in place, so the whole heap is rebuilt to restore its
			// order.
			_openSet.BuildHeap();

			return true;
		}

		/// <summary>
		/// Walks FinalAStarParent from the goal back to the start, prepending each group's points
		/// so PathPoints runs forward. Links are cleared as it goes. When the next group is a
		/// neighbor lane, only the first point of the current one is kept. When the parent is a
		/// neighbor, the first point is skipped.
		/// </summary>
		private void ReconstructPath(TrafficLineGroup goalGroup)
		{
			TrafficLineGroup currentPathGroup = goalGroup;

			bool needToStepBack = false;

			TrafficLineGroup smoothChildGroup = null;

			while (currentPathGroup != null)
			{
				int last = currentPathGroup.points.Count - 1;
				int first = 0;

				if (last > 0 && useTrafficPoints && smoothChildGroup != null && TrafficUtils.IsNeighbor(currentPathGroup, smoothChildGroup))
				{
					last = 0;
				}
				else if (currentPathGroup.FinalAStarParent != null && TrafficUtils.IsNeighbor(currentPathGroup, currentPathGroup.FinalAStarParent))
				{
					first = 1;
				}

				for (int i = last; i >= first; i--)
				{
					PathPoints.Insert(0, currentPathGroup.points[i]);

					// Three parent points are in place here: [0]=p[last-2], [1]=p[last-1],
					// [2]=p[last]. Position [1] is replaced by a copy and a second copy is
					// inserted, and the later one is pushed half the crossing range along the
					// p[last-2] to p[last-1] direction. A parent with fewer than three points
					// never reaches this branch.
					if (needToStepBack && i == last - 2)
					{
						needToStepBack = false;

						PathPoints[1] = PathPoints[1].Copy();

						PathPoints.Insert(1, PathPoints[1].Copy());

						Vector3 offset = (PathPoints[1].position - PathPoints[0].position).normalized;

						offset = currentPathGroup.incomingSide == CrossroadSide.Left
									 || currentPathGroup.incomingSide == CrossroadSide.Right
								? offset * (currentPathGroup.crossing.connectionRange.x * 0.5f)
								: offset * (currentPathGroup.crossing.connectionRange.y * 0.5f);

						PathPoints[2].cachedGlobalPosition += offset;

						PathPoints[1].transitionLength =
							(PathPoints[1].cachedGlobalPosition - PathPoints[0].cachedGlobalPosition).magnitude;

						PathPoints[2].transitionLength =
							(PathPoints[2].cachedGlobalPosition - PathPoints[1].cachedGlobalPosition).magnitude;
					}
				}

				needToStepBack = false;

				if (currentPathGroup.FinalAStarParent != null)
				{
					for (int i = 0; i < currentPathGroup.FinalAStarParent.NextGroups.Count; i++)
					{
						if (currentPathGroup.FinalAStarParent.NextGroups[i].group == currentPathGroup)
						{
							// The link's curve point is relative to the parent group's transform,
							// so adding its position gives world space. Type and length go on the
							// child's first point, which is where arrow sampling reads them.
							PathPoints[0].curvePoint1 = currentPathGroup.FinalAStarParent.NextGroups[i].curvePoint + currentPathGroup.FinalAStarParent.transform.position;
							PathPoints[0].transitionType = currentPathGroup.FinalAStarParent.NextGroups[i].transitionType;
							PathPoints[0].transitionLength = currentPathGroup.FinalAStarParent.NextGroups[i].transitionLength;
							break;
						}
					}
				}

				TrafficLineGroup parentGroup = currentPathGroup.FinalAStarParent;

				currentPathGroup.FinalAStarParent = null;
				path.Insert(0, currentPathGroup);

				// The route leaves a crossing on the side the parent entered from. A copy of the
				// first point is inserted, pushed back against the direction toward the second
				// point by half the crossing range: x for Left/Right, y otherwise. This needs at
				// least two PathPoints.
				if (parentGroup != null && parentGroup.incomingSide == currentPathGroup.outgoingSide && parentGroup.crossing != null)
				{
					Vector3 offset = (PathPoints[0].position - PathPoints[1].position).normalized;

					offset = parentGroup.incomingSide == CrossroadSide.Left
						 || parentGroup.incomingSide == CrossroadSide.Right
						? offset * (parentGroup.crossing.connectionRange.x * 0.5f)
						: offset * (parentGroup.crossing.connectionRange.y * 0.5f);

					PathPoints.Insert(0, PathPoints[0].Copy());

					PathPoints[0].cachedGlobalPosition += offset;

					PathPoints[1].transitionLength =
						(PathPoints[0].cachedGlobalPosition - PathPoints[1].cachedGlobalPosition).magnitude;

					needToStepBack = true;
				}

				smoothChildGroup = currentPathGroup;
				currentPathGroup = parentGroup;
			}

			GetPathDirectionsAndLength();
		}

		/// <summary>
		/// A pair whose second group is not among the first group's NextGroups adds no entry, which
		/// shifts the later indices.
		/// </summary>
		private void GetPathDirectionsAndLength()
		{
			pathDirections.Clear();
			pathLenghts.Clear();

			for (int i = 0; i < path.Count - 1; i++)
			{
				for (int j = 0; j < path[i].NextGroups.Count; j++)
				{
					if (path[i].NextGroups[j].group == path[i + 1])
					{
						pathDirections.Add((int)path[i].NextGroups[j].direction);
						pathLenghts.Add(path[i].lineDistance);
						break;
					}
				}
			}

			pathDirections.Add((int)Direction.Straight);
			pathLenghts.Add(0);

			// Sums the transitionLength of points 1 through TargetPoint.pointId; a target pointId
			// of 3 adds the lengths of points 1, 2 and 3.
			for (int i = 1; i < path[path.Count - 1].points.Count; i++)
			{
				if (i <= TargetPoint.pointId)
				{
					pathLenghts[pathLenghts.Count - 1] += path[path.Count - 1].points[i].transitionLength;
				}
			}

			UpdateFirstPointLength();
		}

		/// <summary>
		/// With the next point on the start group past point 0, entry 0 becomes (1 − TimeOnCurve) ×
		/// segment length plus the following segments. Length 10 at 0.4 with later segments of 5
		/// and 7 gives 6 + 12 = 18. Otherwise it becomes 0.
		/// </summary>
		private void UpdateFirstPointLength()
		{
			if (pathLenghts.Count <= 0 || path.Count <= 0 || StartGroup == null)
			{
				return;
			}

			if (_closestNextPoint.pointId > 0 && _closestNextPoint.groupId == StartGroup.GroupId)
			{
				pathLenghts[0] = (1.0f - TimeOnCurve) * _closestNextPoint.transitionLength;

				for (int i = _closestNextPoint.pointId + 1; i < path[0].points.Count; i++)
				{
					pathLenghts[0] += path[0].points[i].transitionLength;
				}
			}
			else
			{
				pathLenghts[0] = 0;
			}
		}

		private void GetPathPointsPositions()
		{
			pathPointsPositions.Clear();

			Vector3 pos = Vector3.zero;

			bool isFirst = true;

			bool targetIsSet = false;

			for (int i = 0; i < path.Count; i++)
			{
				// A group followed by a neighbor lane is left out, so the polyline jumps straight
				// to the lane the route changes into.
				if (useTrafficPoints && (i + 1 < path.Count && TrafficUtils.IsNeighbor(path[i], path[i + 1])))
				{
					continue;
				}

				for (int j = i == 0 ? ClosestPoint.pointId : 0; j < path[i].points.Count; j++)
				{
					// The target point was added on the previous step; the exact destination is
					// appended as the final vertex and the walk ends. If the target is never met,
					// the polyline ends at the last path point.
					if (targetIsSet)
					{
						pos.x = _currentTarget.cachedGlobalPosition.x;
						pos.z = _currentTarget.cachedGlobalPosition.z;
						pos.y = 10001;

						pathPointsPositions.Add(pos);

						return;
					}

					if (j == TargetPoint.pointId && path[i].GroupId == TargetPoint.groupId)
					{
						targetIsSet = true;
					}

					// The very first vertex is the vehicle itself, not the point behind it.
					if (i == 0 & isFirst)
					{
						isFirst = false;

						pos = GameManager.Instance.Vehicle.transform.position;
					}
					else
					{
						pos = path[i].points[j].cachedGlobalPosition;
					}

					pos.y = 10001;

					pathPointsPositions.Add(pos);
				}
			}
		}

		/// <summary>
		/// Samples an arrow every distanceBetweenArrows along PathPoints. It starts from the offset
		/// of the first existing arrow on the start group, so arrows keep their spacing phase
		/// across rebuilds. Each sample stores its position, the distance and time into its
		/// segment, and the ids of the segment start. Each arrow faces the next one.
		/// </summary>
		private void GetPathArrowPositions()
		{
			float distance = 0;

			if (StartGroup == null)
			{
				return;
			}

			for (int i = 0; i < _currentPathArrowCount; i++)
			{
				if (pathArrowsPositions[i].groupId == StartGroup.GroupId)
				{
					distance = pathArrowsPositions[i].distance;

					break;
				}
			}

			if (TargetPoint == null)
			{
				return;
			}

			int pathIndex = 0;

			// The previously highlighted arrow's point, group and time are used after resampling
			// to put the highlight back on the same spot.
			GPSArrowData lastState = pathArrowsPositions[_currentHighlightArrow];

			if (_currentHighlightArrow - 1 >= 0)
			{
				pathArrowsPositions[_currentHighlightArrow - 1].state = ArrowState.Default;
			}

			pathArrowsPositions[_currentHighlightArrow].state = ArrowState.Default;

			if (_currentHighlightArrow + 1 < pathArrowsPositions.Length)
			{
				pathArrowsPositions[_currentHighlightArrow + 1].state = ArrowState.Default;
			}

			bool isHighlight = false;

			//skip
			bool allSkipped = false;

			_currentPathArrowCount = 0;

			for (int i = 0; i < pathArrowsPositions.Length; i++)
			{
				// Sampling ends when fewer than two points remain, or at TargetPoint, or at the
				// exact destination. The exception is a target on the start group that the vehicle
				// has passed: the route loops back there, so sampling continues past it.
				if ((PathPoints.Count <= pathIndex + 1 || (PathPoints[pathIndex] == TargetPoint && (TargetPoint.groupId != StartGroup.GroupId || ClosestPoint.pointId <= TargetPoint.pointId))) || PathPoints[pathIndex] == _currentTarget)
				{
					if (!allSkipped)
					{
						break;
					}
					else
					{
						allSkipped = false;
					}
				}

				// The interpolation kind and the parameter both come from the segment's end point.
				// A segment shorter than the spacing can get a time above 1, which Vector3.Lerp
				// clamps to the end.
				switch (PathPoints[pathIndex + 1].transitionType)
				{
					case TransitionType.Line:

						pathArrowsPositions[i].position = Vector3.Lerp(PathPoints[pathIndex].cachedGlobalPosition,
										 PathPoints[pathIndex + 1].cachedGlobalPosition, distance / PathPoints[pathIndex + 1].transitionLength);
						break;

					case TransitionType.CurveBezier2:

						pathArrowsPositions[i].position = TrafficUtils.Bezier2(PathPoints[pathIndex].cachedGlobalPosition,
															PathPoints[pathIndex + 1].cachedGlobalPosition, PathPoints[pathIndex + 1].curvePoint1, distance / PathPoints[pathIndex + 1].transitionLength);
						break;

					case TransitionType.CurveBezier3:

						pathArrowsPositions[i].position = TrafficUtils.Bezier3(PathPoints[pathIndex].cachedGlobalPosition,
															PathPoints[pathIndex + 1].cachedGlobalPosition, PathPoints[pathIndex + 1].curvePoint1, PathPoints[pathIndex + 1].curvePoint2, distance / PathPoints[pathIndex + 1].transitionLength);
						break;
				}

				pathArrowsPositions[i].distance = distance;
				pathArrowsPositions[i].time = distance / PathPoints[pathIndex + 1].transitionLength;
				pathArrowsPositions[i].pointId = PathPoints[pathIndex].pointId;
				pathArrowsPositions[i].groupId = PathPoints[pathIndex].groupId;


				if (!isHighlight && lastState.pointId == pathArrowsPositions[i].pointId &&
					lastState.groupId == pathArrowsPositions[i].groupId &&
					lastState.time == pathArrowsPositions[i].time)
				{
					if (i - 1 >= 0)
					{
						pathArrowsPositions[i - 1].state = ArrowState.Midlight;
					}

					pathArrowsPositions[i].state = ArrowState.Highlight;

					if (i + 1 < pathArrowsPositions.Length)
					{
						pathArrowsPositions[i + 1].state = ArrowState.MidlightAfter;
					}

					_currentHighlightArrow = i;
					isHighlight = true;
				}

				//Стрелка вверх
				pathArrowsPositions[i].childRotation.z = 0;

				if (PathPoints[pathIndex].groupId != PathPoints[pathIndex + 1].groupId)
				{
					TrafficLineGroup group = TrafficManager.Instance.trafficGroups[PathPoints[pathIndex].groupId];
					Direction dir = Direction.Straight;

					for (int j = 0; j < group.NextGroups.Count; j++)
					{
						if (group.NextGroups[j].group.GroupId == PathPoints[pathIndex + 1].groupId)
						{
							dir = group.NextGroups[j].direction;
							break;
						}
					}

					if (dir == Direction.Left || dir == Direction.Right)
					{
						// Turning links tilt the arrow up to 45 degrees at the segment middle and
						// back to 0 at its ends; a time of 0.25 gives 22.5. The height shifts by
						// at most one unit.
						pathArrowsPositions[i].childRotation.z = Mathf.Lerp(0, 45,
							pathArrowsPositions[i].time <= 0.5f ? pathArrowsPositions[i].time * 2
								: 1 - (pathArrowsPositions[i].time - 0.5f) * 2);

						if (dir == Direction.Right)
						{
							pathArrowsPositions[i].childRotation.z *= -1;
							pathArrowsPositions[i].position.y -= pathArrowsPositions[i].childRotation.z / 45f;
						}
						else
						{
							pathArrowsPositions[i].position.y += pathArrowsPositions[i].childRotation.z / 45f;
						}
					}
				}

				if (i > 0)
				{
					pathArrowsPositions[i - 1].rotation = Quaternion.LookRotation(pathArrowsPositions[i].position - pathArrowsPositions[i - 1].position);
				}

				distance += distanceBetweenArrows;

				// Only one segment is stepped per arrow: with a segment of 2.5 and spacing 1,
				// distances run 0, 1, 2, then 0.5 into the next segment.
				if (distance >= PathPoints[pathIndex + 1].transitionLength)
				{
					distance -= PathPoints[pathIndex + 1].transitionLength;
					pathIndex++;
				}

				_currentPathArrowCount++;
			}

			// The last arrow has no successor to look at, so it copies the rotation of the one
			// before.
			if (_currentPathArrowCount > 2)
			{
				pathArrowsPositions[_currentPathArrowCount - 1].rotation = pathArrowsPositions[_currentPathArrowCount - 2].rotation;
			}
		}

		/// <summary>
		/// Index of the arrow data shown by pool renderer 0. DrawPathOnRoad sets it and
		/// ArrowsEffect reads it.
		/// </summary>
		private int _arrowsOffsetToData;

		/// <summary>
		/// Fills the pool from arrow data starting at index ClosestPoint.pointId, skipping arrows
		/// behind the vehicle, and disables the unused pool entries. Every pass advances i or j,
		/// and once j runs past the data only i advances, so the loop ends at the pool size.
		/// </summary>
		private void DrawPathOnRoad()
		{
			if (ClosestPoint == null)
			{
				return;
			}

			int j = ClosestPoint.pointId;

			int i = 0;

			Vector3 arrowOffset = new Vector3(0, 0.2f, 0);

			bool isSet = false;

			bool skipAll = true;

			while (i < gpsArrowPoosSize)
			{
				if (i < _currentPathArrowCount && j < _currentPathArrowCount && StartGroup != null)
				{
					// Hidden are start-group arrows behind the vehicle, and target-group arrows at
					// or beyond the target when the target lies on another group. isSet becomes
					// true after a start-group arrow at or ahead of ClosestPoint is shown; after
					// that, earlier points on that group are drawn again, covering a route that
					// loops back. Any arrow followed by one with groupId -1 is always drawn.
					if (!((pathArrowsPositions[j].groupId == TargetPoint.groupId && pathArrowsPositions[j].pointId >= TargetPoint.pointId &&
						 pathArrowsPositions[j].groupId != StartGroup.GroupId && pathArrowsPositions[j].pointId <= ClosestPoint.pointId) ||
						 (pathArrowsPositions[j].groupId == StartGroup.GroupId && pathArrowsPositions[j].pointId <= ClosestPoint.pointId &&
						 !(pathArrowsPositions[j].pointId == ClosestPoint.pointId && pathArrowsPositions[j].time >= TimeOnCurve)) &&
						!(pathArrowsPositions[j].pointId < ClosestPoint.pointId && isSet)) ||
						(j + 1 < _currentPathArrowCount && pathArrowsPositions[j + 1].groupId == -1))
					{
						if (pathArrowsPositions[j].pointId >= ClosestPoint.pointId)
						{
							isSet = true;
						}

						// The first arrow that passes is not drawn. The data index after it
						// becomes _arrowsOffsetToData, the offset ArrowsEffect uses for its
						// materials.
						if (skipAll)
						{
							skipAll = false;

							j = _arrowsOffsetToData = j + 1;

							continue;
						}

						_arrowPoolRenderers[i].enabled = true;

						// The 0.2 lift in arrowOffset places each arrow just above the sampled
						// road position.
						_arrowPool[i].position = pathArrowsPositions[j].position + arrowOffset;

						_arrowPool[i].rotation = pathArrowsPositions[j].rotation;

						_arrowPool[i].GetChild(0).localEulerAngles = pathArrowsPositions[j].childRotation;

						switch (pathArrowsPositions[j].state)
						{
							case ArrowState.Default:
								_arrowPoolRenderers[i].sharedMaterial = defaultArrowMaterial;
								break;
							case ArrowState.Midlight:
								_arrowPoolRenderers[i].sharedMaterial = lightArrowMaterial;
								break;
							case ArrowState.Highlight:
								_arrowPoolRenderers[i].sharedMaterial = highlightArrowMaterial;
								break;
							case ArrowState.MidlightAfter:
								_arrowPoolRenderers[i].sharedMaterial = lightArrowMaterial2;
								break;
						}

						i++;
					}

					j++;
				}
				else
				{
					_arrowPoolRenderers[i].enabled = false;
					i++;
				}
			}
		}


		#endregion
	}
}
