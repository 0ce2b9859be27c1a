/*
 * Shortens the drivetrain's shift time by GearTimeDecrease for each level.
 */
namespace ParkingGame.VehicleModifications
{
    public class UnityCarGearUpgrade : VehicleUpgrade
    {
        public float GearTimeDecrease { get; set; }

        public UnityCarGearUpgrade()
        {
            Name = "Gears";
            Level = 0;
            GearTimeDecrease = 0.15f;
        }

        public override void ApplyUpgrade(Vehicle vehicle)
        {
            Car car = vehicle as Car;

            float shiftTime = car.Drivetrain.shiftTime - GearTimeDecrease * Level;
            // The clamp only lifts negative results. For example, 0.3 minus 3 times 0.15 gives
            // -0.15, which becomes 0.
            shiftTime = UnityEngine.Mathf.Clamp(shiftTime, 0, shiftTime);
            car.Drivetrain.shiftTime = shiftTime;
        }
    }
}
