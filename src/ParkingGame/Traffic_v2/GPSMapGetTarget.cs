/*
 * Turns a click on the GPS map into a navigation target. The click's local position in the map
 * rectangle is scaled back into world X/Z. It is then snapped to the closest traffic point, and
 * both the point and the raw position are passed to TrafficGPS.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ParkingGame.Traffic_v2
{
    public class GPSMapGetTarget : MonoBehaviour, IPointerClickHandler
    {
        public float multipler = 0.5f;

        private RectTransform _rectTransform;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (TrafficGPS.Instance == null)
                return;

            Vector2 localPos;
            // The conversion returns false when the pointer ray does not hit the rectangle's
            // plane, and the click is then ignored.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, eventData.position,
                    eventData.pressEventCamera, out localPos))
            {
                // This undoes the map scaling: local (50, -20) with multipler 0.5 becomes world
                // (100, 0, -40). It mirrors GPSPath.TransformPosition when multipler and modifier
                // are equal.
                Vector3 target = new Vector3(localPos.x / multipler, 0, localPos.y / multipler);
                TrafficPointData closest = TrafficGPS.Instance.FindClosestTrafficPoints(target, false);
                TrafficGPS.Instance.SetTargetPoint(closest, target);
            }
        }
    }
}
