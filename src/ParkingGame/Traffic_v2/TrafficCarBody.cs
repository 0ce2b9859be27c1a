/*
 * Despawns a crashed traffic car after its body has been off-screen for invisibleTime seconds.
 * OnBecameInvisible starts the timer only when the car has crashed, and OnBecameVisible cancels
 * it. Update hands the car to TrafficManager.DisableVehicle once the time has passed.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class TrafficCarBody : MonoBehaviour
    {
        private TrafficCarBehaviour _car;
        public bool despawnAfterCrash = true;
        public float invisibleTime = 3f;
        public bool visible = false;

        /// <summary>
        /// True means no invisibility timer is running; it becomes false only while a crashed car
        /// is off-screen.
        /// </summary>
        private bool _saveTime = true;
        /// <summary>
        /// Its starting value never matters, because Update returns while _saveTime is true.
        /// </summary>
        private float _invisibleStartTime = 1000f;


        void Awake()
        {
            _car = GetComponentInParent<TrafficCarBehaviour>();
        }
        
        void OnBecameVisible()
        {
            visible = true;
            _saveTime = true;
        }

        void OnBecameInvisible()
        {
            visible = false;

            if (_car.Crashed && despawnAfterCrash && _saveTime)
            {
                _saveTime = false;
                _invisibleStartTime = GameManager.Instance.ElapsedTime;
            }
        }
        
        private void Update()
        {
            // Example: a crashed car leaves the screen at t=40 with invisibleTime 3, so Update
            // disables it from t=43 on, unless it becomes visible again first.
            if(!_car.Crashed || !despawnAfterCrash || GameManager.Instance.ElapsedTime < _invisibleStartTime + invisibleTime || _saveTime)
                return;
            
            TrafficManager.Instance.DisableVehicle(_car, true);
        }
    }
}
