using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using UnityEngine;

namespace ParkingGame.Waypoints
{
	/// <summary>
	/// Bus stop: arriving at the active stop shows the door button; opening the doors runs the stop
	/// cutscene, which visits this stop and sets the time to reach the next one.
	/// </summary>
	public class BusStop : Waypoint
	{
		public Transform CamPos;
		public float busOutsideCameraYaw;
		public float busOutsideCameraDistance = 10f;
		public float busOutsideCameraPich = 20f;
		public float timeToNextStop = 60f;

		public override void OnTriggerEnter(Collider collider)
		{
			if (collider.gameObject.layer == vehicleLayer && !GameManager.Instance.IsPaused && !IsVisited
				&& WaypointManager.Instance.ActiveWaypoint == this
				&& ComfortPoints.Instance != null && ComfortPoints.Instance.ChangeDoorButton != null)
			{
				ComfortPoints.Instance.ChangeDoorButton.gameObject.SetActive(true);
			}
		}

		public void ActivateNextBusStop()
		{
			VisitWaypoint();
		}

		public void ResetTargeTime()
		{
			ComfortPoints.Instance.NextBusStopTime = GameManager.Instance.ElapsedTime + timeToNextStop;
		}
	}
}
