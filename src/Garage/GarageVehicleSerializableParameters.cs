namespace Garage
{
    /// <summary>
    /// The saved garage choices of one vehicle: its colour ID and upgrade level.
    /// </summary>
    [System.Serializable]
    public class GarageVehicleSerializableParameters
    {
        public VehicleType vehicleType { get; set; }
        public int currentColorID { get; set; }
        public int upgradeLevel { get; set; }
        public int maxUpgradeLevel { get; set; }

        public GarageVehicleSerializableParameters()
        {
        }

        /// <summary>
        /// Starts with colour 0 (the vehicle's default) and no upgrade; the upgrade limit is the
        /// number of upgrade files the vehicle has.
        /// </summary>
        public GarageVehicleSerializableParameters(VehicleType vehicleType)
        {
            this.vehicleType = vehicleType;
            maxUpgradeLevel = GarageUpgrades.GetMaxUpgradeLevelForVehicle(vehicleType);
        }

        public override string ToString()
        {
            return "ColorID: " + currentColorID + ", UpgradeLevel: " + upgradeLevel + "/" + maxUpgradeLevel;
        }
    }
}
