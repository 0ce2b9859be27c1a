/*
 * Builds a road centreline as a clamped, uniform B-spline of degree _curveDegree through the
 * children of controlPoints. It then samples the curve into positions and rotations spaced
 * pointsDistance apart along its arc. CalculateVectors must fill knots first, because DeBoor reads
 * them. CalculateCurveLength then caches the control point positions that DeBoor reads and walks
 * the curve parameter in _calculationStep increments, measuring distance and emitting points.
 * TrafficRoadControlPoint components can override the spacing near their own point.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ParkingGame.Traffic_v2
{
    public class TrafficRoad : MonoBehaviour
    {
        public static bool TrafficEditor;
        public static bool GenerateGPS;
        public static bool AddSigns;

        public int forwardLinesCount = 1;
        public int backwardLinesCount = 1;
        public float lineWidth = 5f;
        public float distanceBetweenDirections = 0f;
        public float distanceBetweenLines = 0f;
        public float pointsDistance = 20f;
        
        private int _curveDegree = 2;
        // ControlPoints parent game object
        public Transform controlPoints;
        public Transform trafficPoints;
        public Transform gpsPoints;
        public Transform pavementPoints;

        public bool pavementOnLeft;
        public bool pavementOnRight;

        public float leftPavementDistance = 7f;
        public float rightPavementDistance = 7f;
        public float pavementHeight = 0.5f;

        public float outgoingPavementOffset;
        public float incomingPavementOffset;

        private float _calculationStep = 0.002f;


        private int[] knots;

        List<Vector3> positions = new List<Vector3>();
        List<Quaternion> rotations = new List<Quaternion>();

        private List<Vector3> _controlPointsPositions = new List<Vector3>();
        private List<TrafficRoadControlPoint> _controlPointScripts = new List<TrafficRoadControlPoint>();

        /// <summary>
        /// Builds the knot vector: _curveDegree+1 zeros, then steps of 1, then repeats of the last
        /// value. Example: 5 control points and degree 2 give [0,0,0,1,2,3,3,3], so the curve
        /// parameter runs from 0 to 3.
        /// </summary>
        private void CalculateVectors()
        {
            knots = new int[_curveDegree + controlPoints.childCount + 1];
            int knotValue = 0;
            for (int i = 0; i < _curveDegree + controlPoints.childCount + 1; i++)
            {
                if (i > _curveDegree)
                {
                    if (i <= controlPoints.childCount)
                    {
                        knotValue = knots[i] = knotValue + 1;
                    }
                    else
                    {
                        knots[i] = knotValue;
                    }
                }
                else
                {
                    knots[i] = knotValue;
                }
            }
        }

        /// <summary>
        /// Walks the curve in steps of _calculationStep, adds a point each time the arc length
        /// passes the spacing, and returns the total length.
        /// </summary>
        private float CalculateCurveLength()
        {
            // The caches are rebuilt on every call, so control point edits are picked up; DeBoor
            // reads _controlPointsPositions and needs this step to run first.
            _controlPointsPositions.Clear();
            _controlPointScripts.Clear();
            positions.Clear();
            rotations.Clear();
            for (int i = 0; i < controlPoints.childCount; i++)
            {
                _controlPointsPositions.Add(controlPoints.GetChild(i).position);
                _controlPointScripts.Add(controlPoints.GetChild(i).GetComponent<TrafficRoadControlPoint>());
            }

            Vector3 drawFrom = _controlPointsPositions[0];
            Vector3 drawTo = Vector3.zero;

            float totalDistance = 0f;
            float currentDistance = 0f;
            float stepDistance = 0f;

            // Calculation step must be above zero, otherwise we will stuck in infinity loop
            if (_calculationStep <= 0f)
                _calculationStep = 0.1f;

            // A spacing of zero or below is replaced by 1.
            if (pointsDistance <= 0f)
                pointsDistance = 1f;

            float currentPointsDistance = pointsDistance;
            positions.Add(drawFrom);
            // The (int) cast gives segment 0 for any step below 1, so the first rotation looks
            // from the start point toward the curve one step further on.
            Vector3 tmpPos = DeBoor(_curveDegree, (int) _calculationStep, (_calculationStep));
            rotations.Add(Quaternion.LookRotation(tmpPos - drawFrom, Vector3.up));

            float curveParameter = 0f;
            // The loop stops before the last knot value, which keeps (int) curveParameter plus
            // _curveDegree inside the control point list.
            for (curveParameter = 0f; curveParameter < knots[_curveDegree + controlPoints.childCount]; curveParameter += _calculationStep)
            {
                drawTo = DeBoor(_curveDegree, (int) curveParameter, curveParameter);
                TrafficUtils.DrawGLLine(drawFrom, drawTo, Color.white);

                // totalDistance adds up straight chords between samples, so it approximates the
                // arc length more closely as _calculationStep shrinks.
                stepDistance = Vector3.Distance(drawFrom, drawTo);

                totalDistance += stepDistance;
                currentDistance += stepDistance;

                currentPointsDistance = pointsDistance;
                // In the first half of segment 0 the first control point's override applies.
                // Otherwise segment k uses point k+1, and in the second half of the last segment
                // the final point. Example with 5 points: u=0.3 uses point 0, u=1.2 uses point 2,
                // u=2.4 uses point 3 and u=2.7 uses point 4.
                int currentIndex = (int) curveParameter;
                if (currentIndex == 0 && (curveParameter - currentIndex <= 0.5f) && _controlPointScripts[currentIndex] != null &&
                    _controlPointScripts[currentIndex].overrideDistance)
                {
                    currentPointsDistance = _controlPointScripts[currentIndex].pointsDistance;
                }
                else if (currentIndex > 0 || curveParameter - currentIndex > 0.5f)
                {
                    currentIndex = Mathf.Clamp(currentIndex + 1, 0, _controlPointScripts.Count);
                    if (currentIndex == _controlPointScripts.Count - 2 && (curveParameter - (int) curveParameter > 0.5f))
                        currentIndex = Mathf.Clamp(currentIndex + 1, 0, _controlPointScripts.Count);

                    if (_controlPointScripts[currentIndex] != null && _controlPointScripts[currentIndex].overrideDistance)
                    {
                        currentPointsDistance = _controlPointScripts[currentIndex].pointsDistance;
                    }
                }

                // The remainder carries over: with spacing 20, an accumulated 20.3 emits a point
                // and keeps 0.3 toward the next one.
                if (currentDistance >= currentPointsDistance)
                {
                    currentDistance -= currentPointsDistance;
                    positions.Add(drawTo);

                    float index = curveParameter - _calculationStep;
                    tmpPos = DeBoor(_curveDegree, (int) index, index);
                    // Each emitted point faces along the direction from the sample one step
                    // earlier.
                    rotations.Add(Quaternion.LookRotation(drawTo - tmpPos, Vector3.up));
                }

                drawFrom = drawTo;
            }

            // Leftover arc longer than half the spacing gets an extra point. Either way, the next
            // line snaps the final point to the last sample. Example: spacing 20 and length 95 add
            // an end point after 80; length 88 moves the point at 80 to the end.
            if (currentDistance > currentPointsDistance / 2f)
            {
                positions.Add(drawTo);
                rotations.Add(Quaternion.LookRotation(drawTo - tmpPos, Vector3.up));
            }

            positions[positions.Count - 1] = drawTo;

            // Looking back two steps gives a valid direction even though curveParameter has passed
            // the end.
            var lookBackParameter = curveParameter - _calculationStep * 2f;
            tmpPos = DeBoor(_curveDegree, (int) lookBackParameter, lookBackParameter);
            rotations[rotations.Count - 1] = Quaternion.LookRotation(drawTo - tmpPos, Vector3.up);

            return totalDistance;
        }

        // r, current curve degree
        // i, start position minus two
        // u, current offset from i
        public Vector3 DeBoor(int r, int i, float u)
        {
            if (r == 0)
            {
                return _controlPointsPositions[i];
            }
            else
            {
                // Cox-de Boor blend using knots up to index i+_curveDegree+1. Example at u=0.5
                // with knots [0,0,0,1,2,...]: the first level gives 0.5·P0+0.5·P1 and
                // 0.75·P1+0.25·P2, and the final blend weighs P0, P1 and P2 as 0.25, 0.625 and
                // 0.125.
                float alpha = (u - knots[i + r]) / (knots[i + _curveDegree + 1] - knots[i + r]);
                return DeBoor(r - 1, i, u) * (1f - alpha) + DeBoor(r - 1, i + 1, u) * alpha;
            }
        }
    }
}
