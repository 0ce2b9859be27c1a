/*
 * Base class for an upgrade whose level Upgrade raises and Downgrade lowers by one, each raising
 * LevelChanged; subclasses apply the level to a vehicle. XmlIgnore keeps the name, level and
 * availability out of XML serialization.
 */
using System;
using System.Xml.Serialization;

namespace ParkingGame.VehicleModifications
{
    public abstract class VehicleUpgrade
    {
        public event Action LevelChanged;
        public event Action<bool> UpgradeAvailableChanged;

        [XmlIgnore]
        public string Name { get; protected set; }

        [XmlIgnore]
        public float Level { get; set; }

        [XmlIgnore]
        public bool UpgradeAvailable { get; protected set; }

        public virtual void Upgrade()
        {
            Level = Level + 1f;
            OnLevelChanged();
        }

        public virtual void Downgrade()
        {
            // Level never drops below 0, but LevelChanged still fires when nothing changed.
            if (Level > 0f)
            {
                Level = Level - 1f;
            }
            OnLevelChanged();
        }

        protected void OnLevelChanged()
        {
            if (LevelChanged != null)
            {
                LevelChanged();
            }
        }

        protected void OnUpgradeAvailableChanged(bool isAvailable)
        {
            if (UpgradeAvailableChanged != null)
            {
                UpgradeAvailableChanged(isAvailable);
            }
        }

        public abstract void ApplyUpgrade(Vehicle vehicle);
    }

    /// <summary>
    /// Wraps an array of name and level pairs.
    /// </summary>
    [Serializable]
    public class UpgradesState
    {
        public UpgradeState[] states { get; set; }
    }
}
