/*
 * This GPS marker follows the player's vehicle. It picks up the vehicle's transform when
 * GameManager reports a vehicle load and again each time the marker is enabled.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class GPSMarkerPlayer : GPSMarker
    {
        protected override void Awake()
        {
            base.Awake();
            // GameManager.Instance must already exist when this Awake runs.
            ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded += OnVehicleLoaded;
        }

        private void OnVehicleLoaded()
        {
            if (ParkingGame.Gameplay.GameManager.Instance.Vehicle != null)
                followTarget = ParkingGame.Gameplay.GameManager.Instance.Vehicle.transform;
        }

        /// <summary>
        /// This covers a vehicle that loaded before the marker was enabled.
        /// </summary>
        private void OnEnable()
        {
            if (ParkingGame.Gameplay.GameManager.Instance.Vehicle != null)
                followTarget = ParkingGame.Gameplay.GameManager.Instance.Vehicle.transform;
        }
    }
}
