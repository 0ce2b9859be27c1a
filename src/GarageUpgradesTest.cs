/*
 * Debug IMGUI panel for the current level's vehicle type. It shows the upgrade level against the
 * maximum upgrade level, both read from the garage config. It also draws a "-" button and a "+"
 * button that downgrade or upgrade that vehicle. After a successful change it restarts the level
 * so the new upgrade takes effect.
 */
using ParkingGame;
using ParkingGame.Gameplay;
using UnityEngine;

public class GarageUpgradesTest : MonoBehaviour {
	/// <summary>
	/// Rects are fractions of the screen: the label starts at 60% across the top row and is 20%
	/// wide and 10% high, and the two buttons sit under it side by side.
	/// </summary>
	void OnGUI() {
		// Draw upgrade level
		GUI.Label(new Rect(Screen.width * 0.6f, 0, Screen.width * 0.2f, Screen.height * 0.1f),
						Settings.GameSettings.Instance.levelSettings.VehicleType + ": " +
						Garage.GarageConfigDataManager.Instance.Config.GetSerializableParameters(Settings.GameSettings.Instance.levelSettings.VehicleType).upgradeLevel + "/" +
						Garage.GarageConfigDataManager.Instance.Config.GetSerializableParameters(Settings.GameSettings.Instance.levelSettings.VehicleType).maxUpgradeLevel);

		// Downgrade
		if (GUI.Button(new Rect(Screen.width * 0.6f, Screen.height * 0.1f, Screen.width * 0.1f, Screen.height * 0.1f), "-"))
		{
			// The && chain short-circuits, so DowngradeVehicle runs only when a GameManager exists
			// and the state is WaitingForPlayer or Playing, and the restart happens only if the
			// call returns true.
			if (GameManager.Instance &&
				(GameManager.Instance.GameState == GameState.WaitingForPlayer || GameManager.Instance.GameState == GameState.Playing) && 
				Garage.GarageUpgrades.DowngradeVehicle(Settings.GameSettings.Instance.levelSettings.VehicleType))
			{
				GameManager.Instance.RestartLevel();
			}
		}

		// Upgrade
		if (GUI.Button(new Rect(Screen.width * 0.7f, Screen.height * 0.1f, Screen.width * 0.1f, Screen.height * 0.1f), "+"))
		{
			if (GameManager.Instance &&
				(GameManager.Instance.GameState == GameState.WaitingForPlayer || GameManager.Instance.GameState == GameState.Playing) && 
				Garage.GarageUpgrades.UpgradeVehicle(Settings.GameSettings.Instance.levelSettings.VehicleType))
			{
				GameManager.Instance.RestartLevel();
			}
		}
	}
}
