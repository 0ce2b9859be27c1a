/*
 * Flies a player-controlled airplane through a waypoint course using a Rigidbody. On each physics
 * step it reads throttle and stick input, picks one of four AirplaneState values, eases pitch and
 * roll toward angles taken from the stick, and pushes the body forward with a force built from an
 * eased speed value. The state depends on whether the plane touches the road layer and on whether
 * the target speed is above or below the current one. Collision callbacks keep planeIsOnLand
 * current and pass contacts to CanAirPlaneCrash, which disables the plane when it finds a crash.
 * Waypoint events toggle the landing gear, and BreakAirplane raises breakButtonEvent and sets
 * isBreaking, which changes the on-land speed logic.
 */
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;
using UnityEngine.UI;
public class FlyScript : MonoBehaviour {
    private static FlyScript instance;
    /// <summary>
    /// Lazily finds the scene's FlyScript on first access and caches it; the static helpers
    /// CanAirPlaneCrash and BreakAirplane reach the plane only through this property.
    /// </summary>
    public static FlyScript Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(FlyScript)) as FlyScript;
            }
            return instance;
        }
    }

    /// <summary>
    /// Raised from breakAirplane before isBreaking is set, so handlers run while the plane is not
    /// yet in breaking mode.
    /// </summary>
    public static event BreakButtonHandler breakButtonEvent;
    protected void OnBreakButtonEvent()
    {
        if(breakButtonEvent!=null)
        {
            breakButtonEvent();
        }
    }

    private float steeringSensitivity = 1f;
    private float hAxisRotZ;
    private float vAxisRotX;
    private Vector3 forceAirPlane = Vector3.zero;
    private float worldVelocity;
    private float torque;
    private float speedMultiple = 2000000;
    private exSpriteFont speedIndicator;
    private exSpriteFont altitudeIndicator;
    private float relativeSpeed;
    public static bool useJoy;
    public int maxSpeed = 3;
    public int roadLayer = 9;
    private float dt;
    private float speedTo;

    [SerializeField]public AudioClip AudioNormal;
    [SerializeField]public AudioClip AudioAB;
    public bool planeIsOnLand = false;
    public AirplaneState gameState;
    public GameObject explosion;
    public GameObject centerOfMass;
    public static float airPortHeight;

    private GameObject arrowPP;
    private Transform targetWaypoint;
    private float vRot;
    private float hRot;
    private float vChange;
    private float rollStep;
    private float pitchStep;
    private float levelingPitch;
    private float turnVal;
    private bool isBreaking =false;

    /// <summary>
    /// Sets mass properties before any physics step: the center of mass comes from the centerOfMass
    /// child's local position, and a fixed, axis-aligned inertia tensor replaces the one Unity
    /// would derive from the colliders.
    /// </summary>
    void Awake()
    {
        GetComponent<Rigidbody>().centerOfMass = centerOfMass.transform.localPosition;
        GetComponent<Rigidbody>().inertiaTensorRotation = Quaternion.identity;
        GetComponent<Rigidbody>().inertiaTensor = new Vector3(50000, 20000, 30000); 
    }

	void Start () 
    {
        // Records the spawn height in a static field that other code can read through the class.
        airPortHeight = gameObject.transform.position.y;
        targetWaypoint = WaypointManager.Instance.ActiveWaypoint.transform;
        arrowPP = GameObject.Find("ArrowPP");
        gameState = AirplaneState.onLandSpeedUp;
        GameObject speedIndicatorGO = GameObject.Find("_PPSpeedIndicator");
        speedIndicator = speedIndicatorGO.GetComponent<exSpriteFont>();

        GameObject altitudeIndicatorGO = GameObject.Find("_PPAltitudeIndicator");
        altitudeIndicator = altitudeIndicatorGO.GetComponent<exSpriteFont>();

        WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
        GameManager.Instance.EndGameAnimationStarted += HandleAnimationStarted;
        GameManager.Instance.GameStarted += HandleGameStarted;
        GameManager.Instance.GameFinished += HandleGameFinished;

        // The plane starts with position and X/Z rotation frozen; FixedUpdate loosens these
        // constraints once speed or throttle rises.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    private void OnDestroy()
    {
        if (WaypointManager.Instance != null)
            WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
        if (WaypointManager.Instance != null)
        {
            GameManager.Instance.EndGameAnimationStarted -= HandleAnimationStarted;
            GameManager.Instance.GameStarted -= HandleGameStarted;
            GameManager.Instance.GameFinished -= HandleGameFinished;
        }
    }

    private void HandleGameFinished()
    {

    }

    private void HandleGameStarted()
    {
        MessageDisplayManager.Instance.DisplayMessage("For landing your speed \nmust be below 170 km/h");
    }

    private void HandleAnimationStarted()
    {

    }

    /// <summary>
    /// The first waypoint (index 0) retracts the gear after takeoff, and the last one (index
    /// Count-1) lowers it and shows a landing warning; other waypoints do nothing here.
    /// </summary>
    void HandleWaypointVisited(Waypoint waypoint, bool result)
    {
        if(waypoint.index==0)
        {
            LandingGearAnimation.ShowHideLandingGear(LandingGearState.isHide);
        }
        else if (waypoint.index == WaypointManager.Instance.Count-1)
        {
           LandingGearAnimation.ShowHideLandingGear(LandingGearState.isShow);
            MessageDisplayManager.Instance.DisplayMessage("LANDING", MessageStyle.Warning);
        }
    }

    void FixedUpdate()
    {
        // Keeps the previous target when no waypoint is active, so the arrow keeps pointing at the
        // last one.
        if (WaypointManager.Instance.ActiveWaypoint != null)
        {
            targetWaypoint = WaypointManager.Instance.ActiveWaypoint.transform;
        }
        Vector3 targetDirCurrent = targetWaypoint.position - transform.position;
        Quaternion newRotation = Quaternion.LookRotation(targetDirCurrent);
        arrowPP.transform.rotation = newRotation;
        dt = Time.fixedDeltaTime;
        throttleVal = PlayerInput.Instance.Throttle;

        if (planeIsOnLand && WaypointManager.Instance.VisitedAll)
        {
            BreakButton.Show();
        }
        if ((speedAirPlane<3 && throttleVal <= 0.01f ) || (isBreaking && forceAirPlane == Vector3.zero))
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
        else if (planeIsOnLand)
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
        else if(GetComponent<Rigidbody>().constraints!=RigidbodyConstraints.None )
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }

        hAxisRotZ = PlayerInput.Instance.CyclicLeftRight*-1f;
        vAxisRotX = PlayerInput.Instance.CyclicUpDown;
        // Displayed speed is twice the absolute forward component of the velocity in local space.
        // For example, 50 m/s along the nose reads as 100, and sideways motion is ignored.
        speedAirPlane = Mathf.Abs(transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).z * 2f);
        worldVelocity = Mathf.Abs(GetComponent<Rigidbody>().velocity.magnitude);

        // A dead zone of 0.05 on either stick axis decides whether stick steering or automatic
        // leveling runs this step.
        if (Mathf.Abs(PlayerInput.Instance.CyclicUpDown) > 0.05f || Mathf.Abs(PlayerInput.Instance.CyclicLeftRight) > 0.05f)
        {
            useJoy = true;
        }
        else
        {
            useJoy = false;
        }
        
        // Compares the target speed with the current eased speed; when they are equal, gameState
        // keeps its previous value.
        if(planeIsOnLand)
        {
            if (speedTo > relativeSpeed)
            {
                gameState = AirplaneState.onLandSpeedUp;
            }
            else if (speedTo < relativeSpeed)
            {
                gameState = AirplaneState.onLandSpeedDown;
            }
        }
        else
        {
            if(speedTo>relativeSpeed)
            {
                gameState = AirplaneState.inAirSpeedUp;
            }
            else if(speedTo<relativeSpeed)
            {
                gameState =AirplaneState.inAirSpeedDown;
            }
        }
       
        if (useJoy)
        {
            if(speedAirPlane < 3f)
            {
                hAxisRotZ = 0f;
            }
            // On the ground at speed 120 or below, pitch input is zeroed, so the nose cannot rise
            // before takeoff speed.
            if (speedAirPlane <= 120 && planeIsOnLand)
            {
                vRot = 0f;
            }
            else if (speedAirPlane < 180f && (gameState == AirplaneState.inAirSpeedUp || gameState == AirplaneState.onLandSpeedUp))
            {
                // Below 180 while accelerating, pitch eases three times slower and roll 1.5 times
                // slower than in the else branch.
                vRot = Mathf.Lerp(vRot, (vAxisRotX * 25f + vChange), dt * steeringSensitivity/3);
                hRot = Mathf.Lerp(hRot, (hAxisRotZ*39f), dt * steeringSensitivity/1.5f);
            }
            else
            {
                vRot = Mathf.Lerp(vRot, (vAxisRotX * 25f + vChange), dt * steeringSensitivity);
                hRot = Mathf.Lerp(hRot, (hAxisRotZ*39f), dt * steeringSensitivity);
            }
            // When slowing in the air below 180, vRot is pulled toward at least 3 degrees (nose
            // down in Unity's X-rotation convention). vChange adds an offset: it eases toward 1
            // below height 3, toward 3 below 15, and otherwise toward the stick's pitch magnitude.
            if (speedAirPlane < 180f && gameState == AirplaneState.inAirSpeedDown)
            {
                if (vRot < 3f)
                {
                    vRot = Mathf.Lerp(vRot,3f, dt* steeringSensitivity);
                }
                if(transform.position.y<3)
                {
                    vChange =Mathf.Lerp(vChange,1, dt* 5f);
                }
                else
                {
                    if(transform.position.y<15)
                    {
                        vChange = Mathf.Lerp(vChange, 3, dt * 5f);
                    }
                    else
                    {
                        vChange = Mathf.Lerp(vChange, Mathf.Abs(vAxisRotX * 25f), dt * 0.5f);
                    }
                }
                
            }
            else
            {
                // Outside a slow descent, the extra pitch offset slowly decays toward zero.
                vChange = Mathf.Lerp(vChange, 0, dt * 0.1f);
            }
            if (planeIsOnLand && speedAirPlane > 1f)
            {
            // On the ground, pitch follows at 80% of vRot, and the plane steers by yawing around
            // the down axis with a heavily smoothed turn value.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(vRot * 0.8f, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z), dt * 10);
                turnVal = Mathf.Lerp(turnVal, hAxisRotZ, 0.005f);
                transform.Rotate(Vector3.down, turnVal*0.02f);
            }
            else if (speedAirPlane > 1f)
            {
                // Euler X lies in [0,360), so angles above 180 are shifted by -360 before the
                // difference is taken; for example, 350 becomes -10. The eased difference becomes
                // the step size for RotateTowards.
                if(transform.rotation.eulerAngles.x>180 && transform.rotation.eulerAngles.x<360)
                {
                    pitchStep = Mathf.Lerp(pitchStep, Mathf.Abs(vRot - (transform.rotation.eulerAngles.x-360)), dt);
                }
                else
                {
                    pitchStep = Mathf.Lerp(pitchStep, Mathf.Abs(vRot - transform.rotation.eulerAngles.x), dt);
                }
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(vRot, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z), pitchStep * 0.8f);
                // Roll gets the same wrap as pitch: with hRot 20 and Z at 350, the difference is
                // |20 - (-10)| = 30.
                if (transform.rotation.eulerAngles.z > 180 && transform.rotation.eulerAngles.z < 360)
                {
                    rollStep = Mathf.Lerp(rollStep, Mathf.Abs(hRot - (transform.rotation.eulerAngles.z - 360)), dt);
                }
                else
                {
                    rollStep = Mathf.Lerp(rollStep, Mathf.Abs(hRot - transform.rotation.eulerAngles.z), dt);
                }
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, hRot), rollStep);
                // Adds yaw torque about the world Y axis only while the roll already leans to the
                // side the stick asks for. The torque eases toward hAxisRotZ times -20000 and is
                // applied only when its sign matches that direction.
                if (hAxisRotZ > 0)
                {
                    if (transform.rotation.eulerAngles.z < 180)
                    {
                        if (transform.rotation.eulerAngles.z > 0)
                        {
                            torque = Mathf.Lerp(torque, hAxisRotZ * -20000f, dt*5);
                            if (hAxisRotZ != 0 && torque<=0)
                            {
                                GetComponent<Rigidbody>().AddTorque(0f, torque, 0f);
                            }
                        }
                    }
                }
                else if (hAxisRotZ < 0)
                {
                    if (transform.rotation.eulerAngles.z > 180)
                    {
                        if (transform.rotation.eulerAngles.z < 360)
                        {
                            torque = Mathf.Lerp(torque, hAxisRotZ * -20000f, dt*5);
                            if (hAxisRotZ != 0 && torque >= 0)
                            {
                                GetComponent<Rigidbody>().AddTorque(0f, torque, 0f);
                            }
                        }
                    }
                }
            }
            levelingPitch = 0;
        }
        else
        {
            // With no stick input, steering memory is cleared, and in the air the plane levels out
            // at 9 degrees per second of step time.
            turnVal = 0;
            torque = 0;
            if (speedAirPlane < 180f && !planeIsOnLand)
            {
                // Below 180 in the air, the leveled pitch creeps toward 3 degrees instead of 0.
                levelingPitch = Mathf.Lerp(levelingPitch, 3f, dt * 0.1f);
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(levelingPitch, transform.rotation.eulerAngles.y, 0), dt*9);
            }
            else if (!planeIsOnLand)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0), dt * 9);
            }
            
            // Copies the current roll and pitch back into hRot and vRot, in signed form (-180 to
            // 180), so stick steering starts from the present attitude and does not jump.
            if(transform.rotation.eulerAngles.z>180)
            {
                hRot = -1 * (360 - transform.rotation.eulerAngles.z);
            }
            else
            {
                hRot = transform.rotation.eulerAngles.z;
            }
            if (transform.rotation.eulerAngles.x > 180)
            {
                vRot = -1 * (360 - transform.rotation.eulerAngles.x);
            }
            else
            {
                vRot = transform.rotation.eulerAngles.x;
            }
        }

        float changeSpeedTime = dt*0.1f;
        switch (gameState)
        {
            case AirplaneState.inAirSpeedDown:
                // A slow descent never targets less than a quarter of speedMultiple, so the target
                // speed stays at 500,000 or more.
                if (throttleVal < 0.25f)
                {
                    speedTo = speedMultiple * 0.25f;
                }
                else
                {
                    speedTo = throttleVal * speedMultiple;
                }
                changeSpeedTime = dt * 0.1f;
                break;
            case AirplaneState.inAirSpeedUp:
                    speedTo = throttleVal * speedMultiple;
  
                break;
            case AirplaneState.onLandSpeedDown:
                // On the ground with throttle below 0.1 and no breaking, a small idle target of 1%
                // is kept. Breaking makes the speed ease 50 times faster toward the throttle-based
                // target.
                if (throttleVal < 0.1f && !isBreaking)
                {
                    speedTo = speedMultiple * 0.01f;
                }
                else
                {
                    speedTo = throttleVal * speedMultiple;
                }
                changeSpeedTime = isBreaking ? dt * 5f : dt * 0.1f;
                break;
            case AirplaneState.onLandSpeedUp:
                changeSpeedTime = dt * 0.05f;
                speedTo = throttleVal * speedMultiple;
                break;
        }

        if (gameState == AirplaneState.inAirSpeedDown)
        {
            // Sinks the plane 0.1 units each step while slowing in the air, moving the transform
            // directly rather than through physics.
            transform.position += Vector3.down*0.1f;
        }

        // Eases the current speed toward the target by a fraction of the gap each step. For
        // example, with a 0.02 s step and factor 0.1, it closes 0.2% of the gap per step.
        relativeSpeed = Mathf.Lerp(relativeSpeed, speedTo, changeSpeedTime);
        forceAirPlane = transform.forward * maxSpeed * relativeSpeed * 0.3f;
        GetComponent<Rigidbody>().AddForce(forceAirPlane, ForceMode.Force);

        speedIndicator.text = "SPEED: " + ((int)speedAirPlane).ToString();
        altitudeIndicator.text = "ALTITUDE: " + ((int)transform.position.y).ToString();

        // Wing trails appear only under hard roll input (above 0.8) while above height 150 and
        // moving faster than 138 in world velocity.
        if (Mathf.Abs(hAxisRotZ) > 0.8f)
        {
            if (transform.position.y > 150f && worldVelocity > 138)
            {
                wingTrails = true;
            }
            else
            {
                wingTrails = false;
            }
        }
        else
        {
            wingTrails = false;
        }

        // Redirects the whole velocity along the nose while keeping its magnitude, so the plane
        // never slides sideways or keeps drifting after it turns.
        GetComponent<Rigidbody>().velocity = transform.forward.normalized * GetComponent<Rigidbody>().velocity.magnitude;
    }

   /// <summary>
   /// Static so other code can read them through the class; throttleVal and speedAirPlane are
   /// written in FixedUpdate.
   /// </summary>
   public static bool wingTrails;
    public static float throttleVal;
    public static float speedAirPlane;

    /// <summary>
    /// Runs the crash check first, so a crash may deactivate the plane before planeIsOnLand is
    /// updated; any collider not on roadLayer counts as leaving land.
    /// </summary>
    private void OnCollisionEnter(Collision coll)
    {
        CanAirPlaneCrash(coll);
        if (coll.gameObject.layer == roadLayer)
        {
            planeIsOnLand = true;
        }
        else
        {
            planeIsOnLand = false;
        }
    }

    /// <summary>
    /// Leaving any collider clears planeIsOnLand; OnCollisionStay sets it again on the next step
    /// while road contact remains.
    /// </summary>
    private void OnCollisionExit(Collision coll)
    {
        planeIsOnLand = false;
    }

    private void OnCollisionStay(Collision coll)
    {
        if (coll.gameObject.layer == roadLayer)
        {
            planeIsOnLand = true;
        }
    }

    /// <summary>
    /// Each contact is classed: a wheel collider touching the road below speed 170 is safe, and
    /// anything else is a crash. Each pass overwrites result, so the returned value comes from the
    /// final contact. Zero contacts returns false.
    /// </summary>
    private bool canAirPlaneCrash(Collision collision)
    {
        int contactCount = collision.contacts.Length;
        if (contactCount > 0 )
        {
            bool result = false;
            for (int i = 0; i < contactCount; i++)
            {
                GameObject thisColliderObj = collision.contacts[i].thisCollider.gameObject;
                GameObject collObj = collision.collider.gameObject;

                if (thisColliderObj.GetComponent<AirPlaneDestroyCollider>() != null)
                {
                    if (thisColliderObj.GetComponent<AirPlaneDestroyCollider>().colliderType == ColliderTypes.wheels)
                    {
                        if(collObj.layer == roadLayer && speedAirPlane < 170f)
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }
        return false;
    }

    static bool crashed;
    /// <summary>
    /// Stores the verdict in a static field and, on a crash, disables the plane through Instance.
    /// </summary>
    public static bool CanAirPlaneCrash(Collision collision)
    {
        crashed= Instance.canAirPlaneCrash(collision);
        if (crashed)
        {
            Instance.ExploseionAiplane();
        }
        return crashed;
    }

    private void ExploseionAiplane()
    {
        // Only moves the explosion object to the plane's position, then deactivates the plane,
        // which stops its FixedUpdate and collisions.
        explosion.transform.position = transform.position;
        gameObject.SetActive(false);
    }

    private void breakAirplane()
    {
        OnBreakButtonEvent();
        isBreaking = true;
    }

    public static void BreakAirplane()
    {
        Instance.breakAirplane();
    }

}
