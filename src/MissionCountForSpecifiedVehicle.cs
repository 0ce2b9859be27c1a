/*
 * Shows, for one vehicle type, either a locked state or a passed/total level counter for the
 * current game mode and difficulty. Start resolves the vehicle type and its in-app item, then
 * Refresh picks which state object is active, and Calculate fills the counter when unlocked. Mode,
 * difficulty, purchase and score-reload events each run Refresh again. The score-reload handler
 * may first force-unlock the item. Start subscribes and OnDestroy unsubscribes, so the singletons
 * must exist at both points.
 */
using System;
using System.Linq;
using ParkingGame.GameConfiguration;
using ParkingGame.Scoring;
using Settings;
using UnityEngine;
public class MissionCountForSpecifiedVehicle : MonoBehaviour
{
    public GameObject stateUnlocked, stateLocked;
    public exSpriteFont spriteText;
    /// <summary>
    /// -1 marks the type as unset; Start fills it only while it still holds -1, so a type given
    /// earlier through SetGarageVehicle is kept.
    /// </summary>
    VehicleType vehicleType = (VehicleType)(-1);
    /// <summary>
    /// -1 means no in-app item applies; Refresh then shows the unlocked counter because -1 is not a
    /// defined IAPItemID.
    /// </summary>
    IAP.IAPItemID iap = (IAP.IAPItemID)(-1);

    int passedLevels, totalLevels;
    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
        if (vehicleType == (VehicleType)(-1) && GetComponent<GarageVehicleTypeID>())
            vehicleType = GetComponent<GarageVehicleTypeID>().vehicleType;

        if (vehicleType == (VehicleType)(-1) && transform.GetComponentInParent<GarageVehicleTypeID>())
            vehicleType = GetComponentInParent<GarageVehicleTypeID>().vehicleType;

        // A type with no map entry, including the unset -1, falls back to the -1 item.
        if (!IAP.IAPStoreData.vehiclesToIAPsMap.TryGetValue(vehicleType, out iap))
            iap = (IAP.IAPItemID)(-1);

        Refresh();

        GameSettings.Instance.levelSettings.GameModeChanged += HandleGameModeChanged;
        GameSettings.Instance.levelSettings.GameDifficultyChanged += HandleGameDifficultyChanged;
        IAP.StoreManager.Instance.InAppPurchuaseSuccess += HandleInAppPurchuaseSuccess;
        LevelScoreDataManager.Instance.ScoreReloadHandler += LevelStoreDataManagerCahnged;
    }
    public void SetGarageVehicle(VehicleType vt)
    {
        vehicleType = vt;
        Refresh();
    }
    void Refresh()
    {
        if (Enum.IsDefined(typeof(IAP.IAPItemID), iap) && !IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(iap))
        {
            stateUnlocked.SetActive(false);
            stateLocked.SetActive(true);
        }
        else
        {
            Calculate();
            // For example, 3 passed out of 8 levels for this vehicle shows "3/8".
            spriteText.text = passedLevels + "/" + totalLevels;
            spriteText.Commit();
            stateLocked.SetActive(false);
            stateUnlocked.SetActive(true);
        }
    }
    void Calculate()
    {
        totalLevels = 0;
        passedLevels = 0;
        // Scores are read below by position in the key-sorted config list, so they must follow
        // that order and cover as many entries, or indexing throws.
        LevelScoreData[] levelScores = LevelScoreDataManager.Instance.LoadModeScores(GameSettings.Instance.levelSettings.GameMode,
            GameSettings.Instance.levelSettings.GameDifficulty, vehicleType).ToArray();

        var list = GameConfigDataManager.Instance.Config.ModeConfigs[GameSettings.Instance.levelSettings.GameMode].LevelsConfig.ToArray();
        Array.Sort(list, (x, y) => x.Key.CompareTo(y.Key));
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].Value.VehicleType == vehicleType)
            {
                totalLevels++;
                if (levelScores[i].LevelState != LevelState.Locked && levelScores[i].StarCount > 0)
                    passedLevels++;
            }
        }

    }
    void LevelStoreDataManagerCahnged()
    {

        IAP.IAPItemID rootIAP;

        // Only a vehicle mapped to an item that is not yet bought is scanned; otherwise this just
        // refreshes.
        if (IAP.IAPStoreData.vehiclesToIAPsMap.TryGetValue(vehicleType, out rootIAP))
        {
            if (!IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(rootIAP))
            {
                LevelState levelState = LevelState.Locked;
                try
                {
                    // Levels come from the first mode in GameModeOrder, while scores are loaded
                    // for the currently selected mode and difficulty.
                    foreach (var kvp in GameConfigDataManager.Instance.Config.ModeConfigs[GameConfigDataManager.Instance.Config.GameModeOrder[0]].LevelsConfig)
                    {
                        if (kvp.Value.VehicleType == vehicleType)
                        {
                            // The last two characters of the key give the score index, so a key
                            // ending in "07" reads index 7; a one-character key is used whole.
                            string LevelNum = kvp.Key.Substring(Math.Max(0, kvp.Key.Length - 2));
                            levelState = LevelScoreDataManager.Instance.LoadModeScores(GameSettings.Instance.levelSettings.GameMode,
                                GameSettings.Instance.levelSettings.GameDifficulty, vehicleType)[int.Parse(LevelNum)].LevelState;

                            if (levelState != LevelState.Locked)
                            {
                                UnityEngine.Debug.LogError("================================ RESTORED IAP:" + rootIAP + ":");
                                // The first non-locked level for this vehicle unlocks the item
                                // locally and ends the scan.
                                IAP.StoreManager.Instance.ForceUnlockFakeIAP(rootIAP);
                                break;
                            }

                        }
                    }
                }
                catch (Exception)
                {
                    // A non-numeric suffix, a missing mode or an out-of-range index lands here;
                    // the scan stops and Refresh still runs.
                    UnityEngine.Debug.LogError("levelState not defined");
                }
            }
        }
        Refresh();
    }
    void HandleGameDifficultyChanged(GameDifficulty obj)
    {
        Refresh();
    }

    void HandleGameModeChanged(GameMode obj)
    {
        Refresh();
    }

    void HandleInAppPurchuaseSuccess(string obj)
    {
        Refresh();
    }
    void OnDestroy()
    {
        LevelScoreDataManager.Instance.ScoreReloadHandler -= LevelStoreDataManagerCahnged;
        IAP.StoreManager.Instance.InAppPurchuaseSuccess -= HandleInAppPurchuaseSuccess;
        GameSettings.Instance.levelSettings.GameDifficultyChanged -= HandleGameDifficultyChanged;
        GameSettings.Instance.levelSettings.GameModeChanged -= HandleGameModeChanged;

    }
}
