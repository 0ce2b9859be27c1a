using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public static class TrafficUtils
    {
        /// <summary>
        /// Returns a shuffled copy; the given list is left as it is.
        /// </summary>
        public static List<T> ShuffleList<T>(List<T> list)
        {
            List<T> result = new List<T>(list);

            for (int i = result.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T tmp = result[i];
                result[i] = result[j];
                result[j] = tmp;
            }

            return result;
        }

        /// <summary>
        /// Quadratic Bezier from p0 to p1 through the control point.
        /// </summary>
        public static Vector3 Bezier2(Vector3 p0, Vector3 p1, Vector3 control, float t)
        {
            float u = 1f - t;
            return u * u * p0 + 2f * u * t * control + t * t * p1;
        }

        /// <summary>
        /// Cubic Bezier from p0 to p1; control1 shapes the start and control2 the end.
        /// </summary>
        public static Vector3 Bezier3(Vector3 p0, Vector3 p1, Vector3 control1, Vector3 control2, float t)
        {
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * control1 + 3f * u * t * t * control2 + t * t * t * p1;
        }

        /// <summary>
        /// True when the groups are side lanes of each other. False when either is null.
        /// </summary>
        public static bool IsNeighbor(TrafficLineGroup group, TrafficLineGroup other)
        {
            if (group == null || other == null || group == other)
            {
                return false;
            }

            return group.SideLines.Contains(other) || other.SideLines.Contains(group);
        }

        /// <summary>
        /// Projects the point onto the line through a and b. The result may lie outside the segment.
        /// </summary>
        public static Vector3 ClosestPointOnLine(Vector3 a, Vector3 b, Vector3 point)
        {
            Vector3 direction = b - a;
            float sqrLength = direction.sqrMagnitude;

            if (sqrLength == 0f)
            {
                return a;
            }

            return a + direction * (Vector3.Dot(point - a, direction) / sqrLength);
        }

        /// <summary>
        /// Maps the value from the input range onto the output range, clamped to the output range.
        /// </summary>
        public static float Range(float inMin, float inMax, float outMin, float outMax, float value)
        {
            float t = inMax != inMin ? Mathf.Clamp01((value - inMin) / (inMax - inMin)) : 0f;
            return Mathf.Lerp(outMin, outMax, t);
        }

        public static void DrawGLLine(Vector3 from, Vector3 to, Color color)
        {
            Debug.DrawLine(from, to, color);
        }

        public static void DrawGLCube(Vector3 position, float size, Color color)
        {
            Vector3 halfSize = Vector3.one * (size * 0.5f);
            Vector3[] corners = new Vector3[8];

            for (int i = 0; i < 8; i++)
            {
                corners[i] = position + new Vector3((i & 1) == 0 ? -halfSize.x : halfSize.x, (i & 2) == 0 ? -halfSize.y : halfSize.y, (i & 4) == 0 ? -halfSize.z : halfSize.z);
            }

            for (int i = 0; i < 8; i++)
            {
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    if ((i & bit) == 0)
                    {
                        Debug.DrawLine(corners[i], corners[i | bit], color);
                    }
                }
            }
        }
    }
}
