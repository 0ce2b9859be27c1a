/*
 * Shows a currency reward on a set of item-count displays, scaled by the latest unlocked vehicle
 * index. The counts refresh on start, after each successful in-app purchase, and once application
 * initialization completes. At that point the base reward is replaced with 50.
 */
using IAP;
using UnityEngine;

public class DisplayCurrencyRewardCount : MonoBehaviour
{
    public int currencyReward = 1;
    public DisplayItemCount[] itemCountDisplay;
    public AddCurrencyCommand addCurrencyCommand;

    void Start()
    {
        StoreManager.Instance.InAppPurchuaseSuccess += HandleInAppPurchuaseSuccess;
        UpdateCurrencyCountComponents();
        if (ApplicationInitialization.IsInitialized)
        {
            CheckRemoteCount();
        }
        else
        {
            ApplicationInitialization.InitializedEvent += HandleInit;
        }
    }

    void HandleInAppPurchuaseSuccess(string obj)
    {
        UpdateCurrencyCountComponents();
    }

    protected void OnDestroy()
    {
        ApplicationInitialization.InitializedEvent -= HandleInit;

        StoreManager.Instance.InAppPurchuaseSuccess -= HandleInAppPurchuaseSuccess;
    }

    void HandleInit()
    {
        // Unsubscribes itself so the initialization update runs only once.
        ApplicationInitialization.InitializedEvent -= HandleInit;
        CheckRemoteCount();
    }

    private void CheckRemoteCount()
    {
        currencyReward = 50;
        UpdateCurrencyCountComponents();
    }

    private void UpdateCurrencyCountComponents()
    {
        if (itemCountDisplay.Length == 0)
            return;
        for (int i = 0; i < itemCountDisplay.Length; i++)
        {

            if (itemCountDisplay[i] != null)
            {
                // Example: a reward of 50 with latest unlocked index 2 gives 50 * (2 + 1) = 150;
                // the +1 means index 0 shows exactly the base reward.
                itemCountDisplay[i].Count = (currencyReward * (ShowCurrencyPopupAtEndScreen.LatestUnlockedVehicleIndex()+1));
            }
        }
    }
}
