namespace ParkingGame.VehicleSettings
{
    /// <summary>
    /// The settings of one vehicle on one difficulty.
    /// </summary>
    public class VehicleSettingsData
    {
        public CarCameraSettings CameraSettings { get; set; }

        public VehicleSteeringSettings SteeringSettings { get; set; }

        public VehicleSettingsData()
        {
            CameraSettings = new CarCameraSettings();
            SteeringSettings = new VehicleSteeringSettings();
        }
    }
}
