/*
 * Shows or hides its own GameObject according to purchase state. In Awake it subscribes to
 * purchase successes. If initialization is already done it sets the state at once; otherwise it
 * sets it now and again when ApplicationInitialization reports it is ready. The purchase handler
 * only ever sets the bought state.
 */
using System;
using IAP;
using UnityEngine;

/// <summary>
/// Shows the element (stateWithIAP) when the item or an item it depends on is bought, and the
/// opposite state otherwise.
/// </summary>
public class ShowElementWithIAP : MonoBehaviour
{
    public IAPItemID itemID;
    public bool stateWithIAP = true;
    public bool xmlControlled;

    protected virtual void Awake()
    {
        StoreManager.Instance.InAppPurchuaseSuccess += HandleStoreManagerInstanceInAppPurchuaseSuccess;
        if (ApplicationInitialization.IsInitialized)
        {
            Init();
        }
        else
        {
            SetState(StoreCheck());
            ApplicationInitialization.InitializedEvent += Init;
        }
    }

    protected virtual void OnDestroy()
    {
        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.InAppPurchuaseSuccess -= HandleStoreManagerInstanceInAppPurchuaseSuccess;
        }

        ApplicationInitialization.InitializedEvent -= Init;
    }

    private void Init()
    {
        // Removing a handler that was never added does nothing, so the direct call from Awake
        // needs no check.
        ApplicationInitialization.InitializedEvent -= Init;
        SetState(StoreCheck());
    }

    protected void SetState(bool inAppState)
    {
        // With stateWithIAP false the logic is inverted: a purchase hides the object.
        gameObject.SetActive(inAppState ? stateWithIAP : !stateWithIAP);
    }

    protected virtual bool StoreCheck()
    {
        return StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID, xmlControlled);
    }

    private void HandleStoreManagerInstanceInAppPurchuaseSuccess(string purchasedID)
    {
        // purchasedID is first compared with the member's name. Any other ID must parse as an
        // IAPItemID before it is checked as a dependency.
        bool check = itemID.ToString() == purchasedID;
        if (!check)
        {
            IAPItemID id;
            check = Enum.TryParse(purchasedID, out id) && StoreManager.Instance.ItemDependencyCheck(itemID, id);
        }

        if (check)
        {
            SetState(true);
        }
    }
}
