/*
 * Keeps a running collision damage total for the current vehicle type and stores it through
 * RemotePrefsAgent under a key per type. The lazily created singleton subscribes in its
 * constructor to GameManager instance creation and to menu openings. Once a GameManager exists, it
 * follows vehicle loading, game finish and restart. Loading a vehicle reads the stored total and
 * starts counting collisions, while opening the pause menu in the game scene, finishing or
 * restarting writes the total back.
 */
using ParkingGame.Gameplay;
using PluginAgents;
using Settings;
using UnityEngine;

namespace ParkingGame.VehicleDamage
{
    public class VehicleDamageManager
    {
        private static VehicleDamageManager instance;

        public static VehicleDamageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VehicleDamageManager();
                }

                return instance;
            }
        }

        private float currentVehicleDamage;

        private readonly string vehiclePrefNamePrefix = "VehicleDamageState_";
        private int maxVelocityDamage = 100;
        private int minVelocityDamage = 10;

        /// <summary>
        /// The constructor reads MenuManager.Instance, so the first access to Instance needs that
        /// manager to exist.
        /// </summary>
        private VehicleDamageManager()
        {
            GameManager.InstanceInit += HandleInstanceInit;
            MenuManager.Instance.MenuOpened += HandleMenuOpened;
        }

        private void HandleMenuOpened(MenuWindow menu)
        {
            if (menu.name == "PauseMenu" && UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
            {
                SaveCurrentVehicleDamage();
            }
        }

        private void HandleInstanceInit()
        {
            // Removing before adding keeps one subscription each, even when both InstanceInit and
            // Init run this; removing an absent handler does nothing.
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            GameManager.Instance.GameFinished -= HandleGameFinished;
            GameManager.Instance.GameRestart -= HandleGameRestart;
            GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
            GameManager.Instance.GameFinished += HandleGameFinished;
            GameManager.Instance.GameRestart += HandleGameRestart;
        }

        /// <summary>
        /// When the GameManager was created before this manager, this catches up on the missed
        /// events, including a vehicle that is already loaded.
        /// </summary>
        public void Init()
        {
            if (GameManager.Instance != null)
            {
                HandleInstanceInit();

                if (GameManager.Instance.Vehicle != null)
                {
                    HandleVehicleLoaded();
                }
            }
        }

        private void HandleVehicleLoaded()
        {
            // The stored value replaces the in-memory total, so damage that was not yet saved does
            // not carry over.
            currentVehicleDamage = LoadCurrentVehicleDamage();
            GameManager.Instance.Vehicle.VehicleCollision -= HandleVehicleCollision;
            GameManager.Instance.Vehicle.VehicleCollision += HandleVehicleCollision;
        }

        private void HandleVehicleCollision(Collision collision)
        {
            float velocity = collision.relativeVelocity.magnitude;
            if (velocity < 1f)
            {
                velocity = 1f;
            }

            // A speed below 1 becomes 1, then it is clamped to 10..100 and truncated: 0.4 gives
            // 10, 37.8 gives 37, and 250 gives 100.
            int penalty = (int)Mathf.Clamp(velocity, minVelocityDamage, maxVelocityDamage);
            currentVehicleDamage += penalty;
            Debug.Log("collision penalty " + penalty);
        }

        private void HandleGameRestart()
        {
            SaveCurrentVehicleDamage();
        }

        private void HandleGameFinished()
        {
            SaveCurrentVehicleDamage();
        }

        private float LoadCurrentVehicleDamage()
        {
            return GetVehicleDamage(GameSettings.Instance.levelSettings.VehicleType);
        }

        private void SaveCurrentVehicleDamage()
        {
            SaveVehicleDamage(currentVehicleDamage, GameSettings.Instance.levelSettings.VehicleType);
        }

        private float GetVehicleDamage(VehicleType vehicleType)
        {
            return RemotePrefsAgent.GetFloat(GeneratePrefName(vehicleType));
        }

        private void SaveVehicleDamage(float damage, VehicleType vehicleType)
        {
            RemotePrefsAgent.SetFloat(GeneratePrefName(vehicleType), damage);
        }

        private string GeneratePrefName(VehicleType vehicleType)
        {
            // The key is the prefix followed by the vehicle type's name, so each type keeps its
            // own stored total.
            return vehiclePrefNamePrefix + vehicleType.ToString();
        }
    }
}
