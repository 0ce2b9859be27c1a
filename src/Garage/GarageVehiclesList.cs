/*
 * Keeps the garage's selectable vehicles, one per child of this object, and shows exactly one of
 * them at a time. The list is built in Awake, where each vehicle is bound to its saved parameters.
 * Awake then selects the vehicle stored in the config, or the first one if none is stored. A
 * lazily found singleton exposes selection changes, which step through the list with wraparound or
 * jump to a given type. When a color picker is present, the singleton also applies color changes
 * to the current vehicle.
 */
using ParkingGame.Scoring;
using UnityEngine;


namespace Garage
{
    public class GarageVehiclesList : MonoBehaviour
    {
        private static GarageVehiclesList instance;
        public GarageVehicle[] garageVehicles;
        public int currentIndex;

        /// <summary>
        /// The first access finds the scene instance and calls InitParams, so the color
        /// subscription is made only once.
        /// </summary>
        public static GarageVehiclesList Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(GarageVehiclesList)) as GarageVehiclesList;
                    instance.InitParams();
                }
                return instance;
            }
        }

        /// <summary>
        /// currentIndex must lie within garageVehicles, or this getter throws.
        /// </summary>
        public  GarageVehicle CurrentGarageVehicle
        {
            get { return garageVehicles[currentIndex]; }
        }

        public bool IsSelectedFirst()
        {
            return currentIndex == 0;
        }

        public bool IsSelectedLast()
        {
            return currentIndex == garageVehicles.Length - 1;
        }

        private void Awake()
        {
            // Every child must carry a GarageVehicle component, because each array slot is read
            // without a null check.
            garageVehicles = new GarageVehicle[transform.childCount];

            for (int i = 0; i < garageVehicles.Length; i++)
            {
                garageVehicles[i] = transform.GetChild(i).GetComponent<GarageVehicle>();
                garageVehicles[i].serializableParameters = GarageConfigDataManager.Instance.Config.GetSerializableParameters(garageVehicles[i].vehicleType);
            }
            Performance.DevicePerformance.Instance.SetShaders();
            // None means no vehicle has been chosen yet, so index 0 is shown and stored as the
            // current type.
            if (GarageConfigDataManager.Instance.Config.CurrentVehicleType == VehicleType.None)
            {
                CurrentGarageVehicle.Show();
                GarageConfigDataManager.Instance.Config.CurrentVehicleType = CurrentGarageVehicle.vehicleType;
            } else
            {
                TryShowSpecificVehicle(GarageConfigDataManager.Instance.Config.CurrentVehicleType);
            }
        }

        void Start()
        {
            LevelScoreDataManager.Instance.UnlockAllLevels();
        }

        private void InitParams()
        {
            if (GarageManager.Instance.colorPicker)
            {
                GarageColorsList.Instance.GarageVehicleColorChanged += HandleGarageVehicleColorChanged;
            }             
         }

        public void ShowNext()
        {
            CurrentGarageVehicle.Hide();
            // With 3 vehicles, index 2 wraps to (2+1)%3 = 0.
            currentIndex = (currentIndex + 1) % garageVehicles.Length;
            Debug.Log(currentIndex);
            CurrentGarageVehicle.Show();
        }

        public void ShowPrevious()
        {
            CurrentGarageVehicle.Hide();            
            // Adding the length keeps the result non-negative: from index 0 with 3 vehicles,
            // (0-1+3)%3 = 2.
            currentIndex = (currentIndex - 1 + garageVehicles.Length) % garageVehicles.Length;
            CurrentGarageVehicle.Show();
        }

        /// <summary>
        /// Hides the current vehicle and shows the first vehicle of the given type; if none
        /// matches, it returns false and the selection stays as it was.
        /// </summary>
        public bool TryShowSpecificVehicle(VehicleType vehicleType)
        {
            for (int i = 0; i < garageVehicles.Length; i++)
            {
                if (garageVehicles[i].vehicleType == vehicleType)
                {
                    CurrentGarageVehicle.Hide();
                    currentIndex = i;
                    Debug.Log(currentIndex);
                    CurrentGarageVehicle.Show();
                    return true;
                }
            }
            return false;
        }

        private void HandleGarageVehicleColorChanged(int id)
        {
            CurrentGarageVehicle.CurrentColorID = id;
        }

        /// <summary>
        /// Returns the first vehicle of the given type, or null if none matches.
        /// </summary>
        public GarageVehicle GetGarageVehicleOfVehicleType(VehicleType vehicleType)
        {
            for (int i = 0; i < garageVehicles.Length; i++)
            {
                if (garageVehicles[i].vehicleType == vehicleType)
                {
                    return garageVehicles[i];
                }
            }
            return null;
        }

    }

}
