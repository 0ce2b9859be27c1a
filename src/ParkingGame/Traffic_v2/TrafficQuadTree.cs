/*
 * Spatial index of traffic points keyed by cachedGlobalPosition. Each node is a cube; a leaf holds
 * up to eight points, and a ninth insert splits it into eight child cubes and moves its points
 * down. A leaf has null _children, and a split node has null _points. QueryForNearestPoints
 * returns the bucket around a position, and QueryRange collects the points inside a box.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class TrafficQuadTree
    {
        private const int QT_NODE_CAPACITY = 8;
        private Bounds _bounds;
        private List<TrafficPointData> _points = new List<TrafficPointData>();
        private List<TrafficQuadTree> _children;
        
        /// <summary>
        /// The box is widened to a cube of its largest side around the same centre, so size (100,
        /// 10, 40) becomes (100, 100, 100).
        /// </summary>
        public TrafficQuadTree(Bounds bounds)
        {
            _bounds = bounds;
            _bounds.size = new Vector3(Mathf.Max(_bounds.size.x, _bounds.size.y, _bounds.size.z),
                Mathf.Max(_bounds.size.x, _bounds.size.y, _bounds.size.z), Mathf.Max(_bounds.size.x, _bounds.size.y, _bounds.size.z));
        }

        public bool Insert(TrafficPointData point)
        {
            if (!_bounds.Contains(point.cachedGlobalPosition))
            {
                return false;
            }
            
            // Duplicates are compared by reference, since TrafficPointData does not override
            // Equals; they are ignored but still reported as inserted.
            if (_points != null && _points.Count < QT_NODE_CAPACITY)
            {
                if (!_points.Contains(point))
                    _points.Add(point);
                            
                return true;
            }

            // On the first overflow the node splits, and the new point then goes to the first
            // child whose cube contains it.
            if (_children == null)
            {
                SubDivide();
            }
                    
            for (int i = 0; i < _children.Count; i++)
            {
                if (_children[i].Insert(point))
                {
                    return true;
                }
            }

            Debug.LogError("TrafficQuadTree: Point not inserted!!!");
            return false;
        }
        
        private void SubDivide()
        {
            _children = new List<TrafficQuadTree>();

            // Extents are half the side, so each child has half the parent's side. Example: a
            // 100-unit cube centred at the origin gives children 50.005 units wide, centred at ±25
            // on each axis.
            float size = _bounds.extents.x;
            Vector3 centerOffset = _bounds.center - new Vector3(size / 2f, size / 2f, size / 2f);
            
            for (int x = 0; x < 2; x++)
            {
                for (int z = 0; z < 2; z++)
                {
                    for (int y = 0; y < 2; y++)
                    {
                        Bounds bounds = new Bounds();
                        bounds.center = centerOffset + new Vector3(x * size, y * size, z * size);
                        // Slightly larger than half, so float rounding leaves no gap between
                        // children for points on a dividing plane.
                        bounds.size = new Vector3(size, size, size) * 1.0001f;

                        _children.Add(new TrafficQuadTree(bounds));
                    }
                }
            }

            // Existing points are pushed into the children, then _points is set to null to mark
            // this node as split.
            for (int i = 0; i < _points.Count; i++)
            {
                bool assigned = false;
                for (int j = 0; j < _children.Count; j++)
                {
                    if (_children[j].Insert(_points[i]))
                    {
                        assigned = true;
                        break;
                    }
                }
                
                if(!assigned)
                    Debug.LogError("TrafficQuadTree: AfterSubdivide point not assigned to child!!!");
            }

            _points = null;
        }
        
        /// <summary>
        /// Returns false only when pos is outside this node. Otherwise it adds the points of the
        /// leaf around pos; if result is still empty, it adds every point under this node instead,
        /// so an empty leaf still yields nearby candidates. A result that is not empty when passed
        /// in prevents that fallback.
        /// </summary>
        public bool QueryForNearestPoints(Vector3 pos, ref List<TrafficPointData> result)
        {
            if (!_bounds.Contains(pos))
            {
                return false;
            }

            if (_points != null)
            {
                result.AddRange(_points);

                return true;
            }

            int i = 0;
            while (i < _children.Count && !_children[i].QueryForNearestPoints(pos, ref result))
            {
                i++;
            }

            if (result.Count == 0)
            {
                for (int j = 0; j < _children.Count; j++)
                {
                    result.AddRange(_children[j].GetAllPoints());
                }
            }
            return true;
        }

        /// <summary>
        /// Recursively gathers every point under this node into a new list.
        /// </summary>
        public List<TrafficPointData> GetAllPoints()
        {
            List<TrafficPointData> result = new List<TrafficPointData>();
            if (_points != null)
            {
                result.AddRange(_points);
            }
            else
            {
                for (int j = 0; j < _children.Count; j++)
                {
                    result.AddRange(_children[j].GetAllPoints());
                }
            }

            return result;
        }

        //Find all trafficPoints in specified range
        public void QueryRange(Bounds range, ref List<TrafficPointData> result)
        {
            // Subtrees outside the range are skipped whole, and leaves test each point on its own.
            if (!_bounds.Intersects(range))
            {
                return;
            }

            if (_points != null)
            {
                for (int p = 0; p < _points.Count; p++)
                {
                    if (range.Contains(_points[p].cachedGlobalPosition))
                    {
                        result.Add(_points[p]);
                    }
                }
                return;
            }

            for (int i = 0; i < _children.Count; i++)
            {
                _children[i].QueryRange(range, ref result);
            }
        }
    }
}
