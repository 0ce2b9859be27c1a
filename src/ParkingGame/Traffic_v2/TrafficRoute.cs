/*
 * Serializable route description: group references stored as GUID strings, spawn points, route
 * type and road-end action, plus a runtime-only list of resolved groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Represents a route for traffic
    /// </summary>
    [Serializable]
    public class TrafficRoute
    {
        [NonSerialized]
        public List<TrafficLineGroup> groups = new List<TrafficLineGroup>();
        [SerializeField] private bool triggered;
        
        [SerializeField] private List<string> groupsGUIDS = new List<string>();
        [SerializeField] private List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
        [SerializeField] private RouteType routeType;
        [SerializeField] private RoadEndAction roadEndAction;
        
        public bool Triggered { get => triggered; set => triggered = value; }
        /// <summary>
        /// When the stored list is null, these getters return a new empty list without storing it,
        /// so items added to that list are lost.
        /// </summary>
        public List<string> GroupsGUIDS { get => groupsGUIDS != null? groupsGUIDS : new List<string>() ; set => groupsGUIDS = value; }
        public List<SpawnPoint> SpawnPoints { get => spawnPoints != null? spawnPoints : new List<SpawnPoint>(); set => spawnPoints = value; }
        public RouteType RouteType { get => routeType; set => routeType = value; }
        public RoadEndAction RoadEndAction { get => roadEndAction;  set => roadEndAction = value; }
    }
}
