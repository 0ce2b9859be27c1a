/*
 * Keeps a DisplayItemCount showing the store's currency count. It refreshes on Start, on every
 * CurrencyCountChanged from the store, and once when application initialization completes. No
 * value is written until initialization has finished.
 */
using UnityEngine;
using IAP;
using ParkingGame;

public class DisplayCurrencyCount : MonoBehaviour {

	public DisplayItemCount countDisplay;
	void Start() {
		StoreManager.Instance.CurrencyCountChanged += HandleCurrencyCountChanged;
		ApplicationInitialization.InitializedEvent += ApplicationInitialized;
		SetFont();
	}
	
	void OnDestroy() {
		StoreManager.Instance.CurrencyCountChanged -= HandleCurrencyCountChanged;
		ApplicationInitialization.InitializedEvent -= ApplicationInitialized;
	}
	private void SetFont() {
		if (countDisplay != null && ApplicationInitialization.IsInitialized) {
			countDisplay.Count = StoreManager.Instance.CurrencyCount;
		}
	}
	
	private void HandleCurrencyCountChanged(int currencyCount) {
		SetFont();
	}
	private void ApplicationInitialized() {
		// Unsubscribes itself, so this handler runs at most once.
		ApplicationInitialization.InitializedEvent -= ApplicationInitialized;
		SetFont();
	}
}
