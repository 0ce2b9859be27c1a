/*
 * Builds levels from LevelData resources at Levels/{mode}/{name}. LoadLevel clears the scene's
 * level elements, instantiates one prefab copy per serialized element, and raises
 * LevelLoadingStarted and LevelLoadingFinished around that work. Prefabs under Prefabs/PerLevel/
 * are cached by path, except paths ending in /Car, which are replaced by the vehicle chosen in
 * GameSettings. ReloadVehicle and DestroyVehicle act on that car alone.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Settings;
using Performance;
using DataManagement;

namespace ParkingGame.Levels
{
public class LevelDataManager:BinaryResourcesDataManager
{
    #region Singleton
    private LevelElement vehicleElement;
    private static LevelDataManager instance;
    public static LevelDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LevelDataManager();
            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// Set by every LoadLevel(LevelData) call, even with null; ReloadVehicle reads it, so a level
    /// must be loaded first.
    /// </summary>
    public LevelData LastLoadedLevelData { get; set; }

    public static readonly string vehiclePlacementID = "/Car";
    public static readonly string elementsResourcePath = "Prefabs/PerLevel/";
    public static readonly string carFolder = "Vehicles/";
    public static readonly string levelsResourceFolder = "Levels";

    /// <summary>
    /// A path whose prefab is missing is stored as null, so later loads skip Resources.Load and
    /// only log the instance warning.
    /// </summary>
    private Dictionary<string, LevelElement> elementPrefabs = new Dictionary<string, LevelElement>();
    private List<LevelElement> currentLevelElements = new List<LevelElement>();
    private Dictionary<GameMode, string[]> levelListCache = new Dictionary<GameMode, string[]>();

    public event System.Action LevelLoadingStarted;
    public event System.Action LevelLoadingFinished;

    public LevelSettings LoadLevel(string levelName, GameMode gameMode)
    {
        return LoadLevel(levelName, gameMode, GameSettings.Instance.levelSettings.VehicleType);
    }

    public LevelSettings LoadLevel(string levelName, GameMode gameMode, VehicleType carType)
    {
        return LoadLevel(GetLevelData(levelName, gameMode));
    }

    public LevelSettings LoadLevel(LevelData levelData)
    {
        LastLoadedLevelData = levelData;

        // A null level returns before any event fires or any element is cleared.
        if (levelData == null)
        {
            return null;
        }

        OnLevelLoadingStarted();

        currentLevelElements.Clear();
        // Old elements are destroyed immediately, before the new ones are instantiated, so this
        // sweep does not reach the new level.
        LevelElementManager.Instance.ClearElements();

        UnityEngine.Resources.UnloadUnusedAssets();

        // Each key is an element path with a list of serialized elements. Each entry becomes one
        // instance, and skipped or missing ones do not stop the loop.
        foreach (var group in levelData.Elements)
        {
            foreach (LevelElementSerializable element in group.Value)
            {
                LoadLevelElement(element, group.Key);
            }
        }

        OnLevelLoadingFinished();

        return levelData.Settings;
    }

    private LevelElement LoadLevelElementInstance(string elementPath)
    {
        if (IsCarPath(elementPath))
        {
            // The car is built from current settings on every call and is not cached, for example
            // Vehicles/{type}/{difficulty}/Car, so a changed vehicle or difficulty applies at the
            // next load.
            elementPath = CreateVehiclePath(GameSettings.Instance.levelSettings.VehicleType, GameSettings.Instance.levelSettings.GameDifficulty);
            return CreateElementInstance(elementPath);
        }
        else
        {
            LevelElement instance;
            if (!elementPrefabs.TryGetValue(elementPath, out instance))
            {
                LevelElement newElement = CreateElementInstance(elementPath);
                elementPrefabs[elementPath] = newElement;
                return newElement;
            }
            else
                return instance;
        }
    }

    private LevelElement LoadLevelElement(LevelElementSerializable element, string elementPath)
    {
        // This applies only in play mode and only to elements with a MinimumPerformanceClass: the
        // element is skipped, returning null, when ClassSlowerEqual holds for that class.
        if (UnityEngine.Application.isPlaying && element.ElementParameters != null && element.ElementParameters.ContainsKey(LevelElementParameters.MinimumPerformanceClass))
        {
            DevicePerformanceClass minimumPerformanceClass = (DevicePerformanceClass)element.ElementParameters[LevelElementParameters.MinimumPerformanceClass];
            if (DevicePerformance.Instance.ClassSlowerEqual(minimumPerformanceClass))
            {
                return null;
            } 
        }

        return LoadLevelElement(element, LoadLevelElementInstance(elementPath), elementPath);   
    }


    private LevelElement LoadLevelElement(LevelElementSerializable element, LevelElement elementPrefab, string elementPath)
    {
        if (elementPrefab != null)
        {
            LevelElement instantiatedObject = UnityEngine.Object.Instantiate(elementPrefab);
            // The copy keeps the prefab's name rather than Unity's (Clone) suffix; elementPath is
            // what DestroyVehicle later tests with IsCarPath.
            instantiatedObject.name = elementPrefab.name;
            instantiatedObject.ElementSerializable = element;
            instantiatedObject.elementPath = elementPath;

            currentLevelElements.Add(instantiatedObject);

            return instantiatedObject;
        }
        else
        {
            UnityEngine.Debug.LogWarning("Element instance not found " + elementPath);
            return null;
        }
    }

    public LevelElement LoadLevelElement(string elementPath, GameDifficulty gameDifficulty, VehicleType vehicleType)
    {
        LevelElementSerializable serializable = new LevelElementSerializable();
        serializable.TransformValue = new TransformValue();
        return LoadLevelElement(serializable, elementPath);
    }

    private LevelElement CreateElementInstance(string elementPath)
    {
        UnityEngine.Object prefab = UnityEngine.Resources.Load(elementsResourcePath + elementPath);
        if (prefab != null)
        {
            return (prefab as UnityEngine.GameObject).GetComponent<LevelElement>();
        }
        else
        {
            UnityEngine.Debug.LogWarning("Element not found at " + elementPath);
            return null;
        }
    }

    public LevelElement ReloadVehicle()
    {
        // Uses only the first key ending in /Car and the first serialized element under it, with a
        // freshly loaded car prefab; returns null when the level has no car.
        foreach (string elementPath in LastLoadedLevelData.Elements.Keys)
        {
            if (IsCarPath(elementPath))
            {
                var carPath = CreateVehiclePath(GameSettings.Instance.levelSettings.VehicleType, GameSettings.Instance.levelSettings.GameDifficulty);
                return LoadLevelElement(LastLoadedLevelData.Elements[elementPath][0], CreateElementInstance(carPath), carPath);
            }
		}
        return null;
    }

    public void DestroyVehicle()
    {
        // Only the first registered element whose path ends in /Car is destroyed.
        foreach (LevelElement element in LevelElementManager.Instance.Elements)
        {
            if (IsCarPath(element.elementPath))
            {
                DestroyLevelElement(element);
                break;
            }
        }
    }

    private string CreateVehiclePath(VehicleType vehicleType, GameDifficulty gameDifficulty)
    {
        return carFolder + vehicleType.ToString() + "/" + gameDifficulty.ToString() + "/Car";
    }

    public bool IsCarPath(string elementPath)
    {
        // This is a case-sensitive suffix test, so both level paths and generated vehicle paths
        // ending in /Car match.
        return elementPath.EndsWith(vehiclePlacementID);
    }

    public void DestroyLevelElement(LevelElement element)
    {
        currentLevelElements.Remove(element);
        // The list entry goes at once, while Unity removes the GameObject at the end of the frame.
        UnityEngine.Object.Destroy(element.gameObject);
    }

    public LevelData GetLevelData(string levelName, GameMode mode)
    {
        return LoadData<LevelData>(CreateDataPath(levelName, mode));
    }

    private string CreateDataPath(string levelName, GameMode gameMode)
    {
        return levelsResourceFolder + "/" + gameMode.ToString()  + "/" + levelName;
    }

    public string[] GetLevelList(GameMode gameMode)
    {
        string[] levelList;

        if (levelListCache.TryGetValue(gameMode, out levelList) == false)
        {
            // Resources.LoadAll runs once per mode; the sorted asset names are cached for later
            // calls.
            var levels = UnityEngine.Resources.LoadAll(levelsResourceFolder + "/" + gameMode.ToString());
            levelList = levels
                       .Select(x => x.name)
                       .OrderBy(x => x).ToArray();
            levelListCache[gameMode] = levelList;
        }
        return levelList;
    }

    private void OnLevelLoadingStarted()
    {
        if (LevelLoadingStarted != null)
            LevelLoadingStarted();
    }

    private void OnLevelLoadingFinished()
    {
        if (LevelLoadingFinished != null)
            LevelLoadingFinished();
    }
}
}
