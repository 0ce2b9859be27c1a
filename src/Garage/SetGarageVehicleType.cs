namespace Garage
{
    /// <summary>
    /// Makes vehicleType the current garage vehicle and saves the choice when the button is
    /// released.
    /// </summary>
    public class SetGarageVehicleType : ButtonCommand
    {
        public VehicleType vehicleType;

        protected override void HandlePressed(Button button)
        {
            base.HandlePressed(button);
            GarageConfigDataManager.Instance.Config.CurrentVehicleType = vehicleType;
            GarageConfigDataManager.Instance.SaveGarageConfig();
        }
    }
}
