/*
 * Empty edit-mode component that marks a group of waypoints.
 */
using UnityEngine;

namespace ParkingGame.Waypoints
{
	[ExecuteInEditMode]
	public class WaypointGroupEditor : MonoBehaviour
	{
	}
}
