/*
 * Turns a drag on this object's collider into two axis values that are pushed every frame to two
 * AnalogInputHelper components, one for up/down and one for left/right. A touch down on the
 * ObserverCollider records the finger id and starts tracking, and a touch up stops it. While
 * tracking, Update follows that finger (or the mouse in the editor). On the first frame it
 * re-centres the whole joystick under the finger unless it is locked. On later frames it clamps
 * the target, eases the pad toward it, and divides the pad's local offset by joystickRange. When
 * idle the values are zero and the pad and joystick ease back to their local origin. Game events
 * reset or stop it, and the in-use flag is mirrored to FlightManager.
 */
using ParkingGame.Cameras;
using ParkingGame.UI;
using ParkingGame.Gameplay;
using ParkingGame;
using UnityEngine;

public class FlightJoystick : MonoBehaviour
{
    /// <summary>
    /// Set from FlightManager's InvertInput event and flips the sign of the vertical axis only.
    /// </summary>
    [HideInInspector]
    public bool isInvert;
    public bool useMouse = true;
    public bool useKeyboard = true;
    /// <summary>
    /// Used as a lerp factor multiplied by Time.deltaTime; at 60 fps, 20 / 60 ≈ 0.33, so the pad
    /// covers about a third of the remaining distance each frame.
    /// </summary>
    public int joystickSensivity = 20;
    /// <summary>
    /// Half-width, in world units, of the square the pad is clamped to around joyDefPos, and also
    /// the divisor that turns the pad offset into an axis value.
    /// </summary>
    public float joystickRange = 20;
    /// <summary>
    /// Applied once in Start on wide screens, for example 20 × 1.5 = 30.
    /// </summary>
    public float iPhoneAspectMultiplier = 1.5f;
    /// <summary>
    /// When true the joystick never jumps to the touch; its centre is the object's own position,
    /// captured when a vehicle loads.
    /// </summary>
    public bool lockJoy = false;
    public GameObject joystickPad;
    public GameObject joystickOuterRing;
    public GameObject joystickTotal;
    /// <summary>
    /// False until the first Update of a drag, which sets the centre instead of moving the pad.
    /// </summary>
    private bool firstTouch = false;
    private bool _useJoy = false;
    private bool isInit = false;
    /// <summary>
    /// The setter mirrors every change to FlightManager.joystickIsInUse when a FlightManager
    /// exists.
    /// </summary>
    private bool useJoy
    {
        get
        {
            return _useJoy;
        }
        set
        {
            _useJoy = value;
            if (FlightManager.Instance != null)
            {
                FlightManager.Instance.joystickIsInUse = value;
            }
        }
    }
    /// <summary>
    /// -1 means no finger is being tracked.
    /// </summary>
    private int currentTouchFingerId = -1;
    private Vector2 value;
    private Vector3 vec;
    private Vector3 vecClamp;
    /// <summary>
    /// Centre of the drag in world space; the clamp and the pad target are measured from it.
    /// </summary>
    private Vector3 joyDefPos;
    private Color col_halfAlpha = new Color(1, 1, 1, 0.35f);
    private Color padActiveColor = new Color(1, 1, 1, 0.75f);
    private Color ringActiveColor = new Color(1, 1, 1, 0.55f);
    private Camera GuiCamera;
    private Touch touchJoy;
    private ObserverCollider observerCollider;
    private AnalogInputHelper[] inputHelpers;
    private exSprite exDpad;
    private exSprite exOuter;
    private void OnDestroy()
    {
        observerCollider.TouchDown -= HandleTouchDown;
        observerCollider.TouchUp -= HandleTouchUp;
        if (GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            GameManager.Instance.GameFinished -= HandleGameFinished;
        }
    }
    private void Start()
    {
        GuiCamera = DragObserver.Instance.Cam;
        // A 16:9 screen gives 1.78, which is above 1.4 and widens the range; a 4:3 screen gives
        // 1.33 and keeps it.
        if (((float)Screen.width / Screen.height) > 1.4f)
        {
            joystickRange *= iPhoneAspectMultiplier;
        }

        observerCollider = GetComponent<ObserverCollider>();
        observerCollider.TouchDown += HandleTouchDown;
        observerCollider.TouchUp += HandleTouchUp;
        FlightManager.Instance.InvertInput += HandleInvertInput;
        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        GameManager.Instance.GameFinished += HandleGameFinished;

        // The two helpers are created only once, so re-running this code does not stack extra
        // components.
        if (inputHelpers == null)
        {
            inputHelpers = new AnalogInputHelper[2];
            inputHelpers[0] = gameObject.AddComponent<AnalogInputHelper>();
            inputHelpers[1] = gameObject.AddComponent<AnalogInputHelper>();
            inputHelpers[0].name = "CyclicUpDown";
            inputHelpers[1].name = "CyclicLeftRight";
        }

        exDpad = joystickPad.GetComponent<exSprite>();
        exOuter = joystickOuterRing.GetComponent<exSprite>();

        // Starts dimmed until a touch arrives.
        PadVisualEffect(false);
        isInit = true;
    }

    private void HandleInvertInput(bool invert)
    {
        isInvert = invert;
    }

    private void HandleShouldGameEnd(bool obj)
    {
        FinishAction();
    }

    private void PadVisualEffect(bool fullAlpha)
    {
        if (fullAlpha)
        {
            exDpad.color = padActiveColor;
            exOuter.color = ringActiveColor;
        }
        else
        {
            exDpad.color = col_halfAlpha;
            exOuter.color = col_halfAlpha;
        }
    }

    private void HandleRespawnAirplane()
    {
        UseJoystick_STOP();
        currentTouchFingerId = -1;
    }

    /// <summary>
    /// inputHelpers exist only after Start, which runs after the first OnEnable, so the isInit
    /// guard skips that first call; later re-enables zero both axes.
    /// </summary>
    private void OnEnable()
    {
        if (isInit)
        {
            inputHelpers[0].SetValue(0);
            inputHelpers[1].SetValue(0);
        }
    }

    private void HandleTouchUp(ObserverTouch touch)
    {
        PadVisualEffect(false);
        UseJoystick_STOP();
        currentTouchFingerId = -1;
    }

    private void HandleTouchDown(ObserverTouch touch)
    {
        PadVisualEffect(true);
        UseJoystick_START();
        // The finger id is stored so Update reads this touch and ignores other fingers on the
        // screen.
        currentTouchFingerId = touch.fingerId;
    }

    private void FinishAction()
    {
        useJoy = false;
        PadVisualEffect(false);
        UseJoystick_STOP();
        currentTouchFingerId = -1;
    }

    private void HandleGameFinished()
    {
        FinishAction();
    }

    private void HandleVehicleLoaded()
    {
        // Re-enables the component for the new vehicle and snaps the ring and pad back to their
        // rest positions.
        enabled = true;
        ResetJoy();
        if (lockJoy == true)
        {
            // A locked joystick uses its own position as the fixed centre and enlarges its box
            // collider to 26 × 26.
            joyDefPos = gameObject.transform.position;
            gameObject.GetComponent<BoxCollider>().size = new Vector3(26, 26, 1);
        }
    }

    private void ResetJoy()
    {
        joystickOuterRing.transform.localPosition = new Vector3(0, 0, 1);
        joystickPad.transform.localPosition = Vector3.zero;
    }

    private void UseJoystick_START()
    {
        useJoy = true;
    }

    private void UseJoystick_STOP()
    {
        useJoy = false;
        firstTouch = false;
    }

    private void Update()
    {
        if (useJoy)
        {
            Touch[] touches = Input.touches;
            // If no current touch has the stored id, touchJoy keeps the touch from the previous
            // frame.
            foreach (Touch touch in touches)
            {
                if (touch.fingerId == currentTouchFingerId)
                {
                    touchJoy = touch;
                }
            }

            if (useMouse)
            {
                // The mouse is read only in the editor; on a device the tracked touch is used even
                // when useMouse is true.
                if (Application.isEditor)
                {
                    vec = GuiCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                }
                else
                {
                    vec = GuiCamera.ScreenToWorldPoint(new Vector3(touchJoy.position.x, touchJoy.position.y, 0));
                }
            }
            else
            {
                vec = GuiCamera.ScreenToWorldPoint(new Vector3(touchJoy.position.x, touchJoy.position.y, 0));
            }

            if (firstTouch == false)
            {
                firstTouch = true;
                if (lockJoy == false)
                {
                    // The z is replaced with the object's own z so the joystick stays on its plane
                    // and does not take the camera-derived depth.
                    vec.z = transform.position.z;
                    joyDefPos = vec;
                    joystickTotal.transform.position = vec;
                }
            }
            else
            {
                // For example, with joyDefPos.x = 0 and a range of 20, a finger at x = 35 is
                // clamped to 20, so the pad stops at the edge of the square.
                vec.x = Mathf.Clamp(vec.x, joyDefPos.x - joystickRange, joyDefPos.x + joystickRange);
                vec.y = Mathf.Clamp(vec.y, joyDefPos.y - joystickRange, joyDefPos.y + joystickRange);
                vec.z = joyDefPos.z;

                joystickPad.transform.position = Vector3.Lerp(joystickPad.transform.position, vec, Time.deltaTime * joystickSensivity);

                // The value is read from the pad's local position, that is, relative to its
                // parent, after the lerp has moved it.
                value.x = joystickPad.transform.localPosition.x / joystickRange;

                if (isInvert)
                {
                    value.y = (joystickPad.transform.localPosition.y / joystickRange) * (-1);
                }
                else
                {
                    value.y = joystickPad.transform.localPosition.y / joystickRange;
                }
            }

        }
        else
        {
            // Values drop to zero at once, while the visuals ease back with a fixed factor of 10
            // per second of delta time.
            value = Vector2.zero;

            if (joystickPad.transform.localPosition != Vector3.zero)
            {
                joystickPad.transform.localPosition = Vector3.Lerp(joystickPad.transform.localPosition, Vector3.zero, Time.deltaTime * 10);
            }

            if (joystickTotal.transform.localPosition != Vector3.zero)
            {
                joystickTotal.transform.localPosition = Vector3.Lerp(joystickTotal.transform.localPosition, Vector3.zero, Time.deltaTime * 10);
            }
        }
        // These run every frame, idle or not, so the helpers keep receiving zeros after release;
        // the vertical value goes to the first helper and the horizontal to the second.
        inputHelpers[0].SetValue(value.y);
        inputHelpers[1].SetValue(value.x);
    }
}
