using ParkingGame.Cameras;

namespace ParkingGame.VehicleSettings
{
    /// <summary>
    /// One outside camera preset of a vehicle: where the orbit camera looks from and at.
    /// </summary>
    public class OutsideCameraSetting
    {
        public RelativeCameraPosition RelativePosition { get; set; }

        public CameraTarget Target { get; set; }

        public float YawAngle { get; set; }

        public float Distance { get; set; }

        public float PitchAngle { get; set; }
    }
}
