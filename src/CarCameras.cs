using UnityEngine;
using System.Collections;
using ParkingGame.Cameras;

/// <summary>
/// This class is used in the scene to control the behaviour of the cameras.
/// </summary>
public class CarCameras : MonoBehaviour
{
    /// <summary>
    /// Occurs when distance property changed.
    /// </summary>
    public event System.Action<bool> DistanceChanged;


    /// <summary>
    /// Occurs when look at animation is finished.
    /// </summary>
    public event System.Action LookAtAnimationFinished;

    /// <summary>
    /// Defines if the camera is world or target relative
    /// </summary>
	public enum CameraMode
	{
		WorldRelative,
		TargetRelative,
	}
    public CameraMode cameraMode = CameraMode.WorldRelative;

    /// <summary>
    /// defines target to follow
    /// </summary>
	public Transform target;


    /// <summary>
    /// Current yaw angle
    /// </summary>
	public float yawAngle = 0.0f;
    
    /// <summary>
    /// Current pitch angle
    /// </summary>
	public float pitchAngle = 20.0f;

    /// <summary>
    /// Current distance
    /// </summary>
	public float distance = 10;

    /// <summary>
    /// Rotation following dampening parameter. 
    /// Higher values - less damping and faster following. 
    /// Smaller values - more damping and slower following.
    /// </summary>
	public float rotationDampening = 4.0f;

    /// <summary>
    /// Target position following dampening parameter. 
    /// Higher values - less damping and faster following. 
    /// Smaller values - more damping and slower following.
    /// </summary>
	public float targetPositionDampening = 5.0f;

    /// <summary>
    /// Distance dampening parameter. 
    /// Higher values - less damping and faster following. 
    /// Smaller values - more damping and slower following.
    /// </summary>
	public float distanceDamping = 5.0f;

    /// <summary>
    ///	Pitch angle constraints. Make sure pitch angle is always between this range!
    /// </summary>
	public float pitchAngleMin = -2.0f;
	public float pitchAngleMax = 90.0f;

    /// <summary>
    /// Distance constraints. 
    /// </summary>
	public float distanceMin = 5.0f;
	public float distanceMax = 100.0f;

    /// <summary>
    /// Look-ahead offset in world space, set by Update
    /// </summary>
	public Vector3 targetOffset = Vector3.zero;

    /// <summary>
    /// Target position offset: z along the target's forward, x along its right, y along world up
    /// </summary>
    public Vector3 targetOffset_2 = Vector3.zero;

    /// <summary>
    /// Pitch threshold above which the look-ahead offset in Update is active.
    /// </summary>
    float offsetEnabledPitch = 80;
    /// <summary>
    /// Maximum length of the look-ahead offset, in world units.
    /// </summary>
    float offsetDistance = 12f;

    /// <summary>
    /// Caching of myCamera, so that code is faster than GetComponent
    /// Needed if the camera Game Object is disabled
    /// </summary>
    [HideInInspector]
    public Camera camera;

    Vector3 targetPosition;
    float currentDistance;
    float deltaTime;
    float previosTime;
    Vector3 lastTargetPosition;

    /// <summary>
    /// Caching of myTransform.
    /// Needed because myTransform changes before OnDestroy code is called. 
    /// </summary>
    [HideInInspector]
    public Transform myTransform;

    /// <summary>
    /// Caching of target used optimising reasons.
    /// </summary>
    [HideInInspector]
    public Transform mtarget;

    private float t;
    private Vector3 v;
    private Vector3 f;
    private Quaternion rotation = new Quaternion();
    private Vector3 vectorForward = Vector3.zero;

    private bool isAnimatingLookAt = false;
    private bool isAnimatingLookFrom = false;

    private void Awake()
    {
        this.camera = this.GetComponentInChildren<Camera>();
        CameraSettingsManager.Instance.RegisterCarCam(this);
    }
	
	public virtual void Start()
	{     
        this.myTransform = transform;
		this.mtarget = target;               
	}
	
	public virtual void Update()
	{
        // The look-ahead offset applies only when a vehicle exists and the pitch is steeper than
        // offsetEnabledPitch (80 degrees), that is, a near top-down view; otherwise the offset is
        // reset to zero.
        if (ParkingGame.Gameplay.GameManager.Instance.Vehicle != null && pitchAngle > offsetEnabledPitch)
        {
            if (ParkingGame.Gameplay.GameManager.Instance.Vehicle.DrivingDirection > 0)
            {
                if (ParkingGame.Gameplay.GameManager.Instance.Trailers == null)
                    vectorForward = ParkingGame.Gameplay.GameManager.Instance.Vehicle.transform.forward;
                else
                    vectorForward = ParkingGame.Gameplay.GameManager.Instance.Trailers[ParkingGame.Gameplay.GameManager.Instance.Trailers.Length - 1].transform.forward;

                // While driving forward the offset points opposite to the velocity, scaled by 2
                // and clamped to plus or minus offsetDistance; at velocity 3 the offset is 6
                // units. The last trailer's facing is used when trailers exist.
                this.targetOffset = vectorForward * Mathf.Clamp((-2) * ParkingGame.Gameplay.GameManager.Instance.Vehicle.Velocity, -offsetDistance, offsetDistance);
            }
            else
                this.targetOffset = ParkingGame.Gameplay.GameManager.Instance.Vehicle.transform.forward * Mathf.Clamp((2) * ParkingGame.Gameplay.GameManager.Instance.Vehicle.Velocity, -offsetDistance, offsetDistance);
        }
        else
        {
            if (this.targetOffset != Vector3.zero)
                this.targetOffset = Vector3.zero;
        }
	}

    /// <summary>
    /// Camera logic on LateUpdate to only update after all character movement logic has been handled.
    /// </summary>
    public virtual void LateUpdate()
    {
        // Early out if we don't have a target
        if (!target)
        {
            previosTime = Time.realtimeSinceStartup;
            return;
        }

        // While the game is paused, deltaTime comes from real time, so the camera keeps easing
        // toward its rotation and distance; the target position snaps only when there is no world
        // offset.
        if (Time.timeScale == 0.0f)
        {
            deltaTime = Time.realtimeSinceStartup - previosTime;
            if (targetOffset_2 == Vector3.zero)
                targetPosition = target.position;                        
        }
        else
        {
            deltaTime = Time.deltaTime;                       
            if (targetOffset_2 != Vector3.zero)
            {
                targetPosition = SmoothApproach(targetPosition, lastTargetPosition, target.position +
                target.forward * targetOffset_2.z + target.right * targetOffset_2.x + Vector3.up * targetOffset_2.y, targetPositionDampening);                                    
            }
            else
            {
                targetPosition = SmoothApproach(targetPosition, lastTargetPosition, target.position, targetPositionDampening);                       
            }
        }

        // Damp the distance
        distance = Mathf.Clamp(distance, distanceMin, distanceMax);
        pitchAngle = ClampAngle(pitchAngle, pitchAngleMin, pitchAngleMax);

        // Using 1 - exp(-k * dt) as the lerp factor keeps smoothing independent of frame rate;
        // with k = 4 and dt = 0.02 the factor is about 0.077.
        rotation = Quaternion.Lerp(myTransform.rotation, GetTargetRotation(), 1 - Mathf.Exp(-rotationDampening * deltaTime));
        currentDistance = Mathf.Lerp(currentDistance, distance, 1 - Mathf.Exp(-distanceDamping * deltaTime));
        Vector3 position = new Vector3(0, 0, -currentDistance);
        Vector3 resultPosition = rotation * position + targetPosition;
        myTransform.rotation = rotation;
        myTransform.position = resultPosition;
        // The raw target position is stored, not the offset one, and SmoothApproach reads it next
        // frame as the past target position.
        lastTargetPosition = target.position;        
        previosTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Exponential follow that accounts for the target's own motion since the last frame. It
    /// returns the past position unchanged when Time.deltaTime is zero, which avoids dividing by
    /// zero.
    /// </summary>
    Vector3 SmoothApproach(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed)
    {
        if (Time.deltaTime > 0)
        {
            t = Time.deltaTime * speed;
            // Estimated target velocity over the step; t is the time multiplied by speed, so the
            // step is scaled by speed.
            v = (targetPosition - pastTargetPosition) / t;
            f = pastPosition - pastTargetPosition + v; 
            return targetPosition - v + f * Mathf.Exp(-t);
        }
        return pastPosition;
	}


    /// <summary>
    /// Set camera to required distance
    /// </summary>
    /// <param name="distance"></param>
    public void SetDistance(float distance)
    {
        this.distance = distance;
        // Setting currentDistance too skips the distance damping, so the camera jumps to the new
        // distance.
        currentDistance = distance;
    }

    /// <summary>
    /// Calculate desired rotation
    /// </summary>
    /// <returns></returns>
    Quaternion GetTargetRotation()
    {
        switch (cameraMode)
        {
            case CameraMode.WorldRelative:
                // Pitch and yaw are absolute, with only the target's heading (y) and roll (z)
                // carried over, so the camera does not tilt with the target's pitch.
                return Quaternion.Euler(pitchAngle, yawAngle + target.rotation.eulerAngles.y, target.rotation.eulerAngles.z);
            case CameraMode.TargetRelative:
                Quaternion yawRotation = Quaternion.AngleAxis(yawAngle, target.up);
                // Yaw turns about the target's up axis, then pitch turns about the yawed right
                // axis, so the camera follows the target's full orientation.
                return Quaternion.AngleAxis(pitchAngle, yawRotation * target.right) * (yawRotation * target.rotation);
        }
        return Quaternion.identity;
    }

    /// <summary>
    /// Wraps values only once, by 360, before clamping; inputs beyond plus or minus 720 are not
    /// fully wrapped.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}


    /// <summary>
    /// Snaps the camera to its resting pose: distance without damping, target position without
    /// smoothing, and rotation already at the target, so the LateUpdate call makes no visible
    /// movement.
    /// </summary>
    public void SetInPlaceImmediately()
    {        
        currentDistance = distance;       
        Vector3 mbounds = this.myTransform.position;
        this.myTransform.position = mbounds;

        if (this.targetOffset_2 != Vector3.zero)
        {
            targetPosition = target.position + target.forward * targetOffset_2.z + target.right * targetOffset_2.x + Vector3.up * targetOffset_2.y;                      
        }
        else
        {
            targetPosition = target.position;                        
        }
        lastTargetPosition = targetPosition;  
        
        if (target)        
            myTransform.rotation = GetTargetRotation(); 

        this.LateUpdate();
    }

    public void StartLookAtAnimation(Vector3 crashPosition, float animationDuration)
    {
        // Look-at and look-from stop each other's coroutine, so only one of them drives the camera
        // rotation.
        if (this.isAnimatingLookFrom)
        {
            StopAllCoroutines();
            this.isAnimatingLookFrom = false;
        }

        if (!this.isAnimatingLookAt)
        {
            this.isAnimatingLookAt = true;
            StartCoroutine(AnimateLookAt(crashPosition, animationDuration));
        }
    }

    public void StartLookFromAnimation()
    {
        if (this.isAnimatingLookAt)
        {
            StopAllCoroutines();
            this.isAnimatingLookAt = false;
        }

        if (!this.isAnimatingLookFrom)
        {
            this.isAnimatingLookFrom = true;
            StartCoroutine(AnimateLookFrom());
        }
    }

    private IEnumerator AnimateLookAt(Vector3 lookAtPosition, float animationDuration)
    {
        Transform camTransform = camera.transform;
        float startTime = Time.realtimeSinceStartup;
        float elapsed = 0f;

        Quaternion targetRotation = Quaternion.LookRotation(lookAtPosition - transform.position);
        // Ends once the Euler angles nearly match or the duration has passed; real time is used,
        // so this also runs while timeScale is zero.
        while (((targetRotation.eulerAngles - camTransform.rotation.eulerAngles).sqrMagnitude > 0.1f) && (elapsed < animationDuration))
        {
            // The lerp factor grows with elapsed time, so the turn speeds up; after about 3.3
            // seconds the factor reaches 1.
            camTransform.rotation = Quaternion.Lerp(camTransform.rotation, targetRotation, elapsed * 0.3f);
            yield return null;
            elapsed = Time.realtimeSinceStartup - startTime;

            targetRotation = Quaternion.LookRotation(lookAtPosition - transform.position);
        } 
        
        this.isAnimatingLookAt = false;
        OnCrashAnimationFinished();
    }

    /// <summary>
    /// Brings the child camera's local rotation back to identity over half a second, then raises
    /// the same finished event as the look-at animation.
    /// </summary>
    private IEnumerator AnimateLookFrom()
    {
        Transform camTransform = camera.transform;
        float startTime = Time.realtimeSinceStartup;
        float elapsed = 0f;
        float animationTime = 0.5f;

        Quaternion targetRotation = Quaternion.identity;
        Quaternion startRotation = camTransform.localRotation;

        while ((elapsed < animationTime))
        {
            camTransform.localRotation = Quaternion.Lerp(startRotation, targetRotation, elapsed / animationTime);
            yield return null;
            elapsed = Time.realtimeSinceStartup - startTime;
        }

        // Sets the exact identity rotation, since the loop stops before its factor reaches 1.
        camTransform.localRotation = Quaternion.identity;

        isAnimatingLookFrom = false;
        OnCrashAnimationFinished();
    }

    public void OnCrashAnimationFinished()
    {
        if (LookAtAnimationFinished != null)
        {
            LookAtAnimationFinished();
        }
    }

    public void OnDistanceChanged(bool allowIncrease)
    {
        if (DistanceChanged != null)
        {
            DistanceChanged(allowIncrease);
        }
    }
}
