/*
 * Holds a list of upgrades and applies each one to a vehicle in list order; InitUpgrades must fill
 * the list first, or a null list throws.
 */
using System.Collections.Generic;

namespace ParkingGame.VehicleModifications
{
    public abstract class VehicleUpgrades
    {
        public List<VehicleUpgrade> Upgrades { get; protected set; }

        public abstract void InitUpgrades();

        public virtual void ApplyUpgrades(Vehicle vehicle)
        {
            for (int i = 0; i < Upgrades.Count; i++)
            {
                Upgrades[i].ApplyUpgrade(vehicle);
            }
        }
    }
}
