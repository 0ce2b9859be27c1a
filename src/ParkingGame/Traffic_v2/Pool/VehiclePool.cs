/*
 * Serializable data holders that Unity can save and edit in the inspector. Each one pairs a
 * traffic vehicle type's prefab, or a pedestrian prefab, with a default pool size. It also keeps a
 * list that maps device performance classes to pool sizes. The classes hold fields only and have
 * no methods.
 */
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.TrafficCommon;
using Performance;

namespace ParkingGame.Traffic_v2.Pool
{
  [System.Serializable]
  public class VehiclePool
  {
    public DevicePerformanceClass devicePerformance;
    public int vehiclePoolSize = 10;
  }

  [System.Serializable]
  public class PedestrianPool
  {
    public DevicePerformanceClass devicePerformance;
    public int pedestrianPoolSize = 10;
  }

  [System.Serializable]
  public class TrafficVehiclePoolData
  {
    public TrafficVehicleType vehicleType;
    public GameObject vehiclePrefab;
    public int defaultVehiclePool;
    public List<VehiclePool> vehiclePool = new List<VehiclePool>();
  }

  [System.Serializable]
  public class PedestrianPoolData
  {
    public GameObject pedestrianPrefab;
    public int defaultPedestrianPool;
    public List<PedestrianPool> pedestrianPool = new List<PedestrianPool>();
  }
}
