/*
 * Sets the price text for one store item once the store is initialized, subscribing to the store's
 * event when it is not ready yet.
 */
using UnityEngine;
using IAP;

public class DisplayItemPrice : MonoBehaviour
{
	public exSpriteFont font;
	public IAPItemID itemID;

	void Awake()
	{
		if(font == null)
		{
			font = GetComponent<exSpriteFont>();
		}
		
		if(StoreManager.Instance.IsInitialized)
		{
			SetPriceText();
		}
		else
		{
			StoreManager.Instance.StoreInitialized += HandleStoreInitialized;		
		}
	}
	
	void OnDestroy()
	{
		StoreManager.Instance.StoreInitialized -= HandleStoreInitialized;		
	}

	void HandleStoreInitialized ()
	{
		// Unsubscribes first so the handler runs only once.
		StoreManager.Instance.StoreInitialized -= HandleStoreInitialized;
		SetPriceText();
	}
	
	void SetPriceText()
	{
	}
}
