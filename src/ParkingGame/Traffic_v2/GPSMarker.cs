using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// A marker on the map or minimap. It follows a target transform, turning with it, or stays at a set
    /// world position. A map marker (isMap) is placed in the map's plane, scaled by modifier like
    /// GPSPath; otherwise it keeps its own height above the scene.
    /// </summary>
    public class GPSMarker : MonoBehaviour
    {
        public bool isMap;
        public float modifier = 0.5f;

        protected Transform followTarget;
        protected Transform markerTransform;

        protected virtual void Awake()
        {
            markerTransform = transform;
        }

        public void SetTarget(Transform target)
        {
            followTarget = target;
            UpdatePosition();
        }

        public void SetTargetPosition(Vector3 position)
        {
            followTarget = null;
            PlaceAt(position);
        }

        protected virtual void LateUpdate()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (followTarget == null)
            {
                return;
            }

            PlaceAt(followTarget.position);

            Vector3 euler = markerTransform.eulerAngles;
            if (isMap)
            {
                euler.z = -followTarget.eulerAngles.y;
            }
            else
            {
                euler.y = followTarget.eulerAngles.y;
            }
            markerTransform.eulerAngles = euler;
        }

        private void PlaceAt(Vector3 position)
        {
            if (markerTransform == null)
            {
                markerTransform = transform;
            }

            if (isMap)
            {
                markerTransform.localPosition = new Vector3(position.x * modifier, position.z * modifier, 0f);
            }
            else
            {
                markerTransform.position = new Vector3(position.x, markerTransform.position.y, position.z);
            }
        }
    }
}
