using CyroRex;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;

namespace ParkingGame.Levels
{
	/// <summary>
	/// Follow-the-leader finish: the player must keep behind the leading vehicle (the ghost car
	/// unless one is set) and finishes by visiting every waypoint. The distance drives the
	/// FollowIndicator bar; leaving the right distance for longer than distanceWarningTime fails
	/// the level.
	/// </summary>
	public class FollowVehicleFinish : GameFinishMonitor
	{
		public Transform leadingVehicle;
		public float minDistance = 5f;
		public float maxDistance = 40f;
		public float distanceWarningTime = 5f;

		private bool subscribed;

		protected override void Update()
		{
			if (Application.isPlaying)
			{
				if (!subscribed && FollowIndicator.Instance != null)
				{
					subscribed = true;
					FollowIndicator.Instance.WarningDistanceChanged += HandleWarningDistanceChanged;
					FollowIndicator.Instance.DistanceTimePassed += HandleDistanceTimePassed;
				}

				Transform leader = GetLeadingVehicle();
				if (GameManager.Instance.IsGameStarted && leader != null && GameManager.Instance.Vehicle != null && FollowIndicator.Instance != null)
				{
					float distance = Vector3.Distance(GameManager.Instance.Vehicle.transform.position, leader.position);
					// Close to the leader fills the bar, far from it empties it.
					FollowIndicator.Instance.Progress = 1f - Mathf.InverseLerp(minDistance, maxDistance, distance);
				}
			}

			base.Update();
		}

		protected override void OnDestroy()
		{
			if (subscribed && FollowIndicator.Instance != null)
			{
				FollowIndicator.Instance.WarningDistanceChanged -= HandleWarningDistanceChanged;
				FollowIndicator.Instance.DistanceTimePassed -= HandleDistanceTimePassed;
			}

			base.OnDestroy();
		}

		protected override bool CanEndGame()
		{
			return WaypointManager.Instance != null && WaypointManager.Instance.Count > 0 && WaypointManager.Instance.VisitedAll;
		}

		private Transform GetLeadingVehicle()
		{
			if (leadingVehicle != null)
			{
				return leadingVehicle;
			}

			if (GhostManager.Instance != null && GhostManager.Instance.IsLoaded && GhostManager.Instance.ghostCar != null)
			{
				return GhostManager.Instance.ghostCar.transform;
			}

			return null;
		}

		private void HandleWarningDistanceChanged(FollowIndicator.DistanceBracket bracket)
		{
			if (!GameManager.Instance.IsGameStarted)
			{
				return;
			}

			if (bracket == FollowIndicator.DistanceBracket.JustRight)
			{
				FollowIndicator.Instance.HideDistanceTimer();
			}
			else
			{
				FollowIndicator.Instance.ShowDistanceTimer(distanceWarningTime);
			}
		}

		private void HandleDistanceTimePassed()
		{
			if (GameManager.Instance.IsGameStarted)
			{
				GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
			}
		}
	}
}
