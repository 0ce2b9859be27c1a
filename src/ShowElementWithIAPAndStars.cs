/*
 * Extends ShowElementWithIAP in two ways. StoreCheck also passes when the player's stars cover the
 * item's required count. An unlock-with-stars event for this item, or for an item that passes
 * ItemDependencyCheck, calls SetState(true); any other unlock calls SetState(false).
 */
using IAP;
using UnityEngine;

public class ShowElementWithIAPAndStars : ShowElementWithIAP
{
    protected override void Awake() {
        IAP.StoreManager.Instance.ItemUnlockedWithStars += this.HandleItemUnlockedWithStars;
        base.Awake();
    }

    protected override void OnDestroy()
    {
        if(IAP.StoreManager.Instance != null)
        {    
            IAP.StoreManager.Instance.ItemUnlockedWithStars -= this.HandleItemUnlockedWithStars;
        }
        base.OnDestroy();
    }

    private void HandleItemUnlockedWithStars(IAP.IAPItemID item) {
        bool shouldSet = item == this.itemID;

        if (!shouldSet) {
            shouldSet = IAP.StoreManager.Instance.ItemDependencyCheck(this.itemID, item);
        }

        this.SetState(shouldSet);
    }

    /// <summary>
    /// A negative required count leaves only the base check; e.g. a requirement of 10 with 12 stars
    /// passes even when the base check fails.
    /// </summary>
    protected override bool StoreCheck() {
        int starCount = IAP.StoreManager.Instance.GetRequiredStarCount(this.itemID);
        if (starCount >= 0) {
            return base.StoreCheck() 
				|| (IAP.StoreManager.Instance.GetCurencyStarCount() >= starCount);
        } else {
            return base.StoreCheck();
        }
    }
}
