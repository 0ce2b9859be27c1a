/*
 * Holds a distance-override flag and a point spacing that defaults to 20.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	public class TrafficRoadControlPoint : MonoBehaviour 
	{
		public bool overrideDistance;
		public float pointsDistance = 20.0f;
	}
}
