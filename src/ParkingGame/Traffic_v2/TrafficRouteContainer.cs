/*
 * Resolves each stored route's group GUIDs to the live TrafficLineGroup objects and links spawn
 * points to the route's first group. CacheRoutes builds a GUID lookup from the given groups, then
 * rebuilds every route's group list from its GUIDs, dropping GUIDs that have no match. A route
 * without GUIDs keeps its existing groups, or an empty list if it had none. Each spawn point gets
 * its route's index as RouteId and the point at PointId in the first group, or null when that
 * point does not exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Holds the level's traffic routes and the GUIDs of disabled groups. Routes are stored by
    /// group GUID; CacheRoutes resolves them to the registered groups and points every spawn point
    /// at its traffic point.
    /// </summary>
    public class TrafficRouteContainer : MonoBehaviour
    {
        public List<TrafficRoute> routes = new List<TrafficRoute>();
        public List<string> disabledGroups = new List<string>();

        public void CacheRoutes(List<TrafficLineGroup> groups)
        {
            if (routes == null)
            {
                routes = new List<TrafficRoute>();
            }

            Dictionary<string, TrafficLineGroup> groupsByGuid = new Dictionary<string, TrafficLineGroup>();
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i] != null && !string.IsNullOrEmpty(groups[i].GUID))
                {
                    // Groups that share a GUID overwrite each other, so the last one wins.
                    groupsByGuid[groups[i].GUID] = groups[i];
                }
            }

            for (int i = 0; i < routes.Count; i++)
            {
                TrafficRoute route = routes[i];

                // Routes that have GUIDs get a new list on every call, so groups assigned to them
                // before are replaced.
                if (route.GroupsGUIDS.Count > 0)
                {
                    List<TrafficLineGroup> routeGroups = new List<TrafficLineGroup>();
                    for (int j = 0; j < route.GroupsGUIDS.Count; j++)
                    {
                        TrafficLineGroup group;
                        if (route.GroupsGUIDS[j] != null && groupsByGuid.TryGetValue(route.GroupsGUIDS[j], out group))
                        {
                            routeGroups.Add(group);
                        }
                    }
                    route.groups = routeGroups;
                }
                else if (route.groups == null)
                {
                    route.groups = new List<TrafficLineGroup>();
                }

                List<SpawnPoint> spawnPoints = route.SpawnPoints;
                for (int j = 0; j < spawnPoints.Count; j++)
                {
                    spawnPoints[j].RouteId = i;
                    // Example: if the first group has 5 points, PointId 4 picks the last point,
                    // while PointId 5 or -1 gives null.
                    spawnPoints[j].data = route.groups.Count > 0 && spawnPoints[j].PointId >= 0 && spawnPoints[j].PointId < route.groups[0].points.Count
                        ? route.groups[0].points[spawnPoints[j].PointId]
                        : null;
                }
            }
        }
    }
}
