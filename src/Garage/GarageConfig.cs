/*
 * Serializable holder of the garage's saved state: parameters per vehicle type and the vehicle
 * type currently chosen. Setting CurrentVehicleType raises CurrentGarageVehicleTypeChanged only
 * when the value differs, while the lower-case currentVehicleType property stores a value without
 * notifying. GetSerializableParameters creates and stores a default entry the first time a type is
 * asked for, so it never returns null.
 */
using System.Collections.Generic;

namespace Garage
{
    [System.Serializable]
    public class GarageConfig
    {
        #region Public Serialized Members

        public Dictionary<VehicleType, GarageVehicleSerializableParameters> vehiclesParameters { get; set; }
        public VehicleType currentVehicleType { get; set; }

        #endregion

        #region Public NonSerialized Members

        public VehicleType CurrentVehicleType
        {
            get { return currentVehicleType; }
            set
            {
                if (currentVehicleType != value)
                {
                    currentVehicleType = value;
                    OnCurrenGarageVehicleTypeChanged(value);
                }
            }
        }

        #endregion


        public event System.Action<VehicleType> CurrentGarageVehicleTypeChanged;
        public GarageConfig()
        {
            // A new instance has no dictionary yet, so this always creates an empty one.
            if (vehiclesParameters == null)
            {
                vehiclesParameters = new Dictionary<VehicleType, GarageVehicleSerializableParameters>();
            }

            // Starts as Undefined, so the first CurrentVehicleType assignment of any other type
            // raises the change event.
            currentVehicleType = VehicleType.Undefined;
        }


        #region Private Methods

        private void OnCurrenGarageVehicleTypeChanged(VehicleType vehicleType)
        {
            if (CurrentGarageVehicleTypeChanged != null)
            {
                CurrentGarageVehicleTypeChanged(vehicleType);
            }
        }

        #endregion

        public GarageVehicleSerializableParameters GetSerializableParameters(VehicleType vehicleType)
        {
            GarageVehicleSerializableParameters garageVehicleSerializableParameters;
            // A missing type gets a new parameters object built for it, stored so that later calls
            // return that same instance.
            if (!vehiclesParameters.TryGetValue(vehicleType, out garageVehicleSerializableParameters))
            {
                garageVehicleSerializableParameters = new GarageVehicleSerializableParameters(vehicleType);
                vehiclesParameters.Add(vehicleType, garageVehicleSerializableParameters);
            }
            return garageVehicleSerializableParameters;
        }

        public override string ToString()
        {
            string str = "[GARAGE CONFIG]\n";
            str += ("CurrentVehicleType: " + currentVehicleType);

            string vehiclesParamString = string.Empty;
            int count = 0;
            // With two saved vehicles the text is the header, then "CurrentVehicleType: X,
            // Vehicles Count: 2", then one line per entry.
            foreach (KeyValuePair<VehicleType, GarageVehicleSerializableParameters> item in vehiclesParameters)
            {
                count++;
                vehiclesParamString += "\n" + item.Key.ToString() + ": " + item.Value.ToString();
            }
            str += ", Vehicles Count: " + count + vehiclesParamString;

            return str;
        }
    }
}
