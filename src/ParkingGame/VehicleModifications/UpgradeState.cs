/*
 * A serializable name and level pair for one upgrade.
 */
using System;

namespace ParkingGame.VehicleModifications
{
    [Serializable]
    public class UpgradeState
    {
        public string Name { get; set; }
        public float Level { get; set; }
    }
}
