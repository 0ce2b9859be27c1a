using UnityEngine;
using ParkingGame.Gameplay;

/// <summary>
/// Moves the lift between the heights in floorYPosition, one configured sequence per car trigger.
/// After the last sequence it wraps back to the first. Rewind restores it through PrepareForRewind,
/// then SetValues, then PlayAnimationAfterRewind.
/// </summary>
public class InGameLift : MonoBehaviour
{
    //Lift Manager
    private LiftLevelManager liftManager;
    //Reference to my config
    private LiftLevelConfig myConfig;
    //Reference to current sequence
    private LiftLevelSequence currentSequence;
    //Reference to my Floor Switcher
    public LiftFloorSwitcher myLiftFloorSwitcher;
    //Reference to my cameraHandler
    private LiftCameraHandler myCameraHandler;

    //Rigidbody of the lift
    private Rigidbody myRigidbody;
    //Reference to my lift transform
    [HideInInspector]
    public Transform myTransform;

    //Reference to the car
    private Vehicle targetCar;
    
    //This lift Identifier
    public LiftIdentifier myLiftIdentifier;

    //Camera positions for all floors
    public Transform[] liftCameraPositions;
    //Camera position above the lift
    public Transform aboveLiftCameraPosition;
    
    /// <summary>
    /// Range only limits the inspector value. The speed is handed to LiftAnimation once, in
    /// SetupLift.
    /// </summary>
    [Range(0.01f, 1f)]
    //Lift speed
    public float speed = 0.2f;
    //Array of available floors' positions
    public float[] floorYPosition = new float[3];
    //Default floor
    public int defaultFloor;
    //Current floor the lift is in
    [HideInInspector]
    public int currentFloor;

    //Current sequence number the lift is in
    [HideInInspector]
    public int currentSequenceNumber;

    //Main animation class
    private LiftAnimation myLiftAnimation;
    //Animation trigger
    private LiftAnimationTrigger myAnimationTrigger;
    //True when the lift was triggered and is animating
    [HideInInspector]
    public bool triggered;

    //Lift's camera support
    //Good/Bad positional data provided
    private bool liftSupportsCamera;

    /// <summary>
    /// When set, Update starts the current sequence on the first frame where a config exists and
    /// nothing is animating. HandleAnimationEnded and ResetValues clear it.
    /// </summary>
    public bool triggerSequence;

    #region Unity Functions

    /// <summary>
    /// Camera support is checked once here, so later changes to the camera positions or floor array
    /// are not picked up.
    /// </summary>
    void Start()
    {
        myTransform = transform;
        myLiftAnimation = new LiftAnimation();
        myAnimationTrigger = GetComponentInChildren<LiftAnimationTrigger>();

        //Check if lift has everything we need to support the camera system
        liftSupportsCamera = CheckCameraSupport();

        // Subscribe before any level load can set up and start an animation.
        myLiftAnimation.AnimationEnded += HandleAnimationEnded;

        //If the lift floor switcher is not assigned - try to find it automatically
        if (myLiftFloorSwitcher == null)
        {
            // Fallback when the inspector field is empty. It may still be null; every use of the
            // switcher checks for that.
            myLiftFloorSwitcher = GetComponentInParent<LiftFloorSwitcher>();
        }

        //If game manager is working
        if (GameManager.Instance != null)
        {
            //Subscribe to level loaded event
            GameManager.Instance.LevelLoaded += GameManager_Instance_LevelLoaded;
            // Subscriptions happen only if GameManager exists at Start. A lift created earlier
            // never receives level loads.
            GameManager.Instance.GameRestart += GameManager_Instance_GameRestart;
        }
        //If animation trigger exists
        if (myAnimationTrigger != null)
        {
            //Subscribe to its events
            myAnimationTrigger.CarInCollider += MyAnimationTrigger_CarInCollider;
            myAnimationTrigger.CarStayedInCollider += MyAnimationTrigger_CarStayedInCollider;
        }

        //Assign rigidbody
        myRigidbody = GetComponent<Rigidbody>();
    }

    void Update()
    {
        // The isAnimating check stops a move from being restarted halfway. myConfig is null until
        // a level has loaded.
        if (triggerSequence && myConfig != null && !myLiftAnimation.isAnimating)
        {
            TriggerNextSequence();
        }
    }

    /// <summary>
    /// Unsubscribe so the long-lived GameManager no longer calls into a destroyed lift.
    /// </summary>
    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= GameManager_Instance_LevelLoaded;
            GameManager.Instance.GameRestart -= GameManager_Instance_GameRestart;
        }

        if (myLiftAnimation != null)
        {
            myLiftAnimation.AnimationEnded -= HandleAnimationEnded;
        }

        if (myAnimationTrigger != null)
        {
            myAnimationTrigger.CarInCollider -= MyAnimationTrigger_CarInCollider;
            myAnimationTrigger.CarStayedInCollider -= MyAnimationTrigger_CarStayedInCollider;
        }
    }

    #endregion

    #region Camera System

    /// <summary>
    /// Checks for good or bad positional data needed for the lift system work properly
    /// </summary>
    private bool CheckCameraSupport()
    {
        //Check for camera position
        if (aboveLiftCameraPosition != null)
        {
            //Check for other data
            if (liftCameraPositions != null && floorYPosition != null && liftCameraPositions.Length == floorYPosition.Length)
            {
                //Check for null positions
                for (int i = 0; i < liftCameraPositions.Length; i++)
                {
                    // One missing floor camera turns off camera support for the whole lift.
                    if (liftCameraPositions[i] == null)
                    {
                        return false;
                    }
                }
                //All good - return true
                return true;
            }
            else
                return false;
        }
        else
            return false;
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Enables only current floor if floorSwitcher was provided
    /// </summary>
    private void EnableOnlyCurrentFloor()
    {
        //Check if floor switcher is assigned
        if (myLiftFloorSwitcher == null)
            return;

        //Loop through all floors
        for (int i = 0; i < floorYPosition.Length; i++)
        {
            //All floors except current one
            if (i != currentFloor)
            {
                //Switch off
                myLiftFloorSwitcher.SwitchFloor(i, false);
            }
            else
            {
                //Current - switch on
                myLiftFloorSwitcher.SwitchFloor(i, true);
            }
        }
    }

    /// <summary>
    /// Enables only my current floor. Does not disable others! Use EnableOnlyCurrentFloor() to disable others too.
    /// </summary>
    private void EnableMyFloor()
    {
        // Other floors keep whatever state they had.
        if (myLiftFloorSwitcher != null)
        {
            myLiftFloorSwitcher.SwitchFloor(currentFloor, true);
        }
    }

    /// <summary>
    /// Sets up the lift, before the game has started with first sequence
    /// </summary>
    private void SetupLift()
    {
        //Setup initial sequence
        currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];
        //Set initial floor
        currentFloor = currentSequence.startingFloor;
        //Enable only it
        EnableMyFloor();
        //Set animation parameters for first sequence
        myLiftAnimation.SetAnimationParameters(speed, GetFloorPosition(currentSequence.startingFloor), GetFloorPosition(currentSequence.endFloor), this, myTransform, false);
        //Move myself to transform, according to current floor
        MoveToTransform(currentFloor);
        //Enable trigger
        myAnimationTrigger.EnableTrigger();
    }

    /// <summary>
    /// Returns the lift to its default position & sequence
    /// </summary>
    private void ReturnToStartingPosition()
    {
        //Default floor
        currentFloor = defaultFloor;
        //No animations
        currentSequenceNumber = 0;
        //Only enable default floor
        EnableMyFloor();
        //Move to transform
        MoveToTransform(currentFloor);
    }

    /// <summary>
    /// Converts floor to floor position
    /// </summary>
    /// <param name="floor">Index of floor</param>
    private float GetFloorPosition(int floor)
    {
        //Check if we want to use something that does not exist or is less than zero - warn
        if (floor < 0)
        {
            // An out-of-range floor is clamped instead of throwing. -1 becomes 0, and with 3
            // floors, 5 becomes 2. With an empty array the clamp gives -1 and the read still
            // throws.
            Debug.LogWarning("InGameLift: Requested not existing floor!");
            floor = 0;
        }
        else if (floor >= floorYPosition.Length)
        {
            Debug.LogWarning("InGameLift: Requested not existing floor!");
            floor = floorYPosition.Length - 1;
        }
        return floorYPosition[floor];
    }

    /// <summary>
    /// Moves lift to floor (sets it at the same height as that floor's value)
    /// </summary>
    /// <param name="floor">Index of a floor</param>
    private void MoveToTransform(int floor)
    {
        //Get current position
        Vector3 newPosition = myTransform.localPosition;
        //Change only Y value
        newPosition.y = GetFloorPosition(floor);
        //Set
        myTransform.localPosition = newPosition;
    }

    /// <summary>
    /// Triggers next sequence in the lift (one tween - from point to different point)
    /// </summary>
    public void TriggerNextSequence()
    {
        //Check if we are not NULL
        if (currentSequence != null)
        {
            //Set new animation parameters
            myLiftAnimation.SetAnimationParameters(GetFloorPosition(currentSequence.startingFloor), GetFloorPosition(currentSequence.endFloor), false);
            //Remember that I was triggered
            triggered = true;
            //Animate
            myLiftAnimation.StartAnimation();
            //Check if lift supports camera and has a camera handler
            if (liftSupportsCamera && myCameraHandler != null)
            {
                //If camera is not working
                if (!myCameraHandler.isWorking)
                {
                    //Turn on new cameras
                    myCameraHandler.TurnOnCamera(currentSequence);
                }
            }
        }
    }

    /// <summary>
    /// Moves the car to the middle of the lift
    /// </summary>
    private void MoveCarToMiddleOfLift()
    {
        //Check if we are not null
        if (myAnimationTrigger.myVisualizer != null)
        {
            //Car and its transform
            Vehicle car = GameManager.Instance.Vehicle;
            // The visualizer's position is treated as the middle of the lift.
            Transform liftTransform = myAnimationTrigger.myVisualizer.transform;
            //Get our lift middle position & keep the height of car
            Vector3 carPosition = car.transform.position;
            // Only x and z change. Height and rotation stay as they are.
            carPosition.x = liftTransform.position.x;
            carPosition.z = liftTransform.position.z;
            //Move car
            car.transform.position = carPosition;
        }
    }

    /// <summary>
    /// Resets all used values
    /// </summary>
    private void ResetValues()
    {
        //Reset all values
        currentFloor = defaultFloor;
        currentSequenceNumber = 0;
        triggered = false;
        // Dropped so a config from the previous level cannot be reused if the new level has no
        // lift manager.
        liftManager = null;
        myConfig = null;
        currentSequence = null;
        myCameraHandler = null;
        if (myLiftAnimation != null)
            myLiftAnimation.ResetValues();
        if (myAnimationTrigger != null)
            myAnimationTrigger.DisableTrigger();
        // Restores interpolation in case a rewind left it at None.
        if (myRigidbody != null)
            myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        triggerSequence = false;
    }

    /// <summary>
    /// Prepare for rewind (used for reverting rewound and then start playing)
    /// </summary>
    public void PrepareForRewind()
    {
        // Stops the current move and disarms the trigger so the rewound state is not driven by the
        // old animation.
        if (myLiftAnimation != null)
            myLiftAnimation.ResetValues();
        //Reset my camera handler
        if (myCameraHandler != null)
        {
            myCameraHandler.ResetState();
            // TriggerNextSequence only turns the camera on while isWorking is false, so clearing
            // it lets the camera start again.
            myCameraHandler.isWorking = false;
        }
        if (myAnimationTrigger != null)
            myAnimationTrigger.DisableTrigger();
        // Without interpolation, each position set during rewind is shown directly instead of
        // being blended from the previous physics step.
        if (myRigidbody != null)
            myRigidbody.interpolation = RigidbodyInterpolation.None;
    }

    /// <summary>
    /// Do things that are necessary after rewind, prepare the lift for restarting the rewound part
    /// </summary>
    public void PlayAnimationAfterRewind()
    {
        // Reads currentSequenceNumber and triggered, so SetValues must run first. The sequence
        // number is used as an index without a range check.
        if (myRigidbody != null)
            myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        //Get flags
        if (myConfig != null && myConfig.sequenceOfLift != null)
        {
            //Get current sequence
            currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];
            //If animation is stopped, trigger it
            if (triggered)
            {
                // The move restarts from its sequence's starting floor height, not from the Y
                // value set by SetValues.
                TriggerNextSequence();
            }
            //Enable animation trigger too (no need for a check if we have not triggered). Just to be sure we can work again.
            else
            {
                // A lift that had not started yet waits for the car again.
                myAnimationTrigger.EnableTrigger();
            }
        }
    }

    /// <summary>
    /// Sets this lift (floor, sequence, etc.) to the received values. Used for setting values after rewind.
    /// </summary>
    /// <param name="currentY">Current Y value</param>
    /// <param name="currentFloor">Current Floor</param>
    /// <param name="currentSequenceNumber">Sequence number</param>
    /// <param name="currentTriggered">True if triggered</param>
    public void SetValues(float currentY, int currentFloor, int currentSequenceNumber, bool currentTriggered)
    {
        //Move lift to currentY
        Vector3 newPosition = myTransform.localPosition;
        // Only the height is written. currentSequence is refreshed later, in
        // PlayAnimationAfterRewind.
        newPosition.y = currentY;
        myTransform.localPosition = newPosition;
        //Set values
        this.currentFloor = currentFloor;
        this.currentSequenceNumber = currentSequenceNumber;
        this.triggered = currentTriggered;
    }

    #endregion

    #region Events

    /// <summary>
    /// Level was loaded and the game started
    /// </summary>
    void GameManager_Instance_LevelLoaded()
    {
        //Reset all values
        ResetValues();
        //Assign references
        liftManager = LiftLevelManager.Instance;
        //Check if lift supports camera and camera exists
        if (liftSupportsCamera && LiftCameraController.Instance != null)
        {
            //Create camera handler
            myCameraHandler = new LiftCameraHandler(liftCameraPositions, aboveLiftCameraPosition, LiftCameraController.Instance, myLiftAnimation, myAnimationTrigger, myLiftFloorSwitcher);
        }

        //Check if we have lift manager
        if (liftManager != null)
        {
            //Get lift config from game's lift manager
            myConfig = liftManager.getMyConfig(myLiftIdentifier);
        }
        else
        {
            //Return to the intial position
            ReturnToStartingPosition();
        }

        //If we still have no config - return to starting position
        if (myConfig == null)
        {
            //Return to initial position
            ReturnToStartingPosition();
            myAnimationTrigger.DisableTrigger();
        }
        //We have a config, setup sequences
        else
        {
            // SetupLift reads sequenceOfLift[0], so a config needs at least one sequence and an
            // animation trigger.
            SetupLift();
        }
    }

    /// <summary>
    /// Game has been restarted
    /// </summary>
    void GameManager_Instance_GameRestart()
    {

    }

    #endregion

    #region Private functions

    /// <summary>
    /// Checks if the lift has a next sequence
    /// </summary>
    private bool CheckIfHasNextSequence()
    {
        //If current sequence number is bigger than number of all sequences - return false
        if (currentSequenceNumber >= myConfig.sequenceOfLift.Length)
        {
            // With 3 sequences, the number is 3 after the third move, so this returns false and
            // the lift wraps to sequence 0.
            return false;
        }
        //Otherwise return true
        else
            return true;
    }

    /// <summary>
    /// With currentSequence null, TriggerNextSequence does nothing until a sequence is assigned
    /// again.
    /// </summary>
    private void DisableLift()
    {
        currentSequence = null;
        myAnimationTrigger.DisableTrigger();
    }

    /// <summary>
    /// Sets up values to start from first sequence
    /// </summary>
    private void ReturnToFirstSequence()
    {
        currentSequenceNumber = 0;
        currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];
        // Re-armed after a wait, so the car still standing on the lift does not immediately
        // retrigger it.
        myAnimationTrigger.EnableTriggerAfterWaiting();
    }

    /// <summary>
    /// Handles animation ended event and then triggers next sequence
    /// </summary>
    void HandleAnimationEnded()
    {
        //Assign current floor info
        currentFloor = currentSequence.endFloor;
        //Set next sequence
        currentSequenceNumber++;

        //Check if lift supports camera and has a camera handler
        if (liftSupportsCamera && myCameraHandler != null)
        {
            // Called after currentFloor and the sequence number have advanced.
            myCameraHandler.HandleAnimationEnded();
        }
        
        //If we have a next sequence
        if (CheckIfHasNextSequence())
        {
            //Set next sequence
            currentSequence = myConfig.sequenceOfLift[currentSequenceNumber];
            //Enable trigger
            myAnimationTrigger.EnableTriggerAfterWaiting();
        }
        //We are finished
        else
        {
            //Reset to first sequence
            ReturnToFirstSequence();
        }

        //Reset flags
        triggered = false;
        // Cleared last so Update does not start the next sequence on its own.
        triggerSequence = false;
    }

    /// <summary>
    /// Car is in trigger
    /// </summary>
    void MyAnimationTrigger_CarStayedInCollider()
    {
        //Trigger
        TriggerNextSequence();
        //Move the car
        MoveCarToMiddleOfLift();
        //Disable trigger
        myAnimationTrigger.DisableTrigger();
    }

    /// <summary>
    /// Car has entered the trigger
    /// </summary>
    void MyAnimationTrigger_CarInCollider()
    {

    }

    #endregion
}
