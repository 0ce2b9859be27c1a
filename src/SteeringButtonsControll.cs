/*
 * Holds the player's steering hand and steering type for the current steering setup and keeps both
 * in remote prefs. When SteeringOptionsManager announces a setup, Init loads both values, falling
 * back to the setup's defaults. It passes them through the setters and then raises the Set events.
 * The setters store the value, save it, push it to the manager and raise the Changed events.
 * Listeners therefore see Changed on every update but Set only after a setup is loaded.
 */
using UnityEngine;
using System;

public class SteeringButtonsControll : MonoBehaviour
{
    [HideInInspector]
    public SteeringHand steeringHand;
    [HideInInspector]
    public bool wasHandSet;

	[HideInInspector]
    public int steeringType;
    [HideInInspector]
    public bool wasTypeSet;
    private int steeringLayout;

    public event Action<SteeringHand> SteeringHandSet;
    public event Action<int> SteeringTypeSet;
    public event Action<SteeringHand> SteeringHandChanged;
    public event Action<int> SteeringTypeChanged;

    /// <summary>
    /// Filled on first access by a scene search; a null result is searched again on the next
    /// access.
    /// </summary>
    private static SteeringButtonsControll instance;
    public static SteeringButtonsControll Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SteeringButtonsControll)) as SteeringButtonsControll;
            }

            return instance;
        }
    }

    /// <summary>
    /// Appends the current setup's text to the pref name, so each setup saves its own hand; the key
    /// is empty when there is no manager or setup.
    /// </summary>
    public string SteeringHandPrefKey
    {
        get
        {
            if (SteeringOptionsManager.Instance != null && SteeringOptionsManager.Instance.CurrentSteeringSetup != null)
            {
                return PrefNamesInt.SteeringHand.ToString() + SteeringOptionsManager.Instance.CurrentSteeringSetup.ToString();
            }

            return string.Empty;
        }
    }

    public string SteeringTypePrefKey
    {
        get
        {
            if (SteeringOptionsManager.Instance != null && SteeringOptionsManager.Instance.CurrentSteeringSetup != null)
            {
                return PrefNamesInt.SteeringType.ToString() + SteeringOptionsManager.Instance.CurrentSteeringSetup.ToString();
            }

            return string.Empty;
        }
    }

    void Awake()
    {
        // SteeringOptionsManager.Instance must already exist here; Init runs each time a setup is
        // set, not just once.
        SteeringOptionsManager.Instance.SteeringSetupSet += Init;
    }

    void OnDestroy()
    {
        if (SteeringOptionsManager.Instance != null)
        {
            SteeringOptionsManager.Instance.SteeringSetupSet -= Init;
        }
    }

    private void Init()
    {
        // Keys are built from the setup that is current now, so each setup restores its own
        // values.
        steeringHand = (SteeringHand)PluginAgents.RemotePrefsAgent.GetInt(SteeringHandPrefKey, (int)SteeringOptionsManager.Instance.CurrentSteeringSetup.defaultHand);
        steeringType = PluginAgents.RemotePrefsAgent.GetInt(SteeringTypePrefKey, SteeringOptionsManager.Instance.CurrentSteeringSetup.defaultType);

        // Going through the setters writes the loaded values back to prefs and the manager before
        // the Set events fire.
        SetSteeringHand(steeringHand);
        SetSteeringType(steeringType);

        OnSteeringHandSet(steeringHand);
        OnSteeringTypeSet(steeringType);
    }

    public void SetSteeringHand(SteeringHand val)
    {
        // Without a manager and a current setup the call is ignored and the field keeps its old
        // value, since there is no key to save under.
        if(SteeringOptionsManager.Instance != null && SteeringOptionsManager.Instance.CurrentSteeringSetup != null)
        {
            steeringHand = val;
            PluginAgents.RemotePrefsAgent.SetInt(SteeringHandPrefKey, (int)steeringHand);
            SteeringOptionsManager.Instance.SetSteeringHand(steeringHand);
            OnSteeringHandChanged(steeringHand);
        }
    }

    public void SetSteeringType(int val)
    {
        if (SteeringOptionsManager.Instance != null && SteeringOptionsManager.Instance.CurrentSteeringSetup != null)
        {
            steeringType = val;
            PluginAgents.RemotePrefsAgent.SetInt(SteeringTypePrefKey, steeringType);
            SteeringOptionsManager.Instance.SetSteeringType(steeringType);
            OnSteeringTypeChanged(steeringType);
        }
    }

    private void OnSteeringHandSet(SteeringHand val)
    {
        if (SteeringHandSet != null)
        {
            SteeringHandSet(val);
        }
    }

    private void OnSteeringTypeSet(int val)
    {
        if (SteeringTypeSet != null)
        {
            SteeringTypeSet(val);
        }
    }

    private void OnSteeringHandChanged(SteeringHand val)
    {
        if (SteeringHandChanged != null)
        {
            SteeringHandChanged(val);
        }
    }

    private void OnSteeringTypeChanged(int val)
    {
        if (SteeringTypeChanged != null)
        {
            SteeringTypeChanged(val);
        }
    }
}
