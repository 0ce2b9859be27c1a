/*
 * Cycles the game camera through a configured list of views, each a camera type plus a relative
 * position. Each switch changes the camera type through CameraSettingsManager, sets the position
 * only for Outside views, and raises OnToggled with the new type. A vehicle load resets to the
 * first view, and ChangeCamera jumps to a matching view. The init flag is set by presses and free
 * camera moves and cleared by loads and ChangeCamera; it decides whether a press in the Free
 * position advances.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using System.Linq;
using ParkingGame.IntroCameraAnimation;
using CameraType = ParkingGame.Cameras.CameraType;

public class ToggleView : ButtonCommand
{
	public event Action<CameraType> OnToggled;

	public CameraType defaultCamera;

	/// <summary>
	/// While false, the next press always advances to the next view.
	/// </summary>
	bool init = false;

	[Serializable]
	public struct ViewType {
		public CameraType cameraType;
		public RelativeCameraPosition cameraPosition;

		public ViewType(CameraType cameraType, RelativeCameraPosition cameraPosition) {
			this.cameraType = cameraType;
			this.cameraPosition = cameraPosition;

			Debug.Log (cameraPosition);
		}
	}

	public List<ViewType> views;

	/// <summary>
	/// Index into views; a press wraps it to 0 past the last entry, so with three views index 2
	/// steps to 0.
	/// </summary>
	int currentViewIndex = 0;

	protected override void Awake() {
		base.Awake();
		GameManager.Instance.VehicleLoaded += OnVehicleLoaded;
		CameraFreeMove.Instance.CameraMoved += CameraFreeMove_Instance_CameraMoved;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		if(GameManager.Instance != null) {
			GameManager.Instance.VehicleLoaded -= OnVehicleLoaded;
		}
		if(CameraFreeMove.Instance != null) {
			CameraFreeMove.Instance.CameraMoved -= CameraFreeMove_Instance_CameraMoved;
		}
	}

	void OnVehicleLoaded()
	{
		init = false;
		currentViewIndex = 0;
		CameraSettingsManager.Instance.ChangeCameraType (views[currentViewIndex].cameraType);
		// The position is applied only when the first view is Outside and at least one of these
		// holds: there is no intro animation instance, the intro says it should not show, or the
		// current level settings disable the intro animation. Otherwise only the type changes.
		if (views[currentViewIndex].cameraType == CameraType.Outside && (IntroCameraAnimations.Instance == null || (IntroCameraAnimations.Instance != null && !IntroCameraAnimations.Instance.ShouldShowIntro || GameManager.Instance.CurrentLevelSettings != null && !GameManager.Instance.CurrentLevelSettings.EnableIntroCameraAnim))) {
			CameraSettingsManager.Instance.SetCameraPosition (views [currentViewIndex].cameraPosition);
		}
	}

	void CameraFreeMove_Instance_CameraMoved ()
	{
		init = true;
	}

	public void ChangeCamera (CameraType cameraType, RelativeCameraPosition cameraPosition) {
		// Picks the first view that matches both type and position. With no match,
		// currentViewIndex keeps its previous view.
		for (int i = 0; i < views.Count; i++) {
			if (views [i].cameraPosition == cameraPosition) {
				if (views [i].cameraType == cameraType) {
					currentViewIndex = i;
					break;
				}
			}
		}

		// Cleared so that the next press advances even when the camera is in the Free position.
		init = false;
		CameraSettingsManager.Instance.ChangeCameraType(views [currentViewIndex].cameraType);
		if (views [currentViewIndex].cameraType == CameraType.Outside) {
			CameraSettingsManager.Instance.SetCameraPosition (views [currentViewIndex].cameraPosition);
		}
		if (OnToggled != null) {
			OnToggled (views [currentViewIndex].cameraType);
		}
	}

	/// <summary>
	/// Steps through views the same way HandlePressed does, but without the base press handling,
	/// and logs the position of Outside views.
	/// </summary>
	public void buttonOnCLICK()
	{
		
		if (views.Count != 0) {

			//if so, toggle through the double-typed lists
			if (!(init && CameraSettingsManager.Instance.CurrentCameraPosition == RelativeCameraPosition.Free) || CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)
				currentViewIndex++;
			init = true;
			if (currentViewIndex >= views.Count) {
				currentViewIndex = 0;
			}

			CameraSettingsManager.Instance.ChangeCameraType (views [currentViewIndex].cameraType);
			if (views [currentViewIndex].cameraType == CameraType.Outside) {
				CameraSettingsManager.Instance.SetCameraPosition (views [currentViewIndex].cameraPosition);
				Debug.Log (views [currentViewIndex].cameraPosition);
			}
			if (OnToggled != null) {
				OnToggled (views [currentViewIndex].cameraType);
			}
		}
	}

	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		
		if (views.Count != 0) {
			// After a move or earlier press in the Free position, currentViewIndex stays, so the
			// press restores the current view rather than skipping ahead. Cabin always advances.
			if (!(init && CameraSettingsManager.Instance.CurrentCameraPosition == RelativeCameraPosition.Free) || CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)
				currentViewIndex++;
			// Set after the check, so a later press while the camera stays in the Free position
			// keeps the same view.
			init = true;
			if (currentViewIndex >= views.Count) {
				currentViewIndex = 0;
			}

			CameraSettingsManager.Instance.ChangeCameraType (views [currentViewIndex].cameraType);
			if (views [currentViewIndex].cameraType == CameraType.Outside) {
				CameraSettingsManager.Instance.SetCameraPosition (views [currentViewIndex].cameraPosition);
			}
			if (OnToggled != null) {
				OnToggled (views [currentViewIndex].cameraType);
			}
		}
	}
}
