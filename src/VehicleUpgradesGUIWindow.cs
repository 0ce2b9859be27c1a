/*
 * Subclass of OnGUIWindow that declares no members of its own.
 */
using UnityEngine;
using ParkingGame.UI;

public class VehicleUpgradesGUIWindow: OnGUIWindow {

}
