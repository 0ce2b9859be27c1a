using System.Collections.Generic;
using ParkingGame.Cameras;

namespace ParkingGame.VehicleSettings
{
    /// <summary>
    /// Camera part of a vehicle's settings: the cabin camera and mirror placement and the outside
    /// camera presets.
    /// </summary>
    public class CarCameraSettings
    {
        public CabinCamera.CamerasPlacement CabCameraPlacement { get; set; }

        public bool UseMirrors { get; set; }

        public bool UseMiddleMirror { get; set; }

        public float OutsideMaxDistance { get; set; }

        public List<OutsideCameraSetting> OutsideCameraPositions { get; set; }

        public CarCameraSettings()
        {
            CabCameraPlacement = new CabinCamera.CamerasPlacement();
            OutsideCameraPositions = new List<OutsideCameraSetting>();
        }
    }
}
