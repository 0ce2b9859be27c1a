/*
 * Button condition that counts as met once the store reports the item, or something it depends on,
 * as bought. TryFulfilling pays with in-game currency when the player can afford the item.
 * Otherwise it starts buying the cheapest currency pack that would cover the item. In both cases
 * it first attaches success and fail handlers to the store. The first store result detaches both
 * handlers, then reports failure at once or fulfilment one frame later.
 */
using UnityEngine;
using System.Collections;
using IAP;
using ParkingGame;
using ParkingGame.Gameplay;

public class CurrencyOnlyCondition : ButtonConditionAsync
{
	public IAPItemID itemID;
	IAPItemID iapCurrencyPack;

	public override bool IsFullfiled()
	{
        if (StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID))
        {
            return true;
        }

        return false;
    }

    public override void TryFulfilling()
    {
        if (StoreManager.Instance.CanAffordCurrencyPurchase(itemID))
        {
            Debug.Log("TryCurrencyPurchase");
            ChangeStoreHandlersAttachment(true);
            StoreManager.Instance.TryCurrencyPurchase(itemID);
        }
        else
        {
            // The handlers ignore the string the store passes, so any purchase result reported
            // while they are attached ends this attempt, whichever item it was for.
            iapCurrencyPack = StoreManager.Instance.GetLowestCurrencyPackAllowingToBuyItem(itemID);

            ChangeStoreHandlersAttachment(true);
            StoreManager.Instance.TryPurchuase(iapCurrencyPack);
        }
    }

	/// <summary>
	/// Unlike TryFulfilling, this skips the affordability check and always attempts the currency
	/// purchase.
	/// </summary>
	public void onclick()
	{
		ChangeStoreHandlersAttachment(true);

		StoreManager.Instance.TryCurrencyPurchase(itemID);
	}

	private void ChangeStoreHandlersAttachment(bool state)
	{
		if(state)
		{
			StoreManager.Instance.InAppPurchuaseSuccess += HandleStoreManagerInstanceInAppPurchuaseSuccess;
			StoreManager.Instance.InAppPurchuaseFail += HandleStoreManagerInstanceInAppPurchuaseFail;
		}
		else
		{
			StoreManager.Instance.InAppPurchuaseSuccess -= HandleStoreManagerInstanceInAppPurchuaseSuccess;
			StoreManager.Instance.InAppPurchuaseFail -= HandleStoreManagerInstanceInAppPurchuaseFail;
		}
	}

	void HandleStoreManagerInstanceInAppPurchuaseFail (string obj)
	{
		ChangeStoreHandlersAttachment(false);
		OnConditionFailedEvent();
	}

	void HandleStoreManagerInstanceInAppPurchuaseSuccess (string obj)
	{
		ChangeStoreHandlersAttachment(false);

        CoroutineHost.HostCoroutine(WaitAndCallFullfilled());

	}

    IEnumerator WaitAndCallFullfilled()
    {
        yield return CoroutineHost.HostCoroutine(Util.WaitForFrames(1));
        OnConditionFullfilled();
    }
}
