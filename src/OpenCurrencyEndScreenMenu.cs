/*
 * On button release, looks up the vehicle following the currently configured one and, if there is
 * one, opens the currency end-screen menu for it.
 */
using UnityEngine;

public class OpenCurrencyEndScreenMenu : ButtonCommand
{
    private VehicleType currentVehicle;
    private VehicleType nextVehicle;

    private IAP.IAPItemID iapID;

    protected override void HandleButtonUp(Button button)
    {
        base.HandleButtonUp(button);
        currentVehicle = Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType;
        if (ShowCurrencyPopupAtEndScreen.TryGetNextVehicle(currentVehicle, out nextVehicle))
        {
            CurrencyMenus.OpenEndScreen(nextVehicle);
        }
    }
}
