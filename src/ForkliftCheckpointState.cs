/*
 * Holds a forklift checkpoint's saved waypoint change time and three tracked boolean value
 * changes.
 */
using UnityEngine;

public class ForkliftCheckpointState : IObjectState
{
    public float waypointChangeTime;
	public ValueChangeTracker<bool> scriptEnabledChanges;
	public ValueChangeTracker<bool> isActiveChanges;
	public ValueChangeTracker<bool> playedAnimationChanges;
}
