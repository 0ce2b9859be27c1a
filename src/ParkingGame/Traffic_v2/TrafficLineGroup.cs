/*
 * Registers a lane or pavement segment with the traffic, pedestrian and GPS managers on Start and
 * removes it on destroy. Start takes GroupId from the size of the group list before adding itself.
 * CachePoints then stamps every point with its index, the GroupId, its world position and
 * rotation, and its distance from the previous point, summing those into lineDistance.
 * CacheConnections fills in missing lengths for the links to the next groups. Unregister keeps
 * each remaining group's GroupId equal to its list index by renumbering the groups after the
 * removed one, together with their points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// One lane (or pavement) segment: points in driving order, stored relative to this transform,
    /// and the connections to the groups that follow it. On Start it registers itself with
    /// TrafficManager, PedestrianManager and TrafficGPS; GroupId is its index in their group lists.
    /// </summary>
    public class TrafficLineGroup : MonoBehaviour
    {
        public string GUID;
        public PointType pointType = PointType.Traffic;
        public List<TrafficPointData> points = new List<TrafficPointData>();
        public List<GroupConnection> NextGroups = new List<GroupConnection>();
        public List<TrafficLineGroup> SideLines = new List<TrafficLineGroup>();

        public TrafficCrossing crossing;
        public CrossroadSide incomingSide;
        public CrossroadSide outgoingSide;
        [Range(0, 10)] public int groupType;

        /// <summary>
        /// Speed limit in km/h.
        /// </summary>
        public float maxAllowedSpeed = 50f;
        public float lineWidth = 4f;
        public bool stopSign;

        [HideInInspector]
        public bool Disabled;

        /// <summary>
        /// Length of the group, the sum of the distances between its points.
        /// </summary>
        [NonSerialized] public float lineDistance;
        [NonSerialized] public bool CachedForOptional;
        [NonSerialized] public float AStarCost;
        [NonSerialized] public TrafficLineGroup AStarParent;
        [NonSerialized] public TrafficLineGroup FinalAStarParent;

        /// <summary>
        /// Stays -1 until Start registers the group; OnDestroy uses -1 to skip groups that were
        /// never registered or were already removed.
        /// </summary>
        public int GroupId { get; private set; } = -1;

        public int ObjectsOnGroup { get; set; }

        /// <summary>
        /// How many slots this group added to gps.MaxSinlePathPoints, so OnDestroy subtracts
        /// exactly that amount.
        /// </summary>
        private int _gpsPathPoints;

        private void Start()
        {
            // A GUID generated here can match no GUID stored in a TrafficRouteContainer route.
            if (string.IsNullOrEmpty(GUID))
            {
                GUID = Guid.NewGuid().ToString();
            }

            TrafficManager trafficManager = TrafficManager.Instance;
            PedestrianManager pedestrianManager = PedestrianManager.Instance;

            // When both managers exist, GroupId is taken from the traffic manager's list.
            List<TrafficLineGroup> groups = trafficManager != null ? trafficManager.trafficGroups
                : pedestrianManager != null ? pedestrianManager.TrafficGroups : null;

            // Count is read before Add, so the group gets the index it lands on: with 3 groups
            // already registered, GroupId is 3.
            GroupId = groups != null ? groups.Count : 0;

            if (trafficManager != null)
            {
                trafficManager.trafficGroups.Add(this);
            }

            if (pedestrianManager != null && pedestrianManager.TrafficGroups != null)
            {
                pedestrianManager.TrafficGroups.Add(this);
            }

            // CachePoints must run first, because it needs GroupId and produces the cached world
            // position of the last point, which CacheConnections reads.
            CachePoints();
            CacheConnections();

            TrafficGPS gps = TrafficGPS.Instance;
            if (gps != null && gps.TrafficGPSPointsData != null && pointType == PointType.Traffic)
            {
                gps.TrafficGPSPointsData.AddRange(points);

                // Room for one arrow every distanceBetweenArrows along this group and its longest
                // connection, so a path over every group once still fits.
                float length = lineDistance;
                for (int i = 0; i < NextGroups.Count; i++)
                {
                    length = Mathf.Max(length, lineDistance + NextGroups[i].transitionLength);
                }

                // Example: 4 points, lineDistance 25, longest connection 10 and
                // distanceBetweenArrows 5 give length 35, so 4 + 7 = 11 slots. A spacing of zero
                // or less counts only the points.
                _gpsPathPoints = points.Count + (gps.distanceBetweenArrows > 0f ? Mathf.CeilToInt(length / gps.distanceBetweenArrows) : 0);
                gps.MaxSinlePathPoints += _gpsPathPoints;
            }
        }

        private void OnDestroy()
        {
            // The group was never registered or was already removed.
            if (GroupId < 0)
            {
                return;
            }

            TrafficManager trafficManager = TrafficManager.Instance;
            if (trafficManager != null)
            {
                Unregister(trafficManager.trafficGroups);
            }

            PedestrianManager pedestrianManager = PedestrianManager.Instance;
            if (pedestrianManager != null && pedestrianManager.TrafficGroups != null)
            {
                Unregister(pedestrianManager.TrafficGroups);
            }

            TrafficGPS gps = TrafficGPS.Instance;
            // _gpsPathPoints is above zero only for Traffic groups that added points to an
            // existing GPS, so a group never subtracts what it did not add.
            if (gps != null && gps.TrafficGPSPointsData != null && _gpsPathPoints > 0)
            {
                // Removes every GPS entry that this group's points list contains.
                gps.TrafficGPSPointsData.RemoveAll(p => points.Contains(p));
                gps.MaxSinlePathPoints -= _gpsPathPoints;
                _gpsPathPoints = 0;
            }

            GroupId = -1;
        }

        /// <summary>
        /// Removes this group and renumbers the groups after it, so that every GroupId stays its
        /// index in the list.
        /// </summary>
        private void Unregister(List<TrafficLineGroup> groups)
        {
            // A group that is not in the list leaves the list unchanged.
            int index = groups.IndexOf(this);
            if (index < 0)
            {
                return;
            }

            groups.RemoveAt(index);

            // Example: removing index 2 from 5 groups moves the former 3 and 4 to 2 and 3; their
            // GroupId and every point's groupId are rewritten, and groups already matching their
            // index are skipped.
            for (int i = index; i < groups.Count; i++)
            {
                if (groups[i] != null && groups[i].GroupId != i)
                {
                    groups[i].GroupId = i;
                    for (int j = 0; j < groups[i].points.Count; j++)
                    {
                        groups[i].points[j].groupId = i;
                    }
                }
            }
        }

        private void CachePoints()
        {
            lineDistance = 0f;

            for (int i = 0; i < points.Count; i++)
            {
                TrafficPointData point = points[i];
                // Point ids and group ids are rewritten on every Start, so any stored values are
                // replaced.
                point.pointId = i;
                point.groupId = GroupId;
                // TransformPoint applies this transform's position, rotation and scale to the
                // local point.
                point.cachedGlobalPosition = transform.TransformPoint(point.position);
                point.cachedGlobalRotation = (transform.rotation * Quaternion.Euler(point.rotation)).eulerAngles;

                // The first point's length belongs to the connection leading into the group.
                if (i > 0)
                {
                    point.transitionLength = Vector3.Distance(points[i - 1].cachedGlobalPosition, point.cachedGlobalPosition);
                    // Example: points at (0,0,0), (3,0,4) and (3,0,10) add 5 and 6, so
                    // lineDistance is 11.
                    lineDistance += point.transitionLength;
                }
            }
        }

        private void CacheConnections()
        {
            if (points.Count == 0)
            {
                return;
            }

            // Every connection starts at the last point of this group.
            Vector3 start = points[points.Count - 1].cachedGlobalPosition;

            for (int i = 0; i < NextGroups.Count; i++)
            {
                GroupConnection connection = NextGroups[i];
                if (connection.group == null || connection.group.points.Count == 0)
                {
                    continue;
                }

                TrafficPointData entry = connection.group.points[0];
                // The entry's world position is computed here because the next group's Start,
                // which caches it, may not have run yet.
                Vector3 end = connection.group.transform.TransformPoint(entry.position);

                // A positive length set in the inspector is kept; only zero or negative lengths
                // are computed.
                if (connection.transitionLength <= 0f)
                {
                    // Line uses the straight distance. Both curve types are measured as a
                    // quadratic curve through curvePoint, which is offset by this group's position
                    // but not rotated or scaled.
                    connection.transitionLength = connection.transitionType == TransitionType.Line
                        ? Vector3.Distance(start, end)
                        : CurveLength(start, end, connection.curvePoint + transform.position);
                }

                // The entry point has length 0 after CachePoints, so the first connection
                // processed that reaches it sets its length.
                if (entry.transitionLength <= 0f)
                {
                    entry.transitionLength = connection.transitionLength;
                }
            }
        }

        private static float CurveLength(Vector3 start, Vector3 end, Vector3 control)
        {
            // Sums 20 straight chords, which gives at most the true curve length; a control point
            // on the straight line yields exactly the distance between the ends.
            const int steps = 20;
            float length = 0f;
            Vector3 previous = start;

            for (int i = 1; i <= steps; i++)
            {
                Vector3 current = TrafficUtils.Bezier2(start, end, control, i / (float)steps);
                length += Vector3.Distance(previous, current);
                previous = current;
            }

            return length;
        }
    }
}
