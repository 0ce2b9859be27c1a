/*
 * Adds Level times 50, by default, to the drivetrain's max power and max torque; a vehicle that is
 * not a Car makes the first access throw.
 */
namespace ParkingGame.VehicleModifications
{
    public class UnityCarSpeedUpgrade : VehicleUpgrade
    {
        public float MaxTorqueIncrease { get; set; }
        public float MaxPowerIncrease { get; set; }

        public UnityCarSpeedUpgrade()
        {
            Name = "Speed";
            Level = 0;
            MaxTorqueIncrease = 50;
            MaxPowerIncrease = 50;
        }

        public override void ApplyUpgrade(Vehicle vehicle)
        {
            Car car = vehicle as Car;
            car.Drivetrain.maxPower += (Level * MaxPowerIncrease);
            car.Drivetrain.maxTorque += (Level * MaxTorqueIncrease);
        }
    }
}
