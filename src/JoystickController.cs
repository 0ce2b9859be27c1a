/*
 * Drives an on-screen virtual joystick and publishes its deflection through two AnalogInputHelper
 * components named CyclicUpDown and CyclicLeftRight. A touch-down from the ObserverCollider starts
 * joystick use and records the finger id. Update then follows that finger (or the mouse in the
 * editor), puts the whole joystick where the first frame lands, and eases the pad toward the
 * clamped touch point. Each frame the pad's local offset divided by joystickRange is sent to the
 * helpers, while release, cancel or game end zeroes the value and eases the graphics back. The GUI
 * camera comes from PlacementManager, now or once its camera loads.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class JoystickController : MonoBehaviour {

    /// <summary>
    /// Half-width of the square around the first touch point that the pad is clamped to, and the
    /// divisor that turns the pad's local offset into the output value.
    /// </summary>
    public float joystickRange = 20;
    public GameObject joystickPad, joystickOuterRing, joystickTotal;

    // support the device proportion for the joy stick on iPhone 4s
    public float iPhoneAspectMultiplier = 1.5f;

    public bool useMouse = true;

    private Vector2 value;
    private AnalogInputHelper[] inputHelpers;

    public Camera GuiCamera;

    private bool _useJoy;

    public bool useJoy {
        get {
            return _useJoy;
        }
        set {
            _useJoy = value;

            if(FlightManager.Instance != null)
            {
                FlightManager.Instance.joystickIsInUse = value;
            }
        }
    }

    private bool firstTouch;
    private Vector3 touchWorldPosition;
    private Vector3 vecClamp;
    private Vector3 joystickCentre;

    private Touch touchJoy;

    /// <summary>
    /// -1 means no finger is tracked; Update ignores touches whose id differs from this.
    /// </summary>
    private int currentTouchFingerId = -1;

    private ObserverCollider observerCollider;

    private void Awake () {
        if (PlacementManager.Instance.Cam != null)
        {
            GuiCamera = PlacementManager.Instance.Cam;
        }
        else
        {
            PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
        }

        // Screens wider than 1.4:1 get a larger range, applied once per Awake: with the defaults,
        // 20 * 1.5 = 30.
        if ((float)Screen.width / Screen.height > 1.4f)
        {
            joystickRange *= iPhoneAspectMultiplier;
        }


        observerCollider = GetComponent<ObserverCollider>();

        observerCollider.TouchDown += HandleTouchDown;
        observerCollider.TouchUp += HandleTouchUp;
        observerCollider.TouchCancel += HandleTouchUp;

        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        GameManager.Instance.GameFinished += HandleGameFinished;

        // Both helpers must exist before OnEnable and Update, which index them as [0] and [1].
        if (inputHelpers == null) {
            inputHelpers = new AnalogInputHelper[2];
            inputHelpers [0] = gameObject.AddComponent<AnalogInputHelper>();
            inputHelpers [1] = gameObject.AddComponent<AnalogInputHelper>();

            inputHelpers [0].name = "CyclicUpDown";
            inputHelpers [1].name = "CyclicLeftRight";
        }
    }

    void OnEnable()
    {
        inputHelpers[0].SetValue(0);
        inputHelpers[1].SetValue(0);
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            GameManager.Instance.GameFinished -= HandleGameFinished;
        }

        if (observerCollider != null)
        {
            observerCollider.TouchDown -= HandleTouchDown;
            observerCollider.TouchUp -= HandleTouchUp;
            observerCollider.TouchCancel -= HandleTouchUp;
        }

        // Removing a handler that HandleCameraLoaded already removed is a no-op, so this is
        // harmless either way.
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
    }

    private void HandleCameraLoaded()
    {
        GuiCamera = PlacementManager.Instance.Cam;
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
    }

    private void HandleTouchUp(ObserverTouch touch)
    {
        UseJoystick_STOP();
        currentTouchFingerId = -1;
    }

    private void HandleTouchDown(ObserverTouch touch)
    {
        UseJoystick_START();
        currentTouchFingerId = touch.fingerId;

    }

    private void HandleGameFinished()
    {
        currentTouchFingerId = -1;
        // Going through the property also clears FlightManager's joystickIsInUse flag.
        useJoy = false;
        enabled = false;
    }

    private void HandleVehicleLoaded()
    {
        enabled = true;
        Reset();
    }

    private void Reset()
    {
        joystickOuterRing.transform.localPosition = new Vector3(0, 0, 1);
        joystickPad.transform.localPosition = Vector3.zero;
    }

    private void UseJoystick_START () {
        useJoy = true;

    }

    private void UseJoystick_STOP() {

        useJoy = false;
        // Clearing firstTouch makes the next touch re-centre the joystick.
        firstTouch = false;

    }

    void Update() {

        if (useJoy) {

            Touch[] touches = Input.touches;

            // If the tracked finger is absent this frame, touchJoy keeps the last matched touch.
            for(int i = 0; i < touches.Length; i++)
            {
                Touch touch = touches[i];

                if(touch.fingerId == currentTouchFingerId)
                {
                    touchJoy = touch;
                }
            }

            if (useMouse)
            {

                // In the editor the mouse stands in for the finger; on a device the tracked touch
                // is used even when useMouse is set.
                if (Application.isEditor)
                {
                    touchWorldPosition = GuiCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                }
                else
                {
                    touchWorldPosition = GuiCamera.ScreenToWorldPoint(new Vector3(touchJoy.position.x, touchJoy.position.y, 0));
                }

            }
            else
            { 
                touchWorldPosition = GuiCamera.ScreenToWorldPoint(new Vector3(touchJoy.position.x, touchJoy.position.y, 0));
            }


            // On the first frame of a drag the joystick jumps to the touch point, taking this
            // object's z, and that point becomes the clamp centre; no value is computed until the
            // next frame.
            if(!firstTouch)
            {
                firstTouch = true;
                touchWorldPosition.z = transform.position.z;

                joystickCentre = touchWorldPosition;

                joystickTotal.transform.position = touchWorldPosition;

            } else {

                // Each axis is clamped separately, giving a square limit: with centre (0,0) and
                // range 20, a touch at (35,-8) becomes (20,-8).
                touchWorldPosition.x = Mathf.Clamp (touchWorldPosition.x, joystickCentre.x - joystickRange, joystickCentre.x + joystickRange);
                touchWorldPosition.y = Mathf.Clamp (touchWorldPosition.y, joystickCentre.y - joystickRange, joystickCentre.y + joystickRange);
                touchWorldPosition.z = joystickCentre.z;

                // With t = deltaTime * 15, at 60 fps the pad closes about a quarter of the
                // remaining gap per frame (15 / 60 = 0.25).
                joystickPad.transform.position = Vector3.Lerp(joystickPad.transform.position, touchWorldPosition, Time.deltaTime * 15);

                //Calculating our final value
                value.x = joystickPad.transform.localPosition.x / joystickRange;
                value.y = joystickPad.transform.localPosition.y / joystickRange;
            }

        } else {

            // Without an active touch the output drops to zero at once, while the pad and the
            // whole joystick ease back to their local origins.
            value = Vector2.zero;

            if(joystickPad.transform.localPosition != Vector3.zero)
            {
                joystickPad.transform.localPosition = Vector3.Lerp(joystickPad.transform.localPosition, Vector3.zero, Time.deltaTime * 10);
            }

            if(joystickTotal.transform.localPosition != Vector3.zero)
            {
                joystickTotal.transform.localPosition = Vector3.Lerp(joystickTotal.transform.localPosition, Vector3.zero, Time.deltaTime * 10);
            }
        }

        // Y feeds CyclicUpDown and X feeds CyclicLeftRight, matching the names given in Awake.
        inputHelpers [0].SetValue (value.y);
        inputHelpers [1].SetValue (value.x);

    }

}
