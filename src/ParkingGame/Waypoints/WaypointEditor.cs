/*
 * Edit-mode component that holds a base name for waypoints.
 */
using UnityEngine;

namespace ParkingGame.Waypoints
{
	[ExecuteInEditMode]
	public class WaypointEditor : MonoBehaviour
	{
		public string baseName = "Waypoint";
	}
}
