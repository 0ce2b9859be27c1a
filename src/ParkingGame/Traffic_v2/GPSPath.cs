/*
 * GPSPath builds a ribbon mesh along TrafficGPS's current route and rebuilds it whenever
 * TrafficGPS raises onPatchChanged. The route is held as chunkCount left/right vertex pairs that
 * stay the same count. Corners are widened so the strip keeps a constant width, and unused pairs
 * collapse onto the last used pair. With isMap set, vertices are flattened into canvas X/Y and
 * redrawn through a CanvasRenderer. Otherwise the mesh sits in world space on a MeshFilter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ParkingGame.Traffic_v2
{
    public class GPSPath : MonoBehaviour
    {
        /// <summary>
        /// This is the number of left/right vertex pairs, and so the most route points that can be
        /// drawn. With 100, any route point past the 100th is dropped.
        /// </summary>
        public int chunkCount = 100;
        /// <summary>
        /// Scale applied from world units to map units when isMap is set.
        /// </summary>
        public float modifier = 0.5f;

        private MeshFilter _meshFilter;
        private CanvasRenderer _canvasRenderer;
        private Mesh _mesh;
        public Vector3[] _vericles;
        private List<UIVertex> _listVerticles;

        public Material pathMaterial;
        public bool isMap;

        private void Awake()
        {
            // Each chunk is a pair of vertices, left and right of a route point.
            _vericles = new Vector3[chunkCount * 2];
            CreateMesh();
            if (isMap)
                _canvasRenderer = GetComponent<CanvasRenderer>();
            else
            {
                _meshFilter = GetComponent<MeshFilter>();
                _meshFilter.mesh = _mesh;
            }

            // TrafficGPS.Instance must exist before this Awake.
            TrafficGPS.Instance.onPatchChanged += UpdatePath;
        }

        private void CreateMesh()
        {
            _mesh = new Mesh();
            _mesh.name = "GPS path";
            _mesh.vertices = _vericles;

            // Each step joins pair i to pair i + 1 with two triangles, (2i, 2i+2, 2i+1) and (2i+1,
            // 2i+2, 2i+3), because j advances twice per outer step. With 100 chunks that gives 99
            // quads and 594 indices.
            int[] triangles = new int[(chunkCount - 1) * 6];
            for (int i = 0, j = 0, k = 0; i < chunkCount - 1; i++, j++)
            {
                for (int m = 0; m < 1; m++, j++)
                {
                    triangles[k] = j;

                    triangles[k + 3] = triangles[k + 2] = j + 1;
                    triangles[k + 4] = triangles[k + 1] = j + 2;
                    triangles[k + 5] = j + 2 + 1;

                    k += 6;
                }
            }

            Vector2[] UVs = new Vector2[_vericles.Length];
            // The UV pattern repeats every four vertices, which is two pairs, so the texture tiles
            // once per two chunks.
            for (int i = 0; i < UVs.Length && i + 3 < UVs.Length; i += 4)
            {
                UVs[i] = new Vector2(0, 0);
                UVs[i + 1] = new Vector2(1, 0);
                UVs[i + 2] = new Vector2(0, 1);
                UVs[i + 3] = new Vector2(1, 1);
            }

            _mesh.uv = UVs;

            _mesh.triangles = triangles;
            _mesh.RecalculateNormals();
        }

        private void UpdatePath()
        {
            // With fewer than two route points, every vertex is placed at the origin. The mesh is
            // left degenerate and shows nothing.
            if (TrafficGPS.Instance.pathPointsPositions == null || TrafficGPS.Instance.pathPointsPositions.Count < 2)
            {
                for (int i = 0; i < _vericles.Length; i++)
                {
                    _vericles[i].x = 0;
                    _vericles[i].y = 0;
                    _vericles[i].z = 0;
                }
            }
            else
            {
                Vector3 cornerDirection = Vector3.zero;
                float cornerOffset = 0;
                float halfWidth = 3f;

                int vIndex = 0;

                // The first pair is offset straight out from point 0 by halfWidth, at right angles
                // to the first segment.
                var v = (TrafficGPS.Instance.pathPointsPositions[0] -
                         TrafficGPS.Instance.pathPointsPositions[1]).normalized;
                var perp = Vector3.Cross(v, Vector3.up);
                _vericles[vIndex] = (isMap)
                    ? (TransformPosition(TrafficGPS.Instance.pathPointsPositions[0] - perp * halfWidth))
                    : TrafficGPS.Instance.pathPointsPositions[0] - perp * halfWidth;

                _vericles[vIndex + 1] = (isMap)
                    ? (TransformPosition(TrafficGPS.Instance.pathPointsPositions[0] + perp * halfWidth))
                    : TrafficGPS.Instance.pathPointsPositions[0] + perp * halfWidth;

                for (int i = 0; i < TrafficGPS.Instance.pathPointsPositions.Count - 1; i++)
                {
                    // This stops once every pair is filled, which truncates long routes.
                    if (vIndex >= 2 * chunkCount - 1) break;
                    v = (TrafficGPS.Instance.pathPointsPositions[i] -
                         TrafficGPS.Instance.pathPointsPositions[i + 1]).normalized;
                    Vector3 v2;
                    // At the last point there is no next segment. v2 then equals -v, the corner
                    // direction is v and the angle is 180 degrees, so the offset is plain
                    // halfWidth.
                    if (i >= TrafficGPS.Instance.pathPointsPositions.Count - 2)
                    {
                        v2 = (TrafficGPS.Instance.pathPointsPositions[i + 1] -
                              TrafficGPS.Instance.pathPointsPositions[i]).normalized;
                        cornerDirection = v2 * -1;
                    }
                    else
                    {
                        v2 = (TrafficGPS.Instance.pathPointsPositions[i + 2] -
                              TrafficGPS.Instance.pathPointsPositions[i + 1]).normalized;
                        // The sum of the back-pointing and the negated forward directions bisects
                        // the corner. Its cross product with up gives the offset axis.
                        cornerDirection = v + v2 * -1;
                        cornerDirection.Normalize();
                    }

                    perp = Vector3.Cross(cornerDirection, Vector3.up);
                    // Widens the offset at corners so the edges stay halfWidth away from each
                    // segment: the angle between v and v2 is 180 degrees on a straight line,
                    // giving sin(90) = 1; at 90 degrees it gives 3 / sin(45), about 4.24. A full
                    // reversal gives sin(0) = 0 and an infinite offset.
                    cornerOffset = halfWidth / Mathf.Sin(Vector3.Angle(v, v2) / 2 * Mathf.Deg2Rad);
                    vIndex += 2;
                    // This guards the write once vIndex reaches the end of the array.
                    if (vIndex + 1 < _vericles.Length)
                    {
                        _vericles[vIndex] = (isMap)
                            ? TransformPosition(TrafficGPS.Instance.pathPointsPositions[i + 1] - perp * cornerOffset)
                            : TrafficGPS.Instance.pathPointsPositions[i + 1] - perp * cornerOffset;
                        _vericles[vIndex + 1] = (isMap)
                            ? TransformPosition(TrafficGPS.Instance.pathPointsPositions[i + 1] + perp * cornerOffset)
                            : TrafficGPS.Instance.pathPointsPositions[i + 1] + perp * cornerOffset;
                    }
                }

                // Leftover pairs repeat the last written pair. For example, a three-point route
                // fills pairs 0–2, and pairs 3–99 copy pair 2, so they form zero-area quads.
                for (int i = vIndex + 2; i < 2 * chunkCount; i += 2)
                {
                    _vericles[i] = _vericles[vIndex];
                    _vericles[i + 1] = _vericles[vIndex + 1];
                }
            }

            _mesh.vertices = _vericles;
            _mesh.RecalculateBounds();

            // The CanvasRenderer needs the material and mesh given again after each rebuild. This
            // is skipped while the object is inactive, and OnEnable rebuilds it.
            if (isMap && gameObject.activeInHierarchy)
            {
                _canvasRenderer.Clear();
                _canvasRenderer.SetMaterial(pathMaterial, null);
                _canvasRenderer.SetMesh(_mesh);
            }
        }

        private void OnDisable()
        {
            if (isMap) _canvasRenderer.Clear();
        }

        private void OnEnable()
        {
            // This redraws the map path that OnDisable cleared, as long as the vertex array
            // exists.
            if (isMap && _vericles != null)
            {
                UpdatePath();
            }
        }

        /// <summary>
        /// This maps world X/Z onto canvas X/Y. For example, (10, 4, 20) at 0.5 becomes (5, 10, 0),
        /// so world height is discarded.
        /// </summary>
        private Vector3 TransformPosition(Vector3 pos)
        {
            Vector3 newPos = pos * modifier;
            newPos.y = newPos.z;
            newPos.z = 0;
            return newPos;
        }
    }
}
