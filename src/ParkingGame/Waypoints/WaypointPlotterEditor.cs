/*
 * Connects the generic control point plotter to the waypoint group and waypoint editor components.
 */
using ParkingGame.ECS;
using UnityEngine;

namespace ParkingGame.Waypoints
{
	public class WaypointPlotterEditor : ControlPointPlotterEditor<WaypointGroupEditor, WaypointEditor> { }
}
