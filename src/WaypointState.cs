/*
 * Serializable object state that holds a single waypointChangeTime value.
 */
using UnityEngine;

[System.Serializable]
public class WaypointState : IObjectState
{
    public float waypointChangeTime;
}
