/*
 * Chase camera for flight that moves in FixedUpdate and leaves the inherited Update and LateUpdate
 * empty. Each physics step it clamps distance and pitch and eases the current distance toward the
 * target distance. It slerps toward a rotation that adds the orbit pitch and yaw to the target's
 * own rotation. It then places the camera behind the target, raised by a vertical offset that
 * depends on the plane's altitude.
 */
using UnityEngine;
using ParkingGame;
using ParkingGame.Cameras;

public class FlightCamera : CarCameras
{
	float dt;
	float currentDistance_flight;
	float planeAltitude;
	float changePitchHeight = 5f;
	
	float tempPitch;
	float zRotBackCam;
	
	Quaternion rotation_flight;
	
	public float offsetYonLand = 5f;
	public float moveCameraUpDown = 0.3f;
	
	private Vector3 offsetCamera;
	private Vector3 positionJ;
	private Quaternion getTargetRotation;
	Quaternion GetTargetRotation
	{
		get
		{
			pitchAngle = ClampAngle(pitchAngle, pitchAngleMin, pitchAngleMax);
			getTargetRotation = Quaternion.Euler(pitchAngle + target.rotation.eulerAngles.x, yawAngle + target.rotation.eulerAngles.y, zRotBackCam);
			return getTargetRotation; 
		}
	}
	
	public override void Start()
	{
		myTransform = transform;
		mtarget = target;
		// The roll read here is kept for good, since GetTargetRotation always reuses zRotBackCam.
		zRotBackCam = rotation_flight.eulerAngles.z;
		
	}
	
	public override void Update()
	{
	}
	
	public override void LateUpdate()
	{
	}
	
	private void FixedUpdate()
	{
		if (target)
		{	
			dt = Time.fixedDeltaTime;
			planeAltitude = FlightManager.Instance.flightSim.altitude;
			distance = Mathf.Clamp(distance, distanceMin, distanceMax);
			
			pitchAngle = ClampAngle(pitchAngle, pitchAngleMin, pitchAngleMax);
			
			currentDistance_flight = Mathf.Lerp(currentDistance_flight, distance, distanceDamping * dt);
			
			
			Vector3 position = new Vector3(0, 0, -currentDistance_flight);
			
			rotation_flight = Quaternion.Slerp(myTransform.rotation, GetTargetRotation, dt * rotationDampening);
			
			SetOffsetCam();
			positionJ = rotation_flight*position + (target.position + offsetCamera);
			
			myTransform.rotation = rotation_flight;
			myTransform.position = positionJ;
			
		}
	}
	
	/// <summary>
	/// Wraps once by 360 and then clamps: -400 becomes -40, then is clamped into [min, max].
	/// </summary>
	static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
	
	private void SetOffsetCam()
	{
		// Below changePitchHeight (5) the offset eases toward offsetYonLand. Higher up it follows
		// moveCameraUpDown plus half the cyclic input, ten times slower.
		if(planeAltitude < changePitchHeight)
			offsetCamera.y = Mathf.Lerp(offsetCamera.y, offsetYonLand, dt);
		else
			offsetCamera.y = Mathf.Lerp(offsetCamera.y, moveCameraUpDown + (PlayerInput.Instance.CyclicUpDown/2), dt*0.1f);
	}
	
	
	
}
