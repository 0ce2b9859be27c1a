namespace ParkingGame.Waypoints
{
	/// <summary>
	/// Also the index into Waypoint.waypointVisualPathTab.
	/// </summary>
	public enum WaypointVisualType
	{
		Default = 0,
		Ring = 1,
		Letterbox = 2,
		Column = 3
	}
}
