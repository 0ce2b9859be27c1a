/*
 * Orders vehicle types by the sorted level keys of the current game mode. From that order it
 * answers which vehicle follows another, which is the first still locked and which is the last
 * unlocked, using the purchase map and the store's purchase check. As a scene component it listens
 * for the menu named "EndGameMenu". On open it hooks the currency menus' vehicle-bought and
 * nothing-bought events and, while the per-game flag is false, attaches the currency-change
 * handler and then calls ShouldShowEndScreenCurrencyMenus, which detaches it again. A specific
 * vehicle purchase opens the congratulations menu showing that vehicle's image, and closing the
 * end menu removes the hooks and closes all currency menus.
 */
using ParkingGame.Cameras;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using Settings;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShowCurrencyPopupAtEndScreen : MonoBehaviour
{
    /// <summary>
    /// The cached order and the game mode it was built for; the getter compares this mode with the
    /// current one on every access.
    /// </summary>
    private static VehicleType[] vehicleTypesOrder;
    private static GameMode vehicleTypesOrderMode;
    /// <summary>
    /// Built lazily and cached until the game mode changes, when it is rebuilt for the new mode.
    /// </summary>
    public static VehicleType[] VehicleTypesOrder
    {
        get
        {
            if (vehicleTypesOrder == null || vehicleTypesOrderMode != GameSettings.Instance.levelSettings.GameMode)
            {
                InitializeVehicleTypesOrderArray();
            }

            return vehicleTypesOrder;
        }

        private set { vehicleTypesOrder = value; }
    }

    private static void InitializeVehicleTypesOrderArray()
    {
        // The level configs are copied into an array and sorted by their string keys using string
        // CompareTo, a text comparison rather than a numeric one, so a key "10" sorts before "9".
        KeyValuePair<string, ModeLevelConfig>[] modeLevelConfigs = GameConfigDataManager.Instance.Config.ModeConfigs[GameSettings.Instance.levelSettings.GameMode].LevelsConfig.ToArray();
        System.Array.Sort(modeLevelConfigs, (x, y) => x.Key.CompareTo(y.Key));
        // Distinct keeps one entry per vehicle type, at the place of that type's first level:
        // levels A with Car, B with Truck and C with Car give [Car, Truck].
        vehicleTypesOrder = (from x in modeLevelConfigs select x.Value.VehicleType).Distinct().ToArray();
        // The mode is stored only after the array is built, so the getter skips rebuilding until
        // the level settings switch to another mode.
        vehicleTypesOrderMode = GameSettings.Instance.levelSettings.GameMode;
    }

    public static bool TryGetNextVehicle(VehicleType currentVehicle, out VehicleType nextVehicle)
    {
        // The loop stops one short of the last slot because the final vehicle has no successor.
        // With [Car, Truck, Bus], Car yields Truck, while Bus, or a type not in the order, returns
        // false with a value cast from -1.
        for (int i = 0; i < VehicleTypesOrder.Length - 1; i++)
        {
            if (VehicleTypesOrder[i] == currentVehicle)
            {
                nextVehicle = VehicleTypesOrder[i + 1];
                return true;
            }
        }

        nextVehicle = (VehicleType)(-1);
        return false;
    }

    private static bool TryGetFirstLockedVehicle(out VehicleType firstLocked)
    {
        Debug.LogWarning(Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType.ToString());
        int currentIndex = System.Array.IndexOf(VehicleTypesOrder, Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType);
        Debug.LogWarning(currentIndex);
        // The scan starts at the garage's current vehicle, includes it, and walks toward later
        // vehicles. It skips types with no purchase-map entry and returns the first one whose item
        // and dependencies fail the purchase check.
        for (int i = currentIndex; i < VehicleTypesOrder.Length; i++)
        {
            if (IAP.IAPStoreData.vehiclesToIAPsMap.TryGetValue(VehicleTypesOrder[i], out IAP.IAPItemID purchaseID))
            {
                if (!IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(purchaseID))
                {
                    firstLocked = VehicleTypesOrder[i];
                    return true;
                }
            }
        }

        firstLocked = (VehicleType)(-1);
        return false;
    }

    public static int LatestUnlockedVehicleIndex()
    {
        // Walking backwards returns the highest index whose purchase check passes, skipping types
        // absent from the map. With [Car, Truck, Bus] and only Car and Truck bought, the result is
        // 1; when nothing passes it is 0, the same as when only the first vehicle is unlocked.
        for (int i = VehicleTypesOrder.Length - 1; i >= 0; i--)
        {
            if (IAP.IAPStoreData.vehiclesToIAPsMap.TryGetValue(VehicleTypesOrder[i], out IAP.IAPItemID purchaseID))
            {
                if (IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(purchaseID))
                {
                    return i;
                }

            }
        }
        return 0;
    }
    /// <summary>
    /// The image parent and the vehicle-type setter are filled before the congratulations menu
    /// opens; the continue button is hooked in Start.
    /// </summary>
    public MenuWindow CongratulationsCurrencyPurchase;
    public GameObject CongratulationsCurrencyPurchaseImagesParent;
    public SetGarageVehicleName CongratulationsCurrencyPurchaseSetGarageVehicleName;
    public Garage.SetGarageVehicleType CongratulationsCurrencyPurchaseSetGarageVehicleType;
    public Button CongratulationsCurrencyPurchaseContinueButton;

    /// <summary>
    /// Reset to false on every GameStarted; while false, opening the end menu attaches the
    /// currency-change handler.
    /// </summary>
    private bool alreadyShownBuyNextCarProposition = false;

    private IntervalAction endGameBuyNextVehiclePopupInterval;

    private void Start()
    {
        MenuManager.Instance.MenuOpen += HandleMenuOpen;
        MenuManager.Instance.MenuClose += HandleMenuClose;
        CongratulationsCurrencyPurchaseContinueButton.ButtonUp += HandleCongratulationsCurrencyPurchaseContinueButtonUp;
        GameManager.Instance.GameStarted += HandleGameStarted;
        endGameBuyNextVehiclePopupInterval = new IntervalAction(PrefNamesInt.EndGameBuyNextVehiclePopupSkippedCount, RemoteParamName.END_GAME_BUY_NEXT_VEHICLE_POPUP_INTERVAL, 1);
    }

    private void HandleGameStarted()
    {
        alreadyShownBuyNextCarProposition = false;
    }

    private void HandleCongratulationsCurrencyPurchaseContinueButtonUp(Button button)
    {
        // Continue attaches the currency-change handler again and makes the loaded level's vehicle
        // the garage's current one.
        IAP.StoreManager.Instance.CurrencyCountChanged += HandleCurrencyCountChangedWithCurrencyMenuClosed;

        Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType = GameSettings.Instance.loadedLevelSettings.VehicleType;
    }

    private void HandleMenuOpen(MenuWindow menu)
    {

        // The end menu is recognised only by its GameObject name, so renaming that object stops
        // this handling.
        if (menu.name == "EndGameMenu")
        {
            // Added on every open and removed on close, so each handler stays attached once while
            // the menu is up.
            CurrencyMenus.SpecificGarageVehicleBought += HandleSpecificGarageVehicleBought;
            CurrencyMenus.NothingBought += HandleNothingBought;
            if (!alreadyShownBuyNextCarProposition)
            {
                // The handler is attached and ShouldShowEndScreenCurrencyMenus then detaches it,
                // so after this call it is no longer subscribed.
                IAP.StoreManager.Instance.CurrencyCountChanged += HandleCurrencyCountChangedWithCurrencyMenuClosed;
                ShouldShowEndScreenCurrencyMenus();
            }
        }
    }

    private void HandleMenuClose(MenuWindow menu)
    {
        if (menu.name == "EndGameMenu")
        {
            CurrencyMenus.SpecificGarageVehicleBought -= HandleSpecificGarageVehicleBought;
            IAP.StoreManager.Instance.CurrencyCountChanged -= HandleCurrencyCountChangedWithCurrencyMenuClosed;
            CurrencyMenus.NothingBought -= HandleNothingBought;
            CurrencyMenus.CloseAll();
        }
    }

    private void HandleCurrencyCountChangedWithCurrencyMenuClosed(int currencyCount)
    {
        ShouldShowEndScreenCurrencyMenus();
    }

    private void HandleSpecificGarageVehicleBought()
    {
        // Only the child whose name equals the bought vehicle type's text is shown; if no name
        // matches, every child ends up hidden.
        foreach (Transform trans in CongratulationsCurrencyPurchaseImagesParent.transform)
        {
            if (trans.name == CurrencyMenus.vehicleType.ToString())
            {
                trans.gameObject.SetActive(true);
            }
            else
            {
                trans.gameObject.SetActive(false);
            }
        }
        CongratulationsCurrencyPurchaseSetGarageVehicleType.vehicleType = CurrencyMenus.vehicleType;

        MenuManager.Instance.OpenMenu(CongratulationsCurrencyPurchase);
    }

    private void HandleNothingBought()
    {
        // Removing before adding leaves exactly one subscription whether or not the handler was
        // attached, since removing an absent handler does nothing.
        IAP.StoreManager.Instance.CurrencyCountChanged -= HandleCurrencyCountChangedWithCurrencyMenuClosed;
        IAP.StoreManager.Instance.CurrencyCountChanged += HandleCurrencyCountChangedWithCurrencyMenuClosed;
    }

    private void ShouldShowEndScreenCurrencyMenus()
    {
        // Detaching here means each subscription delivers at most one currency change to this
        // class.
        IAP.StoreManager.Instance.CurrencyCountChanged -= HandleCurrencyCountChangedWithCurrencyMenuClosed;
    }

    /// <summary>
    /// Groups the mode's levels into blocks of the unlock interval and returns false if any level
    /// in the current level's block has no stars. With an interval of 5 and the current level at
    /// index 7, levels 5 to 9 are checked.
    /// </summary>
    private bool AllLevelsWithVehicleTypeCleared(VehicleType vehicleType)
    {
        int intervalPropositionPeriod = 1;
        // Without the parameter the interval stays 1, and a zero or negative value becomes 1,
        // which keeps the division below from dividing by zero. The stored object must be a boxed
        // int for the cast to succeed.
        if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(GameSettings.Instance.levelSettings.GameMode, SimpleConfigurationParameters.LevelUnlockInterval, out object unlockInterval))
        {
            intervalPropositionPeriod = (int)unlockInterval;
            if (intervalPropositionPeriod <= 0)
                intervalPropositionPeriod = 1;
        }

        string[] levelNames = LevelDataManager.Instance.GetLevelList(GameSettings.Instance.levelSettings.GameMode);
        // A level name missing from the list gives -1, and integer division truncates toward zero,
        // so -1 / 5 * 5 is 0 and the first block is checked.
        int levelOffset = System.Array.IndexOf(levelNames, GameSettings.Instance.levelSettings.LevelName);
        int beginLevelIndex = (levelOffset / intervalPropositionPeriod) * intervalPropositionPeriod;
        int endLevelIndex = beginLevelIndex + intervalPropositionPeriod;

        List<LevelScoreData> levelScores = LevelScoreDataManager.Instance.LoadModeScores(
            GameSettings.Instance.levelSettings.GameMode,
            GameSettings.Instance.levelSettings.GameDifficulty,
            GameSettings.Instance.levelSettings.VehicleType);

        for (int i = beginLevelIndex; i < endLevelIndex && i < levelScores.Count; i++)
        {
            // Indexes of the block beyond the end of the score list are not checked.
            if (!(levelScores[i].StarCount > 0))
            {
                return false;
            }
        }

        return true;
    }

    private void OnDestroy()
    {
        // Each singleton is null-checked so teardown does not throw when a manager is already
        // gone; the static CurrencyMenus events are detached unconditionally.
        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.MenuOpen -= HandleMenuOpen;
        }
        CurrencyMenus.SpecificGarageVehicleBought -= HandleSpecificGarageVehicleBought;
        CurrencyMenus.NothingBought -= HandleNothingBought;
        if (IAP.StoreManager.Instance != null)
        {
            IAP.StoreManager.Instance.CurrencyCountChanged -= HandleCurrencyCountChangedWithCurrencyMenuClosed;
        }

        if (CongratulationsCurrencyPurchaseContinueButton != null)
        {
            CongratulationsCurrencyPurchaseContinueButton.ButtonUp -= HandleCongratulationsCurrencyPurchaseContinueButtonUp;
        }

        if(GameManager.Instance != null)
        {
            GameManager.Instance.GameStarted -= HandleGameStarted;
        }
    }
}
