namespace ParkingGame.VehicleSettings
{
    /// <summary>
    /// Steering part of a vehicle's settings: the layout setup shown for the vehicle, the share by
    /// which the steer time may vary around the vehicle's own value, and manual reverse.
    /// </summary>
    public class VehicleSteeringSettings
    {
        public SteeringSetupName SteeringSetup { get; set; }

        public float SteerTimeDeviation { get; set; }

        public bool ManualReverse { get; set; }
    }
}
