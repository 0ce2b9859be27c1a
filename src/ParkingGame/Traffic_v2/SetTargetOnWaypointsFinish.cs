/*
 * Links the end of a waypoint run to the traffic GPS. When the level loads, it looks up the
 * traffic point closest to this object. Once WaypointManager reports that all waypoints have been
 * visited, it makes that point the GPS target, passing this object's position.
 */
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2;
using ParkingGame.Waypoints;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class SetTargetOnWaypointsFinish : MonoBehaviour
    {
        private TrafficPointData _targetTrafficPoint;

        private void Awake()
        {
            if (GameManager.Instance != null)
                GameManager.Instance.LevelLoaded += OnLevelLoaded;
            
            if (WaypointManager.Instance != null)
                WaypointManager.Instance.allWaypointsVisited += OnWaypointsFinish;
        }

        private void OnDestroy()
        {
            if (GameManager.Instance != null)
                GameManager.Instance.LevelLoaded -= OnLevelLoaded;
        }

        private void OnLevelLoaded()
        {
            // The null check limits the lookup to the first LevelLoaded that finds a point; later
            // loads keep the stored point.
            if (TrafficGPS.Instance != null && _targetTrafficPoint == null)
            {
                _targetTrafficPoint = TrafficGPS.Instance.FindClosestTrafficPoints(transform.position, false);
            }
        }

        private void OnWaypointsFinish()
        {
            // If no point was found, finishing the waypoints leaves the GPS target unchanged.
            if (_targetTrafficPoint != null)
                TrafficGPS.Instance.SetTargetPoint(_targetTrafficPoint, transform.position);
        }
    }
}
