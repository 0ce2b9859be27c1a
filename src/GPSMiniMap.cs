/*
 * Registers itself with TrafficGPS on Awake. For each traffic car passed to RegisterTrafficCar, it
 * creates an inactive child marker that tracks that car and returns the marker's GameObject.
 */
using ParkingGame.Traffic_v2;
using UnityEngine;

public class GPSMiniMap : MonoBehaviour
{

    public GameObject trafficCarIconPrefab;

    void Awake()
    {
        TrafficGPS.Instance.Minimap = this;
    }

    public GameObject RegisterTrafficCar(Transform target)
    {
        var marker = Instantiate(trafficCarIconPrefab).GetComponent<GPSMarker>();
        marker.transform.parent = transform;
        marker.gameObject.SetActive(false);
        marker.SetTarget(target);
        return marker.gameObject;
    }

}
