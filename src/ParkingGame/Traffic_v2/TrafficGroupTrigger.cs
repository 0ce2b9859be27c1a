/*
 * Starts traffic routes once when a collider on the "Vehicle" layer enters. It subscribes to
 * GameManager's GameRestart in Awake and unsubscribes in OnDestroy, and each restart clears
 * wasVisited. On the first qualifying entry it calls TrafficManager's GroupTriggered once for each
 * id in routeIds, in list order.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// The first time the player's vehicle enters this trigger, the listed routes (indices in the
    /// level's TrafficRouteContainer) are started through TrafficManager.GroupTriggered. A restart
    /// arms it again.
    /// </summary>
    public class TrafficGroupTrigger : MonoBehaviour
    {
        public List<int> routeIds = new List<int>();

        [HideInInspector]
        public bool wasVisited;

        private int _vehicleLayer;

        private void Awake()
        {
            // If the project has no "Vehicle" layer, NameToLayer returns -1, so no collider
            // matches.
            _vehicleLayer = LayerMask.NameToLayer("Vehicle");

            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart += HandleGameRestart;
            }
        }

        private void OnDestroy()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart -= HandleGameRestart;
            }
        }

        private void HandleGameRestart()
        {
            wasVisited = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (wasVisited || other.gameObject.layer != _vehicleLayer)
            {
                return;
            }

            // The flag is set before checking the manager, so the trigger is used up even when no
            // TrafficManager or listener exists.
            wasVisited = true;

            if (TrafficManager.Instance == null || TrafficManager.Instance.GroupTriggered == null)
            {
                return;
            }

            for (int i = 0; i < routeIds.Count; i++)
            {
                TrafficManager.Instance.GroupTriggered(routeIds[i]);
            }
        }
    }
}
