/*
 * Serializable record describing one traffic spawn point. Unity saves the id, spawn type, vehicle
 * type, preferred vehicle and route id through private [SerializeField] fields, and the public
 * properties read and write those fields directly. The resolved TrafficPointData is marked
 * NonSerialized, so it is not saved with the point and stays null after loading until code assigns
 * it.
 */
using System;
using ParkingGame.TrafficCommon;
using UnityEngine;

namespace ParkingGame.Traffic_v2 {

    [System.Serializable]
    public class SpawnPoint {

        [SerializeField]
        private int pointId;
        [SerializeField]
        private SpawnType spawnType;
        [SerializeField]
        private TrafficVehicleType vehicleType;
        [SerializeField]
        private PreferedVehicle preferedVehicle;
        /// <summary>
        /// Runtime link to the point's data; not written when the object is serialized.
        /// </summary>
        [NonSerialized]
        public TrafficPointData data;
        [SerializeField]
        private int routeId;

        public int PointId {
            get {
                return pointId;
            }
            set {
                pointId = value;
            }
        }

        public SpawnType SpawnType {
            get {
                return spawnType;
            }
            set {
                spawnType = value;
            }
        }

        public TrafficVehicleType VehicleType {
            get {
                return vehicleType;
            }
            set {
                vehicleType = value;
            }
        }

        public PreferedVehicle PreferedVehicle {
            get {
                return preferedVehicle;
            }
            set {
                preferedVehicle = value;
            }
        }

        public int RouteId {
            get { return routeId; }
            set { routeId = value; }
        }
    }
}
