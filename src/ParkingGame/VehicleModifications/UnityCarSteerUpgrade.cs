/*
 * Subtracts Level times each decrease from the car controller's steer time and steer-release time.
 */
namespace ParkingGame.VehicleModifications
{
    public class UnityCarSteerUpgrade : VehicleUpgrade
    {
        public float SteerReleaseTimeDecrease { get; set; }
        public float SteerTimeDecrease { get; set; }

        public UnityCarSteerUpgrade()
        {
            Name = "Steer";
            Level = 0;
            SteerReleaseTimeDecrease = 0.15f;
            SteerTimeDecrease = 0.15f;
        }

        public override void ApplyUpgrade(Vehicle vehicle)
        {
            Car car = vehicle as Car;

            // Level 2 takes 0.3 off each time; unlike the gear upgrade, these results are not
            // clamped at zero.
            car.CarController.steerTime = car.CarController.steerTime - (Level * SteerTimeDecrease);
            car.CarController.steerReleaseTime = car.CarController.steerReleaseTime - (Level * SteerReleaseTimeDecrease);
        }
    }
}
