/*
 * Drives the popups for unlocking a garage vehicle with in-game currency. The static Open methods
 * look up the vehicle's IAP item, store the vehicle in a shared static field and open the "enough"
 * or "not enough" menu by name, depending on affordability. Each instance watches MenuManager open
 * and close events. While one of its own menus is open, it subscribes to StoreManager purchase and
 * currency events and unsubscribes on close or destroy. Results go out through three static
 * events: the vehicle itself bought, a currency pack bought, or cancel.
 */
using System;
using IAP;
using UnityEngine;

/// <summary>
/// Handling visibility of the menus which are related to unlocking the garage vehicle
/// </summary>
public class CurrencyMenus : MonoBehaviour {

	public static readonly string CommonEnoughCurrencyMenuName = "CommonCurrencyEnoughMenu";
	public static readonly string CommonNotEnoughCurrencyMenuName = "CommonCurrencyNotEnoughMenu";
	public static readonly string EndScreenEnoughCurrencyMenuName = "EndScreenCurrencyEnoughMenu";
	public static readonly string EndScreenNotEnoughCurrencyMenuName = "EndScreenCurrencyNotEnoughMenu";

	/// <summary>
	/// Shared by all instances and written by OpenCommon/OpenEndScreen before the menu opens, so
	/// the open handlers know which vehicle to show.
	/// </summary>
	public static VehicleType vehicleType;

	public static VehicleType vehicleToShowOnMissionList = (VehicleType)(-1);
	public MenuWindow EnoughCurrencyMenu, NotEnoughCurrencyMenu;
	public DisplayIAPCurrencyCost notEnoughCurrencyIAPCurrencyCount;
	public CurrencyOnlyCondition unlockCarCurrencyCondition;
	public DisplayIAPCurrencyCost unlockCarDisplayIAPCurrencyCount;
	public Transform imagesParent;
	public IAPCondition buyCoinsPackIAPCondition;

	/// <summary>
	/// Filled by TryGetValue in the open handlers; the purchase and currency handlers compare
	/// against it later.
	/// </summary>
	private IAPItemID currentIAP = (IAPItemID)(-1);

	public static event Action SpecificGarageVehicleBought;
	public static event Action CurrencyPackContainingSpecificGarageVehicleBought;
	public static event Action NothingBought;

	/// <summary>
	/// A vehicle with no IAP mapping opens no menu and leaves vehicleType unchanged.
	/// </summary>
	public static void OpenCommon(VehicleType vehicleType) {
		IAPItemID currentIAP;
		if (IAPStoreData.vehiclesToIAPsMap.TryGetValue(vehicleType, out currentIAP))
		{
			CurrencyMenus.vehicleType = vehicleType;
			if (StoreManager.Instance.CanAffordCurrencyPurchase(currentIAP))
			{
				MenuManager.Instance.OpenMenu(CommonEnoughCurrencyMenuName);
			}
			else
			{
				MenuManager.Instance.OpenMenu(CommonNotEnoughCurrencyMenuName);
			}
		}
	}

	/// <summary>
	/// Same lookup and affordability choice as OpenCommon, but opens the end-screen pair of menus.
	/// </summary>
	public static void OpenEndScreen(VehicleType vehicleType) {
		IAPItemID currentIAP;
		if (IAPStoreData.vehiclesToIAPsMap.TryGetValue(vehicleType, out currentIAP))
		{
			CurrencyMenus.vehicleType = vehicleType;
			if (StoreManager.Instance.CanAffordCurrencyPurchase(currentIAP))
			{
				MenuManager.Instance.OpenMenu(EndScreenEnoughCurrencyMenuName);
			}
			else
			{
				MenuManager.Instance.OpenMenu(EndScreenNotEnoughCurrencyMenuName);
			}
		}
	}

	/// <summary>
	/// Closes all four menus by name, and does nothing when MenuManager.Instance is null.
	/// </summary>
	public static void CloseAll() {
		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.CloseMenu(CommonEnoughCurrencyMenuName);
			MenuManager.Instance.CloseMenu(CommonNotEnoughCurrencyMenuName);
			MenuManager.Instance.CloseMenu(EndScreenEnoughCurrencyMenuName);
			MenuManager.Instance.CloseMenu(EndScreenNotEnoughCurrencyMenuName);
		}
	}

	void OnSpecificGarageVehicleBought() {
		if (SpecificGarageVehicleBought != null)
			SpecificGarageVehicleBought();
	}

	void OnCurrencyPackContainingSpecificGarageVehicleBought() {
		if (CurrencyPackContainingSpecificGarageVehicleBought != null)
			CurrencyPackContainingSpecificGarageVehicleBought();
	}

	void OnNothingBought() {
		if (NothingBought != null)
			NothingBought();
	}

	/// <summary>
	/// Every CloseMenuCommand button under this object counts as a cancel and raises NothingBought.
	/// </summary>
	void Start() {
		MenuManager.Instance.MenuOpen += HandleMenuOpen;
		MenuManager.Instance.MenuClose += HandleMenuClose;

		CloseMenuCommand[] coms = transform.GetComponentsInChildren<CloseMenuCommand>();
		foreach (CloseMenuCommand com in coms)
			com.GetComponent<Button>().ButtonUp += CancelButtonClicked;
	}

	void HandleMenuOpen(MenuWindow obj) {
		// Reacts only to this instance's own two MenuWindow references, so common and end-screen
		// instances can share the global MenuManager events.
		if (obj == EnoughCurrencyMenu)
			EnoughCurrencyMenuOpen();
		else if (obj == NotEnoughCurrencyMenu)
			NotEnoughCurrencyMenuOpen();
	}

	void HandleMenuClose(MenuWindow obj) {
		if (obj == EnoughCurrencyMenu)
			EnoughCurrencyMenuClose();
		else if (obj == NotEnoughCurrencyMenu)
			NotEnoughCurrencyMenuClose();
	}

	void CancelButtonClicked(Button button) {
		OnNothingBought();
	}

	//Enough currency to have

	void EnoughCurrencyMenuOpen() {
		// The lookup writes currentIAP for EnoughCurrencyInAppSuccess. Children of imagesParent
		// named exactly like the vehicle's enum value are shown and the rest hidden: for vehicle
		// X, only the child named "X" stays active.
		StoreManager.Instance.InAppPurchuaseSuccess += EnoughCurrencyInAppSuccess;
		if (IAPStoreData.vehiclesToIAPsMap.TryGetValue(vehicleType, out currentIAP))
		{
			unlockCarCurrencyCondition.itemID = currentIAP;
			unlockCarDisplayIAPCurrencyCount.itemID = currentIAP;
			unlockCarDisplayIAPCurrencyCount.Refresh();

			if (imagesParent != null) {
				foreach (Transform image in imagesParent) {
					if (image.name == vehicleType.ToString())
						image.gameObject.SetActive(true);
					else
						image.gameObject.SetActive(false);
				}
			}
		}
	}

	void EnoughCurrencyMenuClose() {
		if (StoreManager.Instance != null)
		{
			StoreManager.Instance.InAppPurchuaseSuccess -= EnoughCurrencyInAppSuccess;
		}
	}

	/// <summary>
	/// obj is the purchased IAP id. The menu closes once the item or its dependencies count as
	/// purchased. A different id is reported as a currency pack. A matching id makes the vehicle
	/// current only when no game is running or the game is on the end screen, and then raises the
	/// specific-vehicle event.
	/// </summary>
	void EnoughCurrencyInAppSuccess(string obj) {
		if (StoreManager.Instance.ItemOrDependenciesPurchaseCheck(currentIAP))
		{
			MenuManager.Instance.CloseMenu(EnoughCurrencyMenu);
		}
		if (obj != currentIAP.ToString())
		{
			OnCurrencyPackContainingSpecificGarageVehicleBought();
		}
		else
		{

			if (ParkingGame.Gameplay.GameManager.Instance == null ||
				ParkingGame.Gameplay.GameManager.Instance.GameState == ParkingGame.Gameplay.GameState.EndGameScreen)
				Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType = vehicleType;
			OnSpecificGarageVehicleBought();
		}
	}


	//Not enough currency to have

	void NotEnoughCurrencyMenuOpen() {
		// The buy button targets the smallest currency pack that covers the vehicle's price, and
		// the cost display shows the vehicle's price.
		StoreManager.Instance.CurrencyCountChanged += HandleCurrencyCountChanged;
		StoreManager.Instance.InAppPurchuaseSuccess += NotEnoughCurrencyInAppSuccess;
		if (IAPStoreData.vehiclesToIAPsMap.TryGetValue(vehicleType, out currentIAP))
		{
			buyCoinsPackIAPCondition.itemID = StoreManager.Instance.GetLowestCurrencyPackAllowingToBuyItem(currentIAP);
			notEnoughCurrencyIAPCurrencyCount.itemID = currentIAP;
			notEnoughCurrencyIAPCurrencyCount.Refresh();
		}
	}

	void HandleCurrencyCountChanged(int obj) {
		// Once currency covers currentIAP, swaps to the enough menu, whose open handler repeats
		// the lookup and subscribes to purchase success.
		if (StoreManager.Instance.CanAffordCurrencyPurchase(currentIAP))
		{
			MenuManager.Instance.CloseMenu(NotEnoughCurrencyMenu);
			MenuManager.Instance.OpenMenu(EnoughCurrencyMenu);
		}
	}

	void NotEnoughCurrencyMenuClose() {
		if (StoreManager.Instance != null)
		{
			StoreManager.Instance.InAppPurchuaseSuccess -= NotEnoughCurrencyInAppSuccess;
			StoreManager.Instance.CurrencyCountChanged -= HandleCurrencyCountChanged;
		}
	}

	void NotEnoughCurrencyInAppSuccess(string iapID) {
		// The check uses the vehicle's item, not iapID, so the pack event fires only when the
		// vehicle itself counts as purchased.
		if (StoreManager.Instance.ItemOrDependenciesPurchaseCheck(currentIAP))
		{
			OnCurrencyPackContainingSpecificGarageVehicleBought();
			MenuManager.Instance.CloseMenu(NotEnoughCurrencyMenu);
		}
	}

	void OnDestroy() {
		// Both close routines run regardless of which menu was open; removing a C# event handler
		// that was never added has no effect.
		EnoughCurrencyMenuClose();
		NotEnoughCurrencyMenuClose();

		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.MenuClose -= HandleMenuClose;
			MenuManager.Instance.MenuOpen -= HandleMenuOpen;
		}

		CloseMenuCommand[] coms = transform.GetComponentsInChildren<CloseMenuCommand>();
		foreach (CloseMenuCommand com in coms)
		{
			if (com.GetComponent<Button>() != null)
			{
				com.GetComponent<Button>().ButtonUp -= CancelButtonClicked;
			}
		}
	}
}
