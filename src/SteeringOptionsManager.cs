/*
 * Shows one steering control object, chosen from configured setups by setup name, type index and
 * hand. When input settings load, the setup named in the current vehicle settings is applied if it
 * differs from the current one. A connected pad then switches to a fixed type index, and a
 * disconnect restores the type saved in remote prefs. Setup changes and every settings load are
 * announced through events.
 */
using System;
using System.Linq;
using InputManagement;
using UnityEngine;

public class SteeringOptionsManager : MonoBehaviour
{
    [Serializable]
    public class SteeringType
    {
        public GameObject left;
        public GameObject right;

        /// <summary>
        /// Right activates or hides the right object; any other hand value uses the left one.
        /// </summary>
        public void SetSteeringTypeState(SteeringHand hand, bool state)
        {
            if (hand == SteeringHand.Right)
            {
                this.right.SetActive(state);
            }
            else
            {
                this.left.SetActive(state);
            }
        }

        public void Disable()
        {
            this.right.SetActive(false);
            this.left.SetActive(false);
        }
    }

    [Serializable]
    public class SteeringSetup
    {
        public SteeringSetupName setupName;

        public SteeringHand defaultHand;

        public int defaultType;

        public SteeringType[] steeringTypes;

        public override string ToString()
        {
            return setupName.ToString();
        }
    }

    public event Action SteeringSetupSet;

    public event Action SteeringSetupLoaded;

    /// <summary>
    /// Type index used when a pad is active; it is applied only when the setup has at least four
    /// types.
    /// </summary>
    private const int MfiSteeringTypeIndex = 3;

    private static SteeringOptionsManager instance;

    /// <summary>
    /// Found lazily in the scene on first use and cached; null while none exists.
    /// </summary>
    public static SteeringOptionsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SteeringOptionsManager)) as SteeringOptionsManager;
            }
            return instance;
        }
    }

    public SteeringSetup[] steeringSetups;

    public SteeringOptionsManager.SteeringSetup CurrentSteeringSetup { get; private set; }

    public SteeringHand CurrentHand { get; private set; }

    public int CurrentType { get; private set; }

    public GameObject CurrentSteeringSetupObject { get; private set; }

    private bool manualReverse;

    private void Awake()
    {
        PlayerInput.Instance.InputSettingsLoaded += HandleInputSettingsLoaded;
        InputManager.DeviceConnected += HandlePadConnected;
        InputManager.DeviceDisconnected += HandlePadDisconnected;
    }

    /// <summary>
    /// Unsubscribing from the static InputManager events keeps them from calling into a destroyed
    /// manager.
    /// </summary>
    private void OnDestroy()
    {
        PlayerInput.Instance.InputSettingsLoaded -= HandleInputSettingsLoaded;
        InputManager.DeviceConnected -= HandlePadConnected;
        InputManager.DeviceDisconnected -= HandlePadDisconnected;
    }

    private void HandleInputSettingsLoaded()
    {
        var newSetupName = ParkingGame.VehicleSettings.VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings.SteeringSetup;
        // Rebuilds only on first load or when the setup name changes; otherwise the hand and type
        // already chosen stay as they are.
        if (CurrentSteeringSetup == null || CurrentSteeringSetup.setupName != newSetupName)
        {
            this.DisableAllSetups();
            this.ChangeGearBoxVisibility(!PlayerInput.Instance.ManualReverse);
            // Expects steeringSetups to contain an entry with that name; FirstOrDefault returns
            // null otherwise.
            CurrentSteeringSetup = this.steeringSetups.FirstOrDefault(x => x.setupName == newSetupName);
            // Keeps the current type index if the new setup has that many types, else uses its
            // default; e.g. CurrentType 3 in a three-type setup falls back to defaultType.
            CurrentType = CurrentType < CurrentSteeringSetup.steeringTypes.Length ? CurrentType : CurrentSteeringSetup.defaultType;
            CurrentSteeringSetup.steeringTypes[CurrentType].SetSteeringTypeState(CurrentHand, true);
            this.SetSteerinLayoutObject();
            this.OnSteeringSetupSet();
        }
        // Raised on every load, unlike SteeringSetupSet, which is raised only when the setup
        // changed.
        this.OnSteeringSetupLoaded();
        // A pad already active at load time is treated like a fresh connection, so its layout is
        // applied.
        if (InputManager.ActiveDevice != null)
        {
            this.HandlePadConnected(InputManager.ActiveDevice);
        }

    }

    private void DisableAllSetups()
    {
        for (int i = 0; i < this.steeringSetups.Length; i++)
        {
            for (int j = 0; j < this.steeringSetups[i].steeringTypes.Length; j++)
            {
                this.steeringSetups[i].steeringTypes[j].Disable();
            }
        }
    }

    public void SetSteeringHand(SteeringHand hand)
    {
        if (CurrentHand != hand)
        {
            // Hides the old hand's object before showing the new one, then refreshes
            // CurrentSteeringSetupObject; a setup must already have been applied.
            CurrentSteeringSetup.steeringTypes[CurrentType].SetSteeringTypeState(CurrentHand, false);
            CurrentHand = hand;
            CurrentSteeringSetup.steeringTypes[CurrentType].SetSteeringTypeState(CurrentHand, true);
            this.SetSteerinLayoutObject();
        }
    }

    /// <summary>
    /// type must be a valid index into the current setup's steeringTypes; it is not range-checked.
    /// </summary>
    public void SetSteeringType(int type)
    {
        if (CurrentType != type)
        {
            CurrentSteeringSetup.steeringTypes[CurrentType].SetSteeringTypeState(CurrentHand, false);
            CurrentType = type;
            CurrentSteeringSetup.steeringTypes[CurrentType].SetSteeringTypeState(CurrentHand, true);
            this.SetSteerinLayoutObject();
        }
    }

    private void SetSteerinLayoutObject()
    {
        if (CurrentHand == SteeringHand.Left)
        {
            CurrentSteeringSetupObject = CurrentSteeringSetup.steeringTypes[CurrentType].left;
        }
        else
        {
            CurrentSteeringSetupObject = CurrentSteeringSetup.steeringTypes[CurrentType].right;
        }
    }

    private void ChangeGearBoxVisibility(bool isVisible)
    {
        var layerNames = new string[] { "GUIInvisible", "GUI" };
        var gearSticksToHide = this.GetComponentsInChildren<GearStick>(true);
        for (int i = 0; i < gearSticksToHide.Length; i++)
        {
            // Includes inactive gear sticks; the layer name is picked by the index BoolToInt
            // returns for isVisible, and gear sticks are requested visible only when ManualReverse
            // is off.
            ParkingGame.Util.MoveToLayer(gearSticksToHide[i].transform, LayerMask.NameToLayer(layerNames[ParkingGame.Util.BoolToInt(isVisible)]));
        }
    }

    private void HandlePadConnected(IInputDevice inputDevice)
    {
        if (CurrentSteeringSetup != null)
        {
            // Switches to the pad type only if the setup has more than MfiSteeringTypeIndex types;
            // otherwise logs a warning and keeps the current type.
            if (InputManager.ActiveDevice != null && CurrentSteeringSetup != null && CurrentSteeringSetup.steeringTypes.Length > MfiSteeringTypeIndex)
            {
                this.SetSteeringType(MfiSteeringTypeIndex);
            }
            else
            {
                Debug.LogWarning("Steering layout for MFi controller not defined");
            }
        }
    }

    private void HandlePadDisconnected(IInputDevice inputDevice)
    {
        if (CurrentSteeringSetup != null)
        {
            // Restores the type saved under a key made of the SteeringType enum name followed by
            // the setup name.
            var steeringType = PluginAgents.RemotePrefsAgent.GetInt(PrefNamesInt.SteeringType.ToString() + CurrentSteeringSetup.ToString());
            this.SetSteeringType(steeringType);
        }
    }

    private void OnSteeringSetupSet()
    {
        if (SteeringSetupSet != null)
        {
            SteeringSetupSet();
        }
    }

    private void OnSteeringSetupLoaded()
    {
        if (SteeringSetupLoaded != null)
        {
            SteeringSetupLoaded();
        }
    }

}
