/*
 * Switches this object's renderer between a normal and a disabled material depending on whether
 * every level of a game mode is unlocked or a linked in-app item is owned. The check runs on
 * enable, on application initialization and on performance class changes. A purchase event instead
 * sets the state from the purchased ID alone.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Scoring;

public class ShowElementWithCarrerCompleted : MonoBehaviour
{
	public IAP.IAPItemID itemID;
	public bool stateWithIAP;
	public GameMode gameMode;
    public bool xmlControlled;

    private List<LevelScoreData> CurrentModeScoreData;

    public Material dissabledMaterial;
	public Material normalMaterial;

	public Performance.DevicePerformanceClass performanceClass;

	protected void Awake()
	{     
        IAP.StoreManager.Instance.InAppPurchuaseSuccess += HandleStoreManagerInstanceInAppPurchuaseSuccess;
		Performance.DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged;        

		if (ApplicationInitialization.IsInitialized)
		{
			Init();
		}
		else
		{
			// Applies a state before initialization completes, and Init repeats the check once
			// InitializedEvent fires.
			SetState(StoreCheck());
			ApplicationInitialization.InitializedEvent += Init;
		}                
	}

	private void HandlePerformanceClassChanged()
	{
		SetState(StoreCheck()); 
	}

	protected void OnEnable()
	{
		SetState(StoreCheck()); 
	}

	protected void OnDestroy()
	{        
		if (IAP.StoreManager.Instance != null)
		{
			IAP.StoreManager.Instance.InAppPurchuaseSuccess -= HandleStoreManagerInstanceInAppPurchuaseSuccess;
		}

		ApplicationInitialization.InitializedEvent -= Init;			
		Performance.DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
	}

	private void Init()
	{	
		// Init unsubscribes itself so that it runs only once per subscription.
		ApplicationInitialization.InitializedEvent -= Init;					
		SetState(StoreCheck()); 
	}

	protected void SetState(bool inAppState)
	{
		if (inAppState)
		{
			gameObject.GetComponent<Renderer>().material = normalMaterial;
		}
		else if (Performance.DevicePerformance.Instance.PerformanceClass > performanceClass)
		{
			gameObject.GetComponent<Renderer>().material = dissabledMaterial;
		}        
    }

	protected bool StoreCheck()
	{                
        // Scores are always read for Normal difficulty and Car0.
        CurrentModeScoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, GameDifficulty.Normal, VehicleType.Car0);
        
				bool canPlay = true;

        for (int i = 0; i < CurrentModeScoreData.Count; i++)
        {
						if(CurrentModeScoreData[i].LevelState == LevelState.Locked)
								canPlay = false;
        }
        // With an empty score list canPlay stays true, so the element shows as normal.
        return canPlay || IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID, xmlControlled);
	}

	private void HandleStoreManagerInstanceInAppPurchuaseSuccess(string purchasedID)
	{
		bool purchaseResult = (itemID.ToString() == purchasedID);
		if (!purchaseResult)
		{
			// Enum.Parse throws if purchasedID is not an IAPItemID member name.
			IAP.IAPItemID PurchasedItemID = (IAP.IAPItemID)System.Enum.Parse(typeof(IAP.IAPItemID), purchasedID);
			purchaseResult = IAP.StoreManager.Instance.ItemDependencyCheck(itemID, PurchasedItemID);
		}
		SetState(purchaseResult);
	}
}
