/*
 * Once a level loads, sets the traffic GPS target to the traffic point closest to this object. It
 * subscribes in Awake and unsubscribes in OnDestroy, skipping both when no GameManager exists.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	public class SetTargetOnVehicleLoaded : MonoBehaviour 
	{
		void Awake()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.LevelLoaded += OnLevelLoaded;
			}
		}

		void OnDestroy()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.LevelLoaded -= OnLevelLoaded;
			}
		}

		void OnLevelLoaded()
		{
			if (TrafficGPS.Instance != null)
			{
				TrafficPointData pointData = TrafficGPS.Instance.FindClosestTrafficPoints(transform.position, false);
				TrafficGPS.Instance.SetTargetPoint(pointData, transform.position);
			}
		}
	}
}
