using UnityEngine;

namespace ParkingGame.Waypoints
{
	/// <summary>
	/// Marks the field that holds a waypoint's order in its level.
	/// </summary>
	public class WaypointIndexAttribute : PropertyAttribute
	{
		public WaypointIndexAttribute()
		{
		}
	}
}
