/*
 * Rotates a cabin steering wheel around its local Z axis to follow the car's steering input, but
 * only while the cabin camera is active. The motion is smoothed, with a separate smoothing time
 * used when the wheel swings back.
 */
using UnityEngine;
using ParkingGame.Cameras;

public class CabinWheel : MonoBehaviour {
	public float maxAngle = 180f;
	public float smooth = 0.5f;
	public float backSmooth = 0.1f;
	
	private CarController _carController;
	private Vector3 rotation;
	public bool inverse = false;
	
	private float _zVelo;

	void Awake()
	{
		rotation.x =transform.localEulerAngles.x;
		rotation.y =transform.localEulerAngles.y;
		_carController = GetComponentInParent<CarController>();
	}

	void Update()
	{
		if (CameraSettingsManager.Instance.CurrentCamType == ParkingGame.Cameras.CameraType.Cabin)
		{
			// Maps steering from -1..1 onto -maxAngle..maxAngle; with inverse false and steering
			// 0.5, t = (-0.5 + 1) / 2 = 0.25, which gives -90 when maxAngle is 180.
			float targetAngle = Mathf.Lerp(-1f * maxAngle, maxAngle,
		                      ((_carController.steering * (inverse == true ? 1f : -1f)) + 1f) / 2f);
			float smoothTime = smooth;

			// backSmooth is used when the wheel sits on one side of zero and the target lies
			// further toward the other side.
			if ((rotation.z > 0f && rotation.z > targetAngle) || (rotation.z < 0f && rotation.z < targetAngle))
			{
				smoothTime = backSmooth;
			}

			rotation.z = Mathf.SmoothDamp(rotation.z, targetAngle, ref _zVelo, smoothTime);
			
			// A NaN result is skipped, so the transform keeps its last valid rotation.
			if (!float.IsNaN(rotation.z))
			{
				transform.localEulerAngles = rotation;
			}
		}
	}
}
