/*
 * Drives a flight level around a FlightSimulator. On level load it resets the counters, then
 * either starts in the air (a two-second "GO!" countdown, then full throttle) or on land with zero
 * throttle. Each waypoint visit saves the airplane's pose, until all waypoints are visited, and
 * keeps the save before it too. A crash that continues the game respawns the plane from that save.
 * Start subscribes to the game, waypoint and crash singletons, and OnDestroy unsubscribes from
 * each one that still exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;

public delegate void InvertInputAction(bool invert);
public delegate void BreakButtonPressed(bool touchDown);
public delegate void SetThrottleVal(float val, bool inAir);

public class FlightManager : MonoBehaviour {

    private static FlightManager instance;

    [HideInInspector]
    public int numberOfVisitedWaypoints = 0;

    [HideInInspector]
    public float savedTimeSinceLvlLoaded = 0.0f;
    [HideInInspector]
    public float axisHorizontal;
    [HideInInspector]
    public float axisVertical;

    [HideInInspector]
    public FlightSimulator flightSim;

    [HideInInspector]
    public bool joystickIsInUse = false;

    [HideInInspector]
    public bool isInputModeInvert = false;
    [HideInInspector]
    public bool runOutOfFuel = false;

    [HideInInspector]
    public FlightFinishMonitor finishMonitor;

    AirplaneData savedAirplaneData = new AirplaneData();
    AirplaneData savedAirplaneData_before = new AirplaneData();
    public float explosionParticleAnimationTime = 3.0f;

    public FlightSimulatorTypes flightSimulatorType = FlightSimulatorTypes.casual2;
    
    public GameObject landingPlaceMarker;
    public Camera CarCamera;
    public LayerMask wheelsLayer;
    public LayerMask landingAreaLayer;

    /// <summary>
    /// Finds and caches the first FlightManager in the scene on first access, and gives null if
    /// there is none.
    /// </summary>
    public static FlightManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(FlightManager)) as FlightManager;
            }
            return instance;
        }
    }


    /// <summary>
    /// The setter writes the three fields onto the held object instead of replacing it, so anyone
    /// holding the object from the getter sees the new values.
    /// </summary>
    public AirplaneData SavedAirplaneData
    {
        get
        {
            return savedAirplaneData;
        }
        set
        {
            savedAirplaneData.airplanePos = value.airplanePos;
            savedAirplaneData.airplaneRot = value.airplaneRot;
            savedAirplaneData.wasOnLand = value.wasOnLand;
        }
    }

    public AirplaneData SavedAirplaneData_before
    {
        get
        {
            return savedAirplaneData_before;
        }
        set
        {
            savedAirplaneData_before.airplanePos = value.airplanePos;
            savedAirplaneData_before.airplaneRot = value.airplaneRot;
            savedAirplaneData_before.wasOnLand = value.wasOnLand;
        }
    }

    /// <summary>
    /// Rest orientation for accelerometer input; the setter writes each axis to remote prefs before
    /// updating the field.
    /// </summary>
    Vector3 _accelerometerDefault = new Vector3(0, -0.5f, -0.5f);
    [HideInInspector]
    public Vector3 accelerometerDefault
    {
        get
        {
            return _accelerometerDefault;
        }
        set
        {
            PluginAgents.RemotePrefsAgent.SetFloat(accelDef_x, value.x);
            PluginAgents.RemotePrefsAgent.SetFloat(accelDef_y, value.y);
            PluginAgents.RemotePrefsAgent.SetFloat(accelDef_z, value.z);

            _accelerometerDefault = value;
        }
    }
    const string accelDef_x = "accelDefx";
    const string accelDef_y = "accelDefy";
    const string accelDef_z = "accelDefz";

    public float airplane_speedRelativeToMax
    {
        get
        {
            if (flightSim != null)
            {
                return flightSim.speedRelativeToMax;
            }
            else
                return 0;
        }
    }

    #region EVENTS

    public event InvertInputAction InvertInput;
    /// <summary>
    /// Each On... method checks for subscribers first, because invoking a null event delegate
    /// throws.
    /// </summary>
    protected void OnInvertInputAction(bool invert)
    {
        if (InvertInput != null)
        {
            InvertInput(invert);
        }
    }

    public event BreakButtonPressed BreakButtonPressedEvent;
    protected void OnBreakButtonPressedEvent(bool touchDown)
    {
        if (BreakButtonPressedEvent != null)
        {
            BreakButtonPressedEvent(touchDown);
        }
    }

    public event SetThrottleVal SetThrottleValEvent;
    protected void OnSetThrottleValEvent(float val , bool inAir)
    {
        if (SetThrottleValEvent != null)
        {
            SetThrottleValEvent(val , inAir);
        }
    }

    #endregion

    void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
		
		if (WaypointManager.Instance != null)
		{
			WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
		}

        if(CrashHandling.Instance != null )
        {
            CrashHandling.Instance.ShouldGameEnd -= HandleShouldGameEnd;
        }
	}

    GameObject airplane;

    public GameObject explosionPrefab;
    AudioSource explosionSound;

    public GameObject arrow_north;
    public GameObject arrow_compass_rot_bone;
    public GameObject arrow_speedMeter;

    void Awake () {
    }
	
	void Start () {
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;

        CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEnd;

        // float.MaxValue is a "not stored" sentinel. On first run the default vector is written
        // out through the setter; otherwise the three stored axes are read back into the field.
        if(PluginAgents.RemotePrefsAgent.GetFloat(accelDef_x , float.MaxValue) == float.MaxValue)
        {
            accelerometerDefault = _accelerometerDefault;
        }
        else
        {
            _accelerometerDefault.x = PluginAgents.RemotePrefsAgent.GetFloat(accelDef_x);
            _accelerometerDefault.y = PluginAgents.RemotePrefsAgent.GetFloat(accelDef_y);
            _accelerometerDefault.z = PluginAgents.RemotePrefsAgent.GetFloat(accelDef_z);
        }
    }

    /// <summary>
    /// A canceled result does nothing. Any other result explodes the plane unless it ran out of
    /// fuel, and stores the current rotation and position as the respawn pose. Only ContinueGame
    /// respawns: at once after a fuel-out, or else after 2 s through Invoke, which needs the string
    /// to match the method name.
    /// </summary>
    void HandleShouldGameEnd(CrashHandling.CrashHandlingResult result)
    {
        if(result == CrashHandling.CrashHandlingResult.CrashHandlingCanceled)
        {
            
        }
        else
        {
          

            if(!runOutOfFuel)
            PlaneExplosion(flightSim.airplaneVisualModel.transform.position);

            flightSim.respRot = flightSim.thisTrans.rotation;
            flightSim.respPos = flightSim.transform.position;

            if (result == CrashHandling.CrashHandlingResult.ContinueGame)
            {
                flightSim.isRespawing = true;

                if(runOutOfFuel)
                {
                    AnotherGo_airplane();
                } else
                {
                    Invoke("AnotherGo_airplane", 2);
                }
                
            }
        }
    }

    void HandleWaypointVisited(Waypoint waypoint, bool result)
    {
        // Counted on every visit whatever the result; the save is skipped once all waypoints are
        // visited or when no simulator is assigned.
        numberOfVisitedWaypoints++;

        if(!WaypointManager.Instance.VisitedAll && flightSim != null)
        {

            SaveAirplaneData(flightSim.GetAirplaneData);
        }
    }

	void HandleLevelLoaded ()
	{
		numberOfVisitedWaypoints = 0;
        runOutOfFuel = false;

        // flightSim must be assigned before LevelLoaded fires.
        if (flightSim.levelStartInAir)
		{
			StartLevelInAir();
		}
		else
		{
			StartLevelOnLand();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

    void AnotherGo_airplane()
    {
        flightSim.AnotherGo_airplane(SavedAirplaneData);
        StartCoroutine("RespawnAction");
    }
    
    public void FinishLevelWithSuccess()
    {
        finishMonitor.FinishGameWithSuccess();
    }

    public void SaveAirplaneData(AirplaneData data)
    {

        // The order matters: the current save moves into the _before slot first, and because both
        // setters write into their own objects, those values survive the overwrite on the next
        // line.
        SavedAirplaneData_before = SavedAirplaneData;
        SavedAirplaneData = data;
        savedTimeSinceLvlLoaded = Time.timeSinceLevelLoad;
    }

    

    /// <summary>
    /// Shows the plane model again unless this follows a fuel-out, plays the propeller sound, shows
    /// "GO!" after 1 s, resumes flight after another 1 s, and clears the fuel-out flag.
    /// </summary>
    IEnumerator RespawnAction()
    {

        if (!runOutOfFuel)
        {
            flightSim.ManageAirplaneVisual(true); 
        }
        flightSim.propellerSound.sound.Play();
        yield return new WaitForSeconds(1);
        MessageDisplayManager.Instance.DisplayMessage("GO!", MessageStyle.Default, MessageDisplayManager.Instance.DefaultPosition + Vector3.up * 15, 0.1f, 1);
        yield return new WaitForSeconds(1);
        flightSim.GoAfterRespawn();

        runOutOfFuel = false;
    }

    IEnumerator LevelInAirCor()
    {
        yield return new WaitForSeconds(1);
        MessageDisplayManager.Instance.DisplayMessage("GO!", MessageStyle.Default, MessageDisplayManager.Instance.DefaultPosition + Vector3.up * 15, 0.1f, 1);
        yield return new WaitForSeconds(1);
        OnSetThrottleValEvent(1 , true);

        // StartGame runs last, after the throttle event has been raised.
        GameManager.Instance.StartGame();
    }

    public void StartLevelInAir()
    {
        StartCoroutine("LevelInAirCor");
    }

    public void StartLevelOnLand()
    {
        OnSetThrottleValEvent(0, false);
    }

    #region EXPLOSION

    public void PlaneExplosion(Vector3 pos)
    {
        StartCoroutine("Explosion");
    }

    IEnumerator Explosion()
    {
        yield return new WaitForSeconds(explosionParticleAnimationTime);
    }
    #endregion

    public void SetInvertInputMode(bool invert)
    {
        isInputModeInvert = invert;
        OnInvertInputAction(invert);
    }
}
