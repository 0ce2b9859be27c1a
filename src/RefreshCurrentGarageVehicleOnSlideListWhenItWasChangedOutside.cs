/*
 * Keeps a slide list's selected element in step with the garage config's current vehicle type. It
 * reselects when the list finishes being built and whenever the config reports a type change,
 * picking the first element whose GarageVehicleTypeID matches.
 */
using System;
using Garage;
using UnityEngine;

public class RefreshCurrentGarageVehicleOnSlideListWhenItWasChangedOutside : MonoBehaviour
{
    public SlideList slideList;

    void Awake() {
        // Falls back to a SlideList on the same object when none is assigned.
        if(slideList == null) {
            slideList = GetComponent<SlideList>();
        }
        if(slideList != null) {
            slideList.ListCreated += ChangeElementOnSlideListToAcctual;
            GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged += HandleCurrentGarageVehicleTypeChanged;
        }
    }

    void HandleCurrentGarageVehicleTypeChanged(VehicleType vehicleType)
    {
        if(slideList != null) { 
            ChangeElementOnSlideListToAcctual();
        }
    }

    void ChangeElementOnSlideListToAcctual()
    {
        // Values outside the VehicleType enum leave the current selection untouched.
        if (Enum.IsDefined(typeof(VehicleType), GarageConfigDataManager.Instance.Config.CurrentVehicleType)){
            foreach (var element in slideList.elements) {
                // Every element must carry a GarageVehicleTypeID component, or this lookup throws.
                if (element.GetComponent<GarageVehicleTypeID>().vehicleType == GarageConfigDataManager.Instance.Config.CurrentVehicleType) {
                    slideList.SetCurrentElement(slideList.elements.IndexOf(element));
                    break;
                }
            }
        }
    }


    private void OnDestroy()
    {
        if (slideList != null) {
            slideList.ListCreated -= ChangeElementOnSlideListToAcctual;
        }
    }

}
