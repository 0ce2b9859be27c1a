using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Waypoints
{
	/// <summary>
	/// Keeps the level's waypoints in index order. The active waypoint is the first one not yet
	/// visited; only it is shown, and only its visit counts.
	/// </summary>
	public class WaypointManager : MonoBehaviour
	{
		private static WaypointManager instance;

		public static WaypointManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType(typeof(WaypointManager)) as WaypointManager;
				}
				return instance;
			}
		}

		private readonly List<Waypoint> waypoints = new List<Waypoint>();

		public List<Waypoint> Waypoints
		{
			get { return waypoints; }
		}

		public int Count
		{
			get { return waypoints.Count; }
		}

		public int ActiveWaypointIndex
		{
			get
			{
				for (int i = 0; i < waypoints.Count; i++)
				{
					if (!waypoints[i].IsVisited)
					{
						return i;
					}
				}
				return waypoints.Count;
			}
		}

		public Waypoint ActiveWaypoint
		{
			get
			{
				int index = ActiveWaypointIndex;
				return index < waypoints.Count ? waypoints[index] : null;
			}
		}

		public bool VisitedAll
		{
			get { return ActiveWaypointIndex >= waypoints.Count; }
		}

		/// ACTIONS
		public event Action<Waypoint, bool> WaypointVisited;
		public event Action allWaypointsVisited;
		////////////////////////////////////////////////

		#region UNITY_METHODS
		private void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
		}

		private void Start()
		{
			if (Gameplay.GameManager.Instance != null)
			{
				Gameplay.GameManager.Instance.LevelLoaded += RefreshVisuals;
			}
		}

		private void OnDestroy()
		{
			if (Gameplay.GameManager.Instance != null)
			{
				Gameplay.GameManager.Instance.LevelLoaded -= RefreshVisuals;
			}

			foreach (Waypoint waypoint in waypoints)
			{
				if (waypoint != null)
				{
					waypoint.WaypointVisited -= HandleWaypointVisited;
				}
			}
			waypoints.Clear();

			if (instance == this)
			{
				instance = null;
			}
		}
		#endregion

		public void RegisterClient(Waypoint waypoint)
		{
			if (waypoint == null || waypoints.Contains(waypoint))
			{
				return;
			}

			waypoints.Add(waypoint);
			SortWaypoints();
			waypoint.WaypointVisited += HandleWaypointVisited;

			RefreshVisuals();
		}

		public void RemoveClient(Waypoint waypoint)
		{
			if (waypoints.Remove(waypoint))
			{
				waypoint.WaypointVisited -= HandleWaypointVisited;
			}
		}

		/// <summary>
		/// Called when a waypoint's visited flag was set from outside (rewind): the active waypoint
		/// follows the flags, so only the visuals need refreshing.
		/// </summary>
		public void WaypointStateChanged(Waypoint waypoint)
		{
			RefreshVisuals();
		}

		/// <summary>
		/// Shows the active waypoint and hides all others.
		/// </summary>
		public void RefreshVisuals()
		{
			Waypoint active = ActiveWaypoint;
			foreach (Waypoint waypoint in waypoints)
			{
				if (waypoint != null)
				{
					waypoint.SetActive(waypoint == active ? 1.0f : 0.0f);
				}
			}
		}

		private void SortWaypoints()
		{
			// Stable ordering by index: waypoints sharing an index keep their registration order.
			List<Waypoint> sorted = new List<Waypoint>(waypoints);
			waypoints.Clear();
			waypoints.AddRange(System.Linq.Enumerable.OrderBy(sorted, w => w.Index));
		}

		private void HandleWaypointVisited(Waypoint waypoint)
		{
			if (waypoint.IsVisited || waypoint != ActiveWaypoint)
			{
				return;
			}

			waypoint.IsVisited = true;
			waypoint.SetActive(0.0f);

			Waypoint next = ActiveWaypoint;
			if (next != null)
			{
				next.SetActive(1.0f);
				next.OnBecameActive();
			}

			OnWaypointVisited(waypoint, true);

			if (VisitedAll)
			{
				OnAllWaypointsVisited();
			}
		}

		#region EVENT_INVOKERS
		private void OnWaypointVisited(Waypoint waypoint, bool result)
		{
			if (WaypointVisited != null)
			{
				WaypointVisited(waypoint, result);
			}
		}

		private void OnAllWaypointsVisited()
		{
			if (allWaypointsVisited != null)
			{
				allWaypointsVisited();
			}
		}
		#endregion
	}
}
