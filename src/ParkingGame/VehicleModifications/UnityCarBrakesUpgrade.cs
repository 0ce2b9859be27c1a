/*
 * Raises each axle's brake friction torque by Level times a per-axle increase, covering the front
 * axle, the rear axle and every entry in otherAxles.
 */
namespace ParkingGame.VehicleModifications
{
    public class UnityCarBrakesUpgrade : VehicleUpgrade
    {
        public float BrakeIncreaseFront { get; set; }
        public float BrakeIncreaseRear { get; set; }
        //Used for vehicles with other axle rigs than front and back (6 weels for a truck as example)
        public float BrakeIncreaseOther { get; set; }

        public UnityCarBrakesUpgrade()
        {
            Name = "Brakes";
            Level = 0;
            BrakeIncreaseFront = 300;
            BrakeIncreaseRear = 300;
            BrakeIncreaseOther = 300;
        }

        public override void ApplyUpgrade(Vehicle vehicle)
        {
            Car car = vehicle as Car;

            Axles axles = car.GetComponent<Axles>();

            // Without an Axles component nothing changes. A vehicle that is not a Car leaves car
            // null, and the GetComponent call throws.
            if (axles)
            {
                ApplyBrakeSettings(axles.frontAxle, BrakeIncreaseFront);
                ApplyBrakeSettings(axles.rearAxle, BrakeIncreaseRear);
                for (int i = 0; i < axles.otherAxles.Length; i++)
                {
                    ApplyBrakeSettings(axles.otherAxles[i], BrakeIncreaseOther);
                }
            }
        }

        void ApplyBrakeSettings(Axle axle, float brakeForceIncrease)
        {
            // The increase adds to the current value. For example, Level 2 at 300 adds 600, and
            // each further call adds 600 again.
            axle.brakeFrictionTorque += Level * brakeForceIncrease;
        }
    }
}
