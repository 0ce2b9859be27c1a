/*
 * Drives a vertical throttle lever from touch and feeds the resulting 0..1 value to an
 * AnalogInputHelper named "Throttle" that it adds to its own GameObject. A touch on the
 * ObserverCollider records the finger and its offset from the lever. While the touch is held,
 * Update eases the lever toward the finger, derives a target value from the lever height and eases
 * the output toward it. Game and flight manager events reset, zero, enable or disable it. A green
 * bar tracks the airplane's relative speed.
 */
using UnityEngine;

public class ThrottleController : MonoBehaviour 
{
    public float sensitivity = 4f;
    public float velocityOnBarFactor = 0.15f;
    public Transform leverTrans;
    public Transform leverTrans_MAX;
    public Transform barGreenParent;
    public float deadZone = 0.075f;


    private AnalogInputHelper[] inputHelpers;
    private bool touchDown = false;
    private bool initialized = false;
    private bool keyPressed = false;
    private Camera observerCamera;
    private Vector3 leverTargetPos = Vector3.zero;
    private Vector3 leverDefaultLocalPosition;
    private int currentTouchFingerId = -1;

    /// <summary>
    /// Lever y limits in local space: the minimum is the lever's own starting y and the maximum
    /// comes from leverTrans_MAX, both captured in Init.
    /// </summary>
    private float clampLeverValueMin = 0f;
    private float clampLeverValueMax = 0f;
    private float leverTravel = 0f;
    private float value = 0f;
    private float defaultValue = 0f;
    private float fingerY = 0f;
    private float touchUpPos = 0f;
    private float targetValue = 0f;
    private bool isDeadZone = false;
    private float grabOffset = 0f;
    private Vector3 barGreenTargetScale = Vector3.zero;

    void Awake() 
    {
        inputHelpers = new AnalogInputHelper[] { gameObject.AddComponent<AnalogInputHelper>() } ;
        inputHelpers[0].name = "Throttle";
        barGreenTargetScale = new Vector3(1f, 0f, 1f);

        ObserverCollider observerCollider = GetComponent<ObserverCollider>();
        observerCollider.TouchDown += OnTouchDown;
        observerCollider.TouchUp += OnTouchUp;

        observerCamera = DragObserver.Instance.Cam;

        barGreenParent.localScale = barGreenTargetScale;

        // Init takes the lever's current position as the minimum, so the lever must be at rest
        // when this runs. OnTouchDown also calls Init if it has not run yet.
        if (!initialized)
            Init();

        if (currentTouchFingerId < 0)
            currentTouchFingerId = -1;
    }

    private void OnDestroy()
    {
        if (FlightManager.Instance != null)
        {
            FlightManager.Instance.BreakButtonPressedEvent -= HandleBreakButtonPressedEvent;
            FlightManager.Instance.SetThrottleValEvent -= HandleSetThrottleValEvent;
        }

        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.GameRestart -= HandleGameRestart;
            ParkingGame.Gameplay.GameManager.Instance.GameFinished -= HandleGameFinished;
            ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            ParkingGame.Gameplay.GameManager.Instance.EndGameAnimationStarted -= HandleEndGameAnimationStarted;
        }
    }

    void Start()
    {
        if (FlightManager.Instance != null)
        {
            FlightManager.Instance.BreakButtonPressedEvent += HandleBreakButtonPressedEvent;
            FlightManager.Instance.SetThrottleValEvent += HandleSetThrottleValEvent;
        }

        ParkingGame.Gameplay.GameManager.Instance.GameFinished += HandleGameFinished;
        ParkingGame.Gameplay.GameManager.Instance.GameRestart += HandleGameRestart;
        ParkingGame.Gameplay.GameManager.Instance.EndGameAnimationStarted += HandleEndGameAnimationStarted;
        ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;

        if (fingerY < 0)
            fingerY = 0;
    }

    void HandleVehicleLoaded()
    {
        enabled = true;
    }

    void HandleEndGameAnimationStarted()
    {
        ResetSlider();
        currentTouchFingerId = -1;
        touchDown = false;
        enabled = false;
    }

    void HandleGameRestart()
    {
        SetZeroVal();
        ResetSlider();
        currentTouchFingerId = -1;
        touchDown = false;
    }

    void HandleRespawnAirplane()
    {
        touchDown = false;
        currentTouchFingerId = -1;
        SetZeroVal();
        inputHelpers[0].SetValue(0f);
    }

    void HandleBreakButtonPressedEvent(bool isTouchDown)
    {
        SetZeroVal();
    }

    void SetZeroVal()
    {
        // Moves the target to the minimum height, which gives a target value of 0, then takes one
        // easing step. Later frames finish the easing in UpdateLeverValue.
        leverTargetPos.y = clampLeverValueMin;
        leverTrans.localPosition = leverDefaultLocalPosition;
        SetTargetValue();
        UpdateLeverValue();
    }

    void HandleGameFinished()
    {
        ResetSlider();
        currentTouchFingerId = -1;
        touchDown = false;
        enabled = false;
    }

    void HandleSetThrottleValEvent(float val, bool loadInAir)
    {
        ResetSlider();
        if(initialized)
        {
            if (loadInAir)
            {
                value = 1f;
                targetValue = 1f;
                // Loading in the air puts the lever five local units below the max marker and sets
                // the value straight to 1, without going through SetTargetValue.
                leverTrans.localPosition = leverTrans_MAX.localPosition - (Vector3.up * 5f);
            }
            else
            {
                value = 0f;
                targetValue = 0f;
                leverTrans.localPosition = leverDefaultLocalPosition;
            }
            leverTargetPos = leverTrans.localPosition;
        }

        enabled = true;
        leverDefaultLocalPosition.z = leverTrans_MAX.localPosition.z;
        leverTargetPos.z = leverTrans_MAX.localPosition.z;
    }



    

    void ResetSlider()
    {
        value = defaultValue;
        // defaultValue is never changed from 0 here. Setting both value and target to it means no
        // easing follows, and the lever transform itself is not moved.
        targetValue = value;
        SetInput();
    }

    void Init()
    {
        initialized = true;
        leverDefaultLocalPosition = leverTrans.localPosition;
        leverTargetPos = leverTrans.localPosition;
        clampLeverValueMax = leverTrans_MAX.localPosition.y;
        clampLeverValueMin = leverTrans.localPosition.y;
        leverTravel = clampLeverValueMax - clampLeverValueMin;
    }

    void SetTargetValue()
    {
        // Maps lever height to 0..1; for example, min 0, max 2 and a target at 0.5 give 0.25. Init
        // must run first, since leverTravel is 0 until then.
        targetValue = (leverTargetPos.y - clampLeverValueMin)/leverTravel;
    }

    void OnTouchDown(ObserverTouch touch)
    {
        if (!initialized)
            Init();

        currentTouchFingerId = touch.fingerId;

        // This finds the finger that started the drag. If that finger is absent, fingerY keeps
        // its last value.
        for(int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].fingerId == currentTouchFingerId)
            {                
                 fingerY = observerCamera.ScreenToWorldPoint(Input.touches[i].position).y;
            }
        }

        // Offset between the finger's world y and the lever's local y. It is kept for the whole
        // drag so the lever does not jump to the finger on grab.
        grabOffset = fingerY - leverTargetPos.y;
        touchDown = true;
    }

    void OnTouchUp(ObserverTouch touch)
    {
        touchDown = false;
        currentTouchFingerId = -1;
    }

    void Update()
    {
        if (touchDown)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touches[i].fingerId == currentTouchFingerId)
                {
                    fingerY = observerCamera.ScreenToWorldPoint(Input.touches[i].position).y;
                }
            }     

            // Each frame the lever covers 5 × deltaTime of the gap to the finger minus the offset,
            // clamped to the travel range; at 60 fps that is about 8%.
            leverTargetPos.y = Mathf.Lerp(leverTargetPos.y, Mathf.Clamp(fingerY - grabOffset, clampLeverValueMin, clampLeverValueMax), Time.deltaTime * 5f);

            leverTrans.localPosition = leverTargetPos;
            SetTargetValue();            
        }

        UpdateLeverValue();

        if (FlightManager.Instance != null)
        {
            // The bar's y scale is set each frame, but only while a FlightManager exists.
            barGreenTargetScale.y = FlightManager.Instance.airplane_speedRelativeToMax;
            barGreenParent.localScale = barGreenTargetScale;
        }
    }

    void UpdateLeverValue()
    {
        SetInput();

        // The value eases by sensitivity × deltaTime of the gap, about 6% per frame at 4 and 60
        // fps, and snaps to the target once it is within 0.005. SetInput runs on every call, even
        // when nothing changed.
        if (Mathf.Abs(value - targetValue) > 0.005f)
        {
            value = Mathf.Lerp(value, targetValue, sensitivity * Time.deltaTime);
            SetInput();
        }
        else if (value != targetValue)
        {
            value = targetValue;
            SetInput();
        }
    }

    bool CheckDeadZone()
    {
        if (!initialized)
            return false;

        // True when the target lies within deadZone of the default, for example below 0.075 with
        // the default of 0. It is always false before Init.
        if (Mathf.Abs(targetValue - defaultValue) < deadZone)
            return true;
        else
            return false;
    }

    void SetInput()
    {
        inputHelpers[0].SetValue(value);
    }
}
