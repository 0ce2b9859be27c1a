using ParkingGame;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.IntroCameraAnimation;
using System.Collections;
using UnityEngine;

public class GearStick : StateControll
{
    /// <summary>
    /// The stick model
    /// </summary>
    public exSprite stickModel;

    /// <summary>
    /// The background model
    /// </summary>
    public exSprite backgroundModel;

    /// <summary>
    /// The lock while car is moving
    /// </summary>
    public bool lockWhileCarMoving;

    /// <summary>
    /// The stick's travel along the axis
    /// </summary>
    private float stickTravel;

    /// <summary>
    /// Speed at or above which shifting is refused while lockWhileCarMoving is set.
    /// </summary>
    public float maximumVelocityForShift = 7f;
    /// <summary>
    /// The base position
    /// </summary>
    private float basePosition;

    /// <summary>
    /// State of gear - should not be changed after intro animation cutscene
    /// </summary>
    private static int gearState;

    /// <summary>
    /// Stick model background reduction factor
    /// </summary>
    private float rendererSizeMultiplier = 0.925f;

    /// <summary>
    /// the true if start will be executed
    /// </summary>
    private bool isStarted;

    #region Unity's functions ///////////////////////
    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();
        ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;

        // When stickModel is set, backgroundModel must also be set.
        if (stickModel != null)
        {
            // Stick travel along the axis is the background length shrunk by 0.925, minus the
            // stick length. For example, a background of 2.0 and a stick of 0.5 gives
            // 2.0*0.925-0.5 = 1.35.
            stickTravel = backgroundModel.GetComponent<Renderer>().bounds.size[(int)axis] * rendererSizeMultiplier - stickModel.GetComponent<Renderer>().bounds.size[(int)axis];

            // This is the lowest stick position: the background centre minus (scaled half-extent
            // minus stick half-extent). For example, centre 0, extent 1.0 and stick extent 0.25
            // gives -0.675, so the top is -0.675+1.35 = 0.675.
            basePosition = backgroundModel.GetComponent<Renderer>().bounds.center[(int)axis] - (backgroundModel.GetComponent<Renderer>().bounds.extents[(int)axis] * rendererSizeMultiplier - stickModel.GetComponent<Renderer>().bounds.extents[(int)axis]);
        }
        PutStickInPosition();
        isStarted = true;
        // Unity runs OnEnable before Start, while isStarted is still false. Calling it here
        // applies the shared gear state once setup is done.
        OnEnable();
    }

    /// <summary>
    /// On destroy
    /// </summary>
    protected void OnDestroy()
    {
        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }
    }
    #endregion //////////////////////////////////
    #region Methods /////////////////////////////
    protected void OnEnable()
    {
        if (isStarted) // case when object is disabled while start method have not been invoked
        {
            State = gearState;
            // Setting LastState equal to State makes OnStateChange send neither GearUp nor
            // GearDown for this restore.
            LastState = State;
            OnStateChange();
        }
    }

    private void HandleLevelLoaded()
    {
        // Inactive sticks skip the level-load reset.
        if (gameObject.activeInHierarchy)
        {
            ResetState();
            gearState = State;
            PlayerInput.Instance.GearUp();
        }
    }

    /// <summary>
    /// Handles the collider touch up.
    /// </summary>
    /// <param name="touch">The touch.</param>
    public override void HandleColliderTouchUp(ObserverTouch touch)
    {
        // Shifting is allowed only while recording, or when there is no recorder. It is refused at
        // or above maximumVelocityForShift when lockWhileCarMoving is set.
        if ((GameStateRecorder.Instance == null || GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Recording)
            && !(lockWhileCarMoving && GameManager.Instance.Vehicle.Velocity >= maximumVelocityForShift))
        {
            if (IntroCameraAnimations.Instance!=null)
            {
                IntroCameraAnimations.Instance.StopAllAnimations();
            }

            // The stick acts as a toggle between maxState and minState, and states in between
            // ignore the tap. Unless the cabin camera is active, the camera moves to the front or
            // the back.
            if (State == maxState)
            {
                if (CameraSettingsManager.Instance.CurrentCamType != CameraType.Cabin)
                {
                    CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Front);
                }
                DecreaseState();
            }
            else if (State == minState)
            {
                if (CameraSettingsManager.Instance.CurrentCamType != CameraType.Cabin)
                {
                    CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Back);
                }
                IncreaseState();
            }
        }
    }

    /// <summary>
    /// Handles the end touch.
    /// </summary>
    /// <param name="touch">The touch.</param>
    public override void HandleColliderEndMove(ObserverTouch touch)
    {
    }

    /// <summary>
    /// Handles the touch move.
    /// </summary>
    /// <param name="touch">The touch.</param>
    public override void HandleColliderMoving(ObserverTouch touch)
    {
        if (stickModel != null)
        {
            Vector3 position = stickModel.transform.position;

            position[(int)axis] = position[(int)axis] + touch.deltaWorldPosition[(int)axis];

            // Dragging keeps the stick between basePosition and basePosition + stickTravel.
            position[(int)axis] = Mathf.Clamp(position[(int)axis], basePosition, basePosition + stickTravel);

            stickModel.transform.position = position;
        }
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="state">The new state of gear stick</param>
    public override void SetStateWithoutEvent(int state)
    {
        base.SetStateWithoutEvent(state);
        // gearState is static, so it is shared by all sticks. It is written only after Start, so
        // earlier state sets don't overwrite it.
        if (isStarted)
        {
            gearState = State;
        }
        Debug.Log(name + ":" + isStarted);
        PutStickInPosition();
    }

    protected override void OnStateChange()
    {
        if (State > LastState)
        {
            PlayerInput.Instance.GearUp();
        }
        else if (State < LastState)
        {
            PlayerInput.Instance.GearDown();
        }
        if (isStarted) // case when object is disabled while start method have not been invoked
        {
            gearState = State;
        }
        PutStickInPosition();
        base.OnStateChange();
    }

    private IEnumerator WaitAndShift()
    {
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Puts the stick in position.
    /// </summary>
    private void PutStickInPosition()
    {
        if (stickModel != null)
        {
            // Maps State to the range 0..1. For example, with minState 0, maxState 2 and State 1,
            // the result is 0.5, which puts the stick at the middle of its travel.
            float snapPosition = (float)(State - minState) / (maxState - minState);

            Vector3 position = stickModel.transform.position;

            position[(int)axis] = basePosition + stickTravel * snapPosition;

            stickModel.transform.position = position;
            Debug.Log(">>>>>>>>>" + stickModel.transform.position);
        }
    }
    #endregion //////////////////////////////////
}
