using System;
using UnityEngine;

/// <summary>
/// The camera that shows a lift ride. ActivateLiftCamera places and switches it on, MoveLiftCamera moves it while
/// it is on, DeactivateLiftCamera switches it off. IsActive is also set by the forklift while it works.
/// </summary>
public class LiftCameraController : MonoBehaviour {

	private static LiftCameraController instance;

	public static bool IsActive;

	public Camera liftCamera;

	public event Action LiftCamTriggered;
	public event Action LiftCameraDisabled;

	public static LiftCameraController Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(LiftCameraController)) as LiftCameraController;
			}
			return instance;
		}
	}

	public void ActivateLiftCamera(Vector3 position, Quaternion rotation) {
		MoveLiftCamera(position, rotation);
		if (liftCamera != null) {
			liftCamera.enabled = true;
		}
		IsActive = true;
		if (LiftCamTriggered != null) {
			LiftCamTriggered();
		}
	}

	public void MoveLiftCamera(Vector3 position, Quaternion rotation) {
		Transform cameraTransform = liftCamera != null ? liftCamera.transform : transform;
		cameraTransform.position = position;
		cameraTransform.rotation = rotation;
	}

	public void DeactivateLiftCamera() {
		if (liftCamera != null) {
			liftCamera.enabled = false;
		}
		IsActive = false;
		if (LiftCameraDisabled != null) {
			LiftCameraDisabled();
		}
	}
}
