/*
 * A lazily created singleton that supplies vehicle control values to gameplay. Each axis property
 * returns a remotely set value when UseRemote is on; otherwise it returns the value of an
 * InputControll registered under a fixed name, or 0 when none is registered. It hooks GameManager
 * events: on level load it turns input off for inputTimeout seconds through a hosted coroutine,
 * and on vehicle load it derives the steering sensitivity range, applies manual reverse and raises
 * InputSettingsLoaded. Other code raises steer and action events through the public raisers.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ParkingGame.VehicleSettings;

public class PlayerInput
{
	/// <summary>
	/// A static range, shared by every caller, that ApplySteeringSettings overwrites whenever a
	/// vehicle with a live Vehicle instance loads.
	/// </summary>
	public static float minSteerSensitivity = 0.35f;
	public static float maxSteerSensitivity = 1.25f;
	/// <summary>
	/// Toggled by InverseCameraCommand each time the camera is inverted.
	/// </summary>
	protected bool _reverseSteering = false;

	public bool ReverseSteering {
		get {
			return _reverseSteering;
		}
		set {
			_reverseSteering = value;
		}
	}
	
	
	private static PlayerInput instance;
	/// <summary>
	/// Written by the axis setters and read only while UseRemote is true.
	/// </summary>
	private float remoteSteer;
	private float remoteThrottle;
	private float remoteBrakes;
	private float remoteHandBrake;
	private float remoteCyclicUpDown;
	private float remoteCyclicLeftRight;
	private float remoteTailRotor;
	
	/// <summary>
	/// Per-axis caches of entries in controlls; the *Controll getters fill them lazily, and every
	/// registration clears them.
	/// </summary>
	private InputControll throttle;
	private InputControll brakes;
	private InputControll handBrake;
	private InputControll steer;
	private InputControll tailRotor;
	private InputControll cyclicUpDown;
	private InputControll cyclicLeftRight;
	
	/// <summary>
	/// Keyed by InputControll.name; a later registration under the same name replaces the earlier
	/// one.
	/// </summary>
	private Dictionary<string, InputControll> controlls = new Dictionary<string, InputControll>();
	
	private float steeringSensitivity = 0.8f;
	
	#region Events
	public event Action<float> SteerInputRegistered;
	public event Action<InputActions, object[]> ActionInputRegistered;
	public event Action InputSettingsLoaded;

	#endregion

	#region Constructors & Class Initialization
	private PlayerInput()
	{
		// Subscribing to InstanceInit lets a GameManager created later still be hooked, while Init
		// hooks one that already exists.
		ParkingGame.Gameplay.GameManager.InstanceInit += HandleInstanceInit;
		Init();
	}

	private void Init()
	{
		// When no GameManager exists yet, nothing is hooked until InstanceInit fires.
		if (ParkingGame.Gameplay.GameManager.Instance != null)
		{
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
			ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;		
		}	
	}

    #endregion

    #region Public properties
    public static PlayerInput Instance {
		get {
			if(instance == null) 
			{
				instance = new PlayerInput();
			}
		
			return instance;			
		}
	}
	
	public bool UseRemote 
	{
		get;
		set;
	}
	
	public bool ManualReverse
	{
		// Forwards to the current vehicle, so GameManager.Instance and its Vehicle must be set.
		get { return ParkingGame.Gameplay.GameManager.Instance.Vehicle.ManualReverse; }
		set { ParkingGame.Gameplay.GameManager.Instance.Vehicle.ManualReverse = value; }
	}
	
	public float SteeringSensitivity
	{
		get { return steeringSensitivity; }
		set 
		{ 
			steeringSensitivity = value; 
			// The value is stored even without a vehicle and is pushed to the vehicle only when
			// one is loaded.
			if(ParkingGame.Gameplay.GameManager.Instance.Vehicle != null)
				ParkingGame.Gameplay.GameManager.Instance.Vehicle.SteeringSensitivity = steeringSensitivity;
		}
	}
	
	public float Steer 
	{
		get { 
			if(UseRemote) 
				return remoteSteer;
			else
				return GetDeviceSteerInput(); 
		}
		// The setter always stores the remote value, which affects reads only while UseRemote is
		// true.
		set { remoteSteer = value ; 
		}
	}
	
	public float Throttle
	{
		get 
		 { 
			if(UseRemote) 
				return remoteThrottle;
			else
				return GetDeviceThrottleInput(); 
		 }

		set { remoteThrottle = value ; 
		}
	}
	
	public float Brakes
	{
		get 
		 { 
			if(UseRemote) 
				return remoteBrakes;
			else
				return GetDeviceBrakesInput(); 
		 }
	
		set { remoteBrakes = value ; 
		}			
	}
	
	public float HandBrake
	{
		get 
		{ 
			if(UseRemote) 
				return remoteHandBrake;
			else
				return GetDeviceHandBrakeInput(); 
		}
	
		set { remoteHandBrake = value ; 
		}
	}
	
	public float CyclicUpDown
	{
		get 
		{ 
			if(UseRemote) 
				return remoteCyclicUpDown;
			else
				return GetDeviceCyclicUpDownInput(); 
		}
		
		set { remoteCyclicUpDown = value ; 
		}
	}

	public float CyclicLeftRight
	{
		get 
		{ 
			if(UseRemote) 
				return remoteCyclicLeftRight;
			else
				return GetDeviceCyclicLeftRightInput(); 
		}
		
		set { remoteCyclicLeftRight = value ; 
		}
	}

	public float TailRotor
	{
		get 
		{ 
			if(UseRemote) 
				return remoteTailRotor;
			else
				return GetDeviceTailRotorInput();
		}
		
		set { remoteTailRotor = value ; 
		}
	}
	
	public bool Engine 
	{
		get {
			return false;
		}
	}
	
	public bool IsEnabled 
	{
		get; 
		set;
	}
	
	protected InputControll ThrottleControll 
	{
		get 
		{ 
			// TryGetValue leaves the cache null when the name is absent, so the lookup repeats on
			// each read until that control is registered.
			if(throttle == null)			
				controlls.TryGetValue("Throttle", out throttle);
			
			return throttle;
		}
	}
	
	protected InputControll BrakesControll 
	{
		get 
		{ 
			if(brakes == null)			
				controlls.TryGetValue("Brakes", out brakes);
			
			return brakes;
		}
	}
	
	protected InputControll HandBrakeControll 
	{
		get 
		{ 
			if(handBrake == null) 
				controlls.TryGetValue("HandBrake", out handBrake);
			
			return handBrake;
		}
	}
	
	protected InputControll SteerControll 
	{
		get 
		{ 
			if(steer == null) 
				controlls.TryGetValue("Steer", out steer);
			
			return steer;
		}
	}
	
	protected InputControll TailRotorControll 
	{
		get 
		{ 
			if(tailRotor == null) 
				controlls.TryGetValue("TailRotor", out tailRotor);
			
			return tailRotor;
		}
	}
	
	protected InputControll CyclicUpDownControll 
	{
		get 
		{ 
			if(cyclicUpDown == null)			
				controlls.TryGetValue("CyclicUpDown", out cyclicUpDown);
			
			return cyclicUpDown;
		}
	}
	
	protected InputControll CyclicLeftRightControll 
	{
		get 
		{ 
			if(cyclicLeftRight == null)			
				controlls.TryGetValue("CyclicLeftRight", out cyclicLeftRight);			
			
			return cyclicLeftRight;
		}
	}
	#endregion
	#region Event Handlers
	private void HandleInstanceInit()
	{
		Init();
	}

	private void HandleLevelLoaded()
	{
        // Input stays off from level load until DisableInputAtStart finishes counting down.
        IsEnabled = false;
		CoroutineHost.HostCoroutine(DisableInputAtStart());        
	}

    private void HandleVehicleLoaded()
    {
        ApplySteeringSettings(VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings);
    }
	#endregion

	  #region Settings
    /// <summary>
    /// A SteerTimeDeviation of 0 is treated as unset and replaced with 0.5. Without a vehicle, the
    /// sensitivity range keeps its previous values.
    /// </summary>
    private void ApplySteeringSettings(VehicleSteeringSettings settings)
    {
        //when value is not set in json
       if(settings.SteerTimeDeviation == 0)
            settings.SteerTimeDeviation = 0.5f;

		if  (ParkingGame.Gameplay.GameManager.Instance.Vehicle != null)
        {
			// With sensitivity 1.0 and deviation 0.5, a car gets min 0.5 and max 1.5; for a Boat
			// the factors swap, giving min 1.5 and max 0.5.
			if(ParkingGame.Gameplay.GameManager.Instance.Vehicle is Boat)
			{
				minSteerSensitivity = ParkingGame.Gameplay.GameManager.Instance.Vehicle.SteeringSensitivity * (1.0f + settings.SteerTimeDeviation);
				maxSteerSensitivity = ParkingGame.Gameplay.GameManager.Instance.Vehicle.SteeringSensitivity * (1.0f - settings.SteerTimeDeviation);
			}
			else	
			{
	        	minSteerSensitivity = ParkingGame.Gameplay.GameManager.Instance.Vehicle.SteeringSensitivity * (1.0f - settings.SteerTimeDeviation);
	        	maxSteerSensitivity = ParkingGame.Gameplay.GameManager.Instance.Vehicle.SteeringSensitivity * (1.0f + settings.SteerTimeDeviation);
			}
        }

        this.ManualReverse = settings.ManualReverse;

        // Raised last, so listeners see the new range and the manual-reverse setting.
        OnInputSettingsLoaded();
    }
	#endregion
	protected IEnumerator DisableInputAtStart() 
	{
		// Counts down by frame time and yields once per frame; for example, 1.5 seconds at 60
		// frames per second takes about 90 frames.
		for(float timer = inputTimeout;
		timer > 0f;
		timer -= Time.deltaTime)
		{
			yield return null;
		}
		
		IsEnabled = true;
	}
	
	/// <summary>
	/// Seconds of disabled input after a level loads; read when the coroutine starts.
	/// </summary>
	public float inputTimeout = 1.5f;
	
	#region Action Inputs
	public void GearUp()
	{
		OnActionInputRegistered(InputActions.GearUp);
	}
	
	public void GearDown()
	{
		OnActionInputRegistered(InputActions.GearDown);
	}	
	#endregion
	#region Controll registration
	public void RegisterControll(InputControll controll)
	{
		// The indexer overwrites an entry with the same name, and every cached reference is
		// dropped, so the next read finds the new entry.
		controlls[controll.name] = controll;

		ResetDefinedControls();
	}

	private void ResetDefinedControls()
	{
		this.throttle = null;
		this.steer = null;
		this.brakes = null;
		this.handBrake = null;
		this.cyclicUpDown = null;
		this.cyclicLeftRight = null;
		this.tailRotor = null;
	}
	#endregion
	#region Device Input
	/// <summary>
	/// Each device reader goes through its lazy *Controll getter and falls back to 0 when no
	/// control with that name is registered.
	/// </summary>
	private float GetDeviceSteerInput()
	{
		if(SteerControll != null)
		{
			return SteerControll.Value;
		}
		else return 0f;
	}
	
	private float GetDeviceThrottleInput()
	{
		if(ThrottleControll != null)
		{
			return ThrottleControll.Value;
		}
		else return 0f;
	}
	
	private float GetDeviceBrakesInput()
	{
		if(BrakesControll != null)
		{
			return BrakesControll.Value;
		}
		else return 0f;
	}
	
	private float GetDeviceHandBrakeInput()
	{
		if(HandBrakeControll != null)
		{
			return HandBrakeControll.Value;
		}
		else return 0f;
	}
	
	private float GetDeviceCyclicLeftRightInput()
	{
		if(CyclicLeftRightControll != null)
		{
			return CyclicLeftRightControll.Value;
		}
		else return 0f;
	}
	
	private float GetDeviceTailRotorInput()
	{
		if(TailRotorControll != null)
		{
			return TailRotorControll.Value;
		}
		
		return 0f;
	}
	
	private float GetDeviceCyclicUpDownInput()
	{
		if(CyclicUpDownControll != null)
		{
			return CyclicUpDownControll.Value;
		}
		else return 0f;
	}
	#endregion
	public enum InputActions
	{
		GearUp,
		GearDown,
		Handbrake,
		Engine
	}
	
	#region Event Throwers	
	public void OnSteerInputRegistered(float steerValue)
    {
        if (SteerInputRegistered != null)
            SteerInputRegistered(steerValue);
    }

    /// <summary>
    /// GearUp and GearDown pass no extra arguments, so listeners receive an empty param array.
    /// </summary>
    public void OnActionInputRegistered(InputActions inputAction, params object[] param)
    {
        if (ActionInputRegistered != null)
            ActionInputRegistered(inputAction, param);
    }

    void OnInputSettingsLoaded()
    {
        if(InputSettingsLoaded != null)
            InputSettingsLoaded();
    }
    #endregion


    private delegate float InputMethod();
}
