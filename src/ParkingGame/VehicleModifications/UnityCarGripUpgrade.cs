/*
 * Adds Level times the forward and sideways increases to the grip factors of the front axle, the
 * rear axle and every other axle.
 */
namespace ParkingGame.VehicleModifications
{
    public class UnityCarGripUpgrade : VehicleUpgrade
    {
        public float GripForwardIncrease { get; set; }
        public float GripSidewaysIncrease { get; set; }

        public UnityCarGripUpgrade()
        {
            Name = "Grip";
            Level = 0;
            GripForwardIncrease = 0.1f;
            GripSidewaysIncrease = 0.1f;
        }

        public override void ApplyUpgrade(Vehicle vehicle)
        {
            Car car = vehicle as Car;

            Axles axles = car.GetComponent<Axles>();

            // Without an Axles component no grip changes.
            if (axles)
            {
                ApplyGripSettings(axles.frontAxle);
                ApplyGripSettings(axles.rearAxle);
                for (int i = 0; i < axles.otherAxles.Length; i++)
                {
                    ApplyGripSettings(axles.otherAxles[i]);
                }
            }
        }

        void ApplyGripSettings(Axle axle)
        {
            // Level 3 adds 0.3 to each factor. Each call adds again, so applying twice to the same
            // axles doubles the gain.
            axle.forwardGripFactor += Level * GripForwardIncrease;
            axle.sidewaysGripFactor += Level * GripSidewaysIncrease;
        }
    }
}
