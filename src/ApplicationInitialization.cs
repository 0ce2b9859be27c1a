/*
 * Runs application startup once. A single persistent component is found in the scene or created on
 * demand. Its Start sets up plugins and game subsystems, marks the app initialized, raises
 * InitializedEvent and moves from the loading scene to the menu. Static members let other code
 * check readiness or subscribe to Refresh and InitializedEvent, and Escape exits through the SDK.
 */
using System;
using BuildVersionInfo;
using ControllerMenuSupport;
using UnityEngine;
using ParkingGame.Statistics;


public class ApplicationInitialization : MonoBehaviour {
	private static ApplicationInitialization instance;
	/// <summary>
	/// Reading this goes through Instance, so it can create the initializer object when none
	/// exists; that new object's Start then runs the full startup.
	/// </summary>
	public static bool IsInitialized {
		get { return Instance.isInitialized; }
	}

	static ApplicationInitialization Instance{
		get{
			InitInstance();
			return instance;
		}
	}
	
	public static event Action Refresh;
	public static event Action InitializedEvent;
	
	bool isInitialized = false;
	
	/// <summary>
	/// Plugins are set up before the components that use them, and OnInitialize runs last so
	/// InitializedEvent listeners see every subsystem ready. DontDestroyOnLoad keeps this object
	/// alive when LeaveLoadingScene swaps scenes.
	/// </summary>
	void Start(){
		EtceteraWrapper.ShowActivityView();
		BuildVersion.Instance.Init();
		
		DontDestroyOnLoad(gameObject);
		
		InitializeComponentsStatic();
		InitializeComponents();
		OnInitialize();
	}
	
	/// <summary>
	/// Resolves the singleton lazily by reusing a component already in the scene, otherwise
	/// creating a new GameObject that carries one.
	/// </summary>
	public static void InitInstance() {
		if (instance == null) {
			
			if (ExistsOnScene()) {
				instance = FindObjectOfType(typeof(ApplicationInitialization)) as ApplicationInitialization;
			} else {
				instance = CreateInitializator();
			}
		}
	}

	private static ApplicationInitialization CreateInitializator() {

		GameObject go = new GameObject("ApplicationInitializer", typeof(ApplicationInitialization));
		return go.GetComponent<ApplicationInitialization>();
	}

	private static bool ExistsOnScene() {

		return FindObjectOfType(typeof(ApplicationInitialization)) != null;
	}



	//BEHAVIOUR//

	void HandleRefreshConfigSuccessEvent(){
		OnRefresh();
	}
	void HandlePluginManagerIsReadyEvent(){
		InitializeComponents();
		OnInitialize();
	}
	
	void InitializeComponentsStatic(){
		PluginManager.Init();
	}
	//Should be called only once! Components that has & must be initialized more then once are responsible to do so on their own
	void InitializeComponents(){
		UnitySceneManager.InitScenes();
		PluginAgents.StatsTrackingController.Instance.Init();
        PluginAgents.CustomPluginAgent.Init();

		MonoBehaviourSingleton<DevGUITools>.Instance.Init();

		StatisticsManager.Instance.Init();
		
		GameStateAgent.Init();

        ControllerMenuSupportAgent.Init();

		Performance.DevicePerformance.Instance.InitPerformance();
	}
	
	/// <summary>
	/// Switches to the menu only while still on the loading scene, so OnInitialize called on any
	/// other scene leaves that scene in place.
	/// </summary>
	void LeaveLoadingScene(){
		
		if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.LoadingSceneName)){
			UnitySceneManager.LoadUnityScene(UnitySceneManager.MenuSceneName);
		}
	}



	void OnRefresh(){
		if (Refresh != null){
			Refresh();
		}
	}

	void Update(){
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (ASCSDKInterface.Instance.IsSupportExit())//Suport close confirm popup
			{
				ASCSDKInterface.Instance.SDKExit();
			}
			else
			{
				ASCSDKInterface.Instance.SDKExit();
			}
		}
	}

	void OnInitialize(){
		// Set before the event is raised, so handlers that read IsInitialized get true.
		isInitialized = true;
		
		EtceteraWrapper.HideActivityView();
		
		if (InitializedEvent != null){
			InitializedEvent();
		}
		
		LeaveLoadingScene();
	}
}
