/*
 * Keeps one manager for the whole process, created lazily on first access, that holds the vehicle
 * settings loaded last. LoadVehicleSettings builds a resource path from the vehicle and difficulty
 * names, reads it through the inherited LoadData, and keeps the result as CurrentVehicleSettings.
 */
using DataManagement;

namespace ParkingGame.VehicleSettings
{
    /// <summary>
    /// Loads the settings of the vehicle being played from the resource
    /// "VehicleSettings/&lt;VehicleType&gt;/&lt;GameDifficulty&gt;". A vehicle without such a
    /// resource gets default settings.
    /// </summary>
    public class VehicleSettingsManager : BinaryResourcesDataManager
    {
        public static readonly string settingsResourceFolder = "VehicleSettings";

        private static VehicleSettingsManager instance;
        public static VehicleSettingsManager Instance
        {
            get
            {
                // Created on first access; the private constructor stops other code from making a
                // second manager.
                if (instance == null)
                {
                    instance = new VehicleSettingsManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Starts as default settings and is only replaced by non-null results, so it is never
        /// null.
        /// </summary>
        public VehicleSettingsData CurrentVehicleSettings { get; private set; }

        private VehicleSettingsManager()
        {
            CurrentVehicleSettings = new VehicleSettingsData();
        }

        public VehicleSettingsData LoadVehicleSettings(GameDifficulty gameDifficulty, VehicleType vehicleType)
        {
            VehicleSettingsData settings = LoadData<VehicleSettingsData>(settingsResourceFolder + "/" + vehicleType.ToString() + "/" + gameDifficulty.ToString());

            // A null result gets default settings instead, so this method never returns null.
            if (settings == null)
            {
                settings = new VehicleSettingsData();
            }

            CurrentVehicleSettings = settings;

            return CurrentVehicleSettings;
        }
    }
}
