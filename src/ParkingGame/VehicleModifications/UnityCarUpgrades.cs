/*
 * Bundles the five car upgrades, adds them to the Upgrades list on the first InitUpgrades, and
 * applies them to Car vehicles only, in the order gear, speed, steer, grip, brakes.
 */
using System.Collections.Generic;

namespace ParkingGame.VehicleModifications
{
    public class UnityCarUpgrades : VehicleUpgrades
    {
        public UnityCarGearUpgrade GearUpgrade { get; set; }
        public UnityCarSpeedUpgrade SpeedUpgrade { get; set; }
        public UnityCarSteerUpgrade SteerUpgrade { get; set; }
        public UnityCarGripUpgrade GripUpgrade { get; set; }
        public UnityCarBrakesUpgrade BrakesUpgrade { get; set; }

        public UnityCarUpgrades()
        {
            Upgrades = new List<VehicleUpgrade>();
            GearUpgrade = new UnityCarGearUpgrade();
            SpeedUpgrade = new UnityCarSpeedUpgrade();
            SteerUpgrade = new UnityCarSteerUpgrade();
            GripUpgrade = new UnityCarGripUpgrade();
            BrakesUpgrade = new UnityCarBrakesUpgrade();
        }

        public override void InitUpgrades()
        {
            // The count check keeps a repeated call from adding duplicates. A property replaced
            // after the list is filled leaves the old instance in the list.
            if (Upgrades.Count == 0)
            {
                Upgrades.Add(GearUpgrade);
                Upgrades.Add(SpeedUpgrade);
                Upgrades.Add(SteerUpgrade);
                Upgrades.Add(GripUpgrade);
                Upgrades.Add(BrakesUpgrade);
            }
        }

        public override void ApplyUpgrades(Vehicle vehicle)
        {
            InitUpgrades();

            // Other vehicle types receive nothing, so the upgrades' Car casts never yield null
            // here.
            if (vehicle is Car)
            {
                base.ApplyUpgrades(vehicle);
            }
        }
    }
}
