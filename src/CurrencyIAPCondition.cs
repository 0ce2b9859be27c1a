/*
 * A button condition that counts as fulfilled when the store reports the item, or its
 * dependencies, as purchased. When asked to fulfil it, the condition buys the item with in-game
 * currency if the player can afford it; otherwise it asks the store to earn currency. Store and
 * earning handlers are attached only for one attempt and detached on the first result or on
 * destroy. A purchase success reports fulfilment one frame later through a coroutine, and a
 * purchase failure reports failure at once. Earning results only detach their handlers and report
 * nothing.
 */
using UnityEngine;
using System.Collections;
using IAP;
using ParkingGame.Gameplay;

public class CurrencyIAPCondition : ButtonConditionAsync
{
    public IAPItemID itemID;    
    public bool informIfAlreadyPurchuased = false;

    private void OnDestroy()
    {
        // Both handler sets are detached here so the StoreManager singleton stops calling into
        // this component once it is destroyed, even if an attempt is still pending.
        ChangeStoreHandlersAttachment(false);
        ChangeCurrencyHandlersAttachment(false);
    }

    public override bool IsFullfiled()
    {       
        if(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID))
        {
            return true;
        }
        return false;
    }

    public override void TryFulfilling()
    {        
        if(StoreManager.Instance.CanAffordCurrencyPurchase(itemID))
        {
            // Handlers are attached before the purchase call so that a result raised during the
            // call itself is still caught.
            ChangeStoreHandlersAttachment(true);
            StoreManager.Instance.TryCurrencyPurchase(itemID);
        }
        else
        {
            ChangeCurrencyHandlersAttachment(true);
            // The earn path does not retry the purchase afterwards, so the player must press again
            // once currency arrives.
            StoreManager.Instance.TryEarnCurrency();
        }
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

    private void ChangeCurrencyHandlersAttachment(bool state)
    {
        if(state)
        {
            StoreManager.Instance.CurrencyEarningSuccess += HandleCurrencyEarningSuccess;
            StoreManager.Instance.CurrencyEarningFail += HandleCurrencyEarningFail;
        }
        else
        {
            StoreManager.Instance.CurrencyEarningSuccess -= HandleCurrencyEarningSuccess;
            StoreManager.Instance.CurrencyEarningFail -= HandleCurrencyEarningFail;
        }
    }

    private void HandleCurrencyEarningSuccess()
    {
        ChangeCurrencyHandlersAttachment(false);
    }

    private void HandleCurrencyEarningFail()
    {
        ChangeCurrencyHandlersAttachment(false);
    }

    private void HandleStoreManagerInstanceInAppPurchuaseFail(string obj)
    {
        // Detaching before raising the event means a new attempt started from a failure listener
        // attaches a fresh pair rather than duplicating this one.
        ChangeStoreHandlersAttachment(false);
        OnConditionFailedEvent();
    }

    private void HandleStoreManagerInstanceInAppPurchuaseSuccess(string obj)
    {
        ChangeStoreHandlersAttachment(false);
        // The coroutine is started by name, so renaming WaitAndCallFullfilled without updating
        // this string makes the call find nothing.
        StartCoroutine("WaitAndCallFullfilled");
    }

    private IEnumerator WaitAndCallFullfilled()
    {
        yield return StartCoroutine(ParkingGame.Util.WaitForFrames(1));
        OnConditionFullfilled();
    }
}
