/*
 * Turns a shop button's collider on or off and can swap its renderers to a disabled material,
 * depending on whether an in-app item or one of its dependencies has been bought. The state is set
 * from the store check in Awake, set again once application initialization finishes, and updated
 * when a purchase of this item or of a dependency succeeds.
 */
using UnityEngine;
using System;
using IAP;

public class ShopButtonStateChangeWithIAP : MonoBehaviour
{
    public IAPItemID itemID;
    public bool stateWithIAP;
    public Material materialDisabled;
    public Renderer[] renderers;
    public bool xmlControlled;

    void Awake()
    {
        StoreManager.Instance.InAppPurchuaseSuccess += HandleStoreManagerInstanceInAppPurchuaseSuccess;
        // An empty renderer list is filled with this object's own renderers.
        if (renderers != null && renderers.Length == 0)
        {
            renderers = GetComponents<Renderer>();
        }
        if (ApplicationInitialization.IsInitialized)
        {
            Init();
        }
        else
        {
            // Before initialization the store check runs once for an early state and runs again in
            // Init.
            SetState(StoreCheck());
            ApplicationInitialization.InitializedEvent += Init;
        }
    }

    void OnDestroy()
    {
        if (StoreManager.Instance != null)
            StoreManager.Instance.InAppPurchuaseSuccess -= HandleStoreManagerInstanceInAppPurchuaseSuccess;

        ApplicationInitialization.InitializedEvent -= Init;
    }

    void Init()
    {
        ApplicationInitialization.InitializedEvent -= Init;
        SetState(StoreCheck());
	}

    void SetState(bool inAppState)
    {
        // The button stays usable only when the purchase state equals stateWithIAP. For example,
        // stateWithIAP true with the item not yet bought turns the collider off and applies the
        // disabled material. No branch here sets the original materials back.
        if (inAppState)
        {
            GetComponent<Collider>().enabled = stateWithIAP;
            if (stateWithIAP)
                return;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                    renderers[i].sharedMaterial = materialDisabled;
            }
        }
        else
        {
            GetComponent<Collider>().enabled = !stateWithIAP;
            if (!stateWithIAP)
                return;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                    renderers[i].sharedMaterial = materialDisabled;
            }
        }
    }

    protected virtual bool StoreCheck()
    {
        return StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID, xmlControlled);
    }

    void HandleStoreManagerInstanceInAppPurchuaseSuccess(string purchasedID)
    {
        // A purchase counts if its ID string equals this item's enum name or if the purchased item
        // is a dependency of this one. Only a match changes the state.
        var check = itemID.ToString() == purchasedID;
        if (!check)
        {
            var id = (IAPItemID)Enum.Parse(typeof(IAPItemID), purchasedID);
            check = StoreManager.Instance.ItemDependencyCheck(itemID, id);
        }

        if (check)
        {
            SetState(check);
        }
    }
}
