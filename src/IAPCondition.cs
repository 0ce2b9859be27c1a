/*
 * Button condition that is met when the store reports the item or its dependencies as purchased.
 * TryFulfilling opens the currency purchase menu if the item can be bought with currency and that
 * menu exists and is not already open. Otherwise it subscribes to the store's success and fail
 * events and starts a purchase. Either handler unsubscribes both handlers before it reports the
 * result, and OnDestroy unsubscribes as well.
 */
using UnityEngine;
using System.Collections;
using IAP;
using ParkingGame.Gameplay;

// unlock element if user purchuase specific inapp package.
// in case of success purchuased informs about only once
// unlocks only when user already purchuased package in past unless otherwise
public class IAPCondition : ButtonConditionAsync
{
	public IAPItemID itemID;
	public bool informIfAlreadyPurchuased;

	void OnDestroy()
	{
		ChangeStoreHandlersAttachment(false);
	}

	public override bool IsFullfiled()
	{
		bool owned = StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID);
		if (owned)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	bool CanOpenCurrencyMenu()
	{
		if (CurrencyIAPMenu.Instance != null)
		{
			MenuWindow currMenu = MenuManager.Instance.GetMenu(CurrencyIAPMenu.Instance.name);
			return StoreManager.Instance.CanPurchaseWithCurrency(itemID) && currMenu != null
			   && currMenu.CurrentMenuState != MenuWindow.MenuState.Open;
		}
		return false;
	}

	public override void TryFulfilling()
	{
		if (CanOpenCurrencyMenu())
		{
			CurrencyIAPMenu.Instance.OpenMenu(itemID);
		}
		else
		{
			ChangeStoreHandlersAttachment(true);
			StoreManager.Instance.TryPurchuase(itemID, informIfAlreadyPurchuased);
		}
	}

	void ChangeStoreHandlersAttachment(bool state)
	{
		if (state)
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

	void HandleStoreManagerInstanceInAppPurchuaseFail(string obj)
	{
		ChangeStoreHandlersAttachment(false);
		OnConditionFailedEvent();
	}

	void HandleStoreManagerInstanceInAppPurchuaseSuccess(string obj)
	{
		// Detaching first means a later purchase of another item no longer reaches this condition.
		ChangeStoreHandlersAttachment(false);
		// Coroutines cannot start on an inactive object, so an inactive one reports success at
		// once instead of waiting two frames.
		if (gameObject.activeInHierarchy)
			StartCoroutine("WaitAndCallFullfilled");
		else
			OnConditionFullfilled();
	}

	IEnumerator WaitAndCallFullfilled()
	{
		yield return StartCoroutine(ParkingGame.Util.WaitForFrames(2));
		OnConditionFullfilled();
	}
}
