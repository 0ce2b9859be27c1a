/*
 * Moves the car camera's target while a button is held. Awake deactivates the object when the app
 * is initialized and offline, then hooks the button. A press sets running and starts
 * MoveCoroutine; a release or cancel clears running and stops it. The coroutine calls PosOffset
 * once per frame, shifting the target 0.05 units along the configured local axis, or snapping it
 * to the vehicle for none.
 */
using System.Collections;

using UnityEngine;

using ParkingGame.Gameplay;
using ParkingGame.Cameras;

public class MoveCameraTargetCommand : MonoBehaviour
{
	public Button button;
	
	public Direction direction;
	public CameraDirectionAxis ButtonAxis;
	public float moveSpeed;
	public bool running;
	private float lastTime;
	
	private Vector3 targetPosition;
	private Vector3 tmp;
	
	void Awake ()
	{
		// Reachability is only checked after initialization; before that the object stays active.
		if(ApplicationInitialization.IsInitialized)
		{
				if(Application.internetReachability != NetworkReachability.NotReachable)
				{
				}
				else
				{
					gameObject.SetActive(false);
				}
		}
		
		
		if (button == null)
			button = GetComponent<Button>();
		
		button.ButtonUp += HandleButtonUp;
		button.ButtonDown += HandleButtonDown;
		// Cancel is treated like release so the movement stops when the press is aborted.
		button.ButtonCancel += HandleButtonUp;
	}
	
    void handleGameRestarted()
	{
		// Stopping by name works only because MoveCoroutine is started by name.
		StopCoroutine("MoveCoroutine");
	}
	
	void HandleButtonUp (Button obj)
	{
		
		running = false;
		StopCoroutine("MoveCoroutine");
		
	}
	
	void HandleButtonDown (Button obj)
	{
		running = true;
		StartCoroutine("MoveCoroutine");
	}
	
	IEnumerator MoveCoroutine ()
	{
		while (running)
		{
			// The step is per frame, not per second, so at 60 fps the target moves 3 units per
			// second.
			PosOffset(ButtonAxis);
			yield return null;
		}
	}
	
	public void PosOffset(CameraDirectionAxis axis)
	{
		switch (axis)
		{
			case CameraDirectionAxis.Plus_X_Axis:
				targetPosition = CameraSettingsManager.Instance.CarCamera.target.localPosition;
				targetPosition = new Vector3(targetPosition.x + 0.05f, targetPosition.y, targetPosition.z);

				CameraSettingsManager.Instance.CarCamera.target.localPosition = targetPosition;
				break;

			case CameraDirectionAxis.Plus_Y_Axis:
				targetPosition = CameraSettingsManager.Instance.CarCamera.target.localPosition;
				targetPosition = new Vector3(targetPosition.x, targetPosition.y + 0.05f, targetPosition.z);

				CameraSettingsManager.Instance.CarCamera.target.localPosition = targetPosition;
				break;
			case CameraDirectionAxis.Plus_Z_Axis:
				targetPosition = CameraSettingsManager.Instance.CarCamera.target.localPosition;
				targetPosition = new Vector3(targetPosition.x, targetPosition.y, targetPosition.z + 0.05f);

				CameraSettingsManager.Instance.CarCamera.target.localPosition = targetPosition;
				break;
			case CameraDirectionAxis.Minus_X_Axis:
				targetPosition = CameraSettingsManager.Instance.CarCamera.target.localPosition;
				targetPosition = new Vector3(targetPosition.x - 0.05f, targetPosition.y, targetPosition.z);

				CameraSettingsManager.Instance.CarCamera.target.localPosition = targetPosition;
				break;
			case CameraDirectionAxis.Minus_Y_Axis:
				targetPosition = CameraSettingsManager.Instance.CarCamera.target.localPosition;
				targetPosition = new Vector3(targetPosition.x, targetPosition.y - 0.05f, targetPosition.z);

				CameraSettingsManager.Instance.CarCamera.target.localPosition = targetPosition;
				break;
			case CameraDirectionAxis.Minus_Z_Axis:
				targetPosition = CameraSettingsManager.Instance.CarCamera.target.localPosition;
				targetPosition = new Vector3(targetPosition.x, targetPosition.y, targetPosition.z - 0.05f);

				CameraSettingsManager.Instance.CarCamera.target.localPosition = targetPosition;
				break;
			case CameraDirectionAxis.none:
				// Unlike the other cases this writes world position, copying the vehicle's
				// position rather than offsetting.
				CameraSettingsManager.Instance.CarCamera.target.position = GameManager.Instance.Vehicle.transform.position;
				break;

		}
	}	
	
}
