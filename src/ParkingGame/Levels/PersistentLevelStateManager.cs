/*
 * Keeps per-object state for the current level across sessions, keyed by each object's ElementGUID
 * and stored in one file per level name and game mode. State is read when GameManager initializes
 * or when the first object registers. It is handed to each object on RegisterClient and updated in
 * memory from StateChanged events. It is written to disk only when the game finishes, restarts, or
 * the pause menu opens in the game scene.
 */
using Polenter.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Levels;

namespace ParkingGame.Levels
{
public class PersistentLevelStateManager
{
    private static PersistentLevelStateManager instance;
    public static PersistentLevelStateManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PersistentLevelStateManager();
            }

            return instance;
        }
    }

    public List<IPersistentLevelObject> PersistentObjects { get; private set; }

    private PersistentLevelState ObjectsLevelState { get; set; }

    private readonly string levelStatePath = "LevelState/";
    private readonly string fileExtension = ".txt";

    private PersistentLevelStateManager()
    {
        PersistentObjects = new List<IPersistentLevelObject>();
        // The check runs before subscribing, so an existing GameManager gets the same handling
        // right away instead of waiting for InstanceInit.
        bool gameManagerReady = GameManager.Instance != null;
        GameManager.InstanceInit += HandleInstanceInit;
        if (gameManagerReady)
        {
            HandleInstanceInit();
        }
        MenuManager.Instance.MenuOpened += HandleMenuOpened;
    }

    private void HandleMenuOpened(MenuWindow menu)
    {
        if (menu.name == "PauseMenu" &&  UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
        {
            SaveCurrentLevelPickupState();
        }
    }

    private void HandleInstanceInit()
    {
        // Each call replaces ObjectsLevelState with a fresh read from disk for the level in
        // GameSettings, dropping unsaved in-memory changes.
        ObjectsLevelState = LoadCurrentLevelPickupState();
        GameManager.Instance.GameFinished += HandleGameFinished;
        GameManager.Instance.GameRestart += HandleGameRestart;
    }

    private void HandleGameRestart()
    {
        SaveCurrentLevelPickupState();
    }

    private void HandleGameFinished()
    {
        SaveCurrentLevelPickupState();
    }

    public object GetObjectState(string persistentObjectGUID)
    {
        return ObjectsLevelState.ObjectsState.Where(x => x.ObjectGUID == persistentObjectGUID).FirstOrDefault().ObjectState;
    }

    public void RegisterClient(IPersistentLevelObject persistentObject)
    {
        PersistentObjects.Add(persistentObject);

        // Loaded again for the current level on each GameManager start; loaded here when no
        // GameManager has started yet.
        if (ObjectsLevelState == null)
        {
            ObjectsLevelState = LoadCurrentLevelPickupState();
        }

        var objectState = ObjectsLevelState.ObjectsState.Where(x => x.ObjectGUID == persistentObject.ElementGUID).FirstOrDefault();

        // An object with no stored entry gets one with null state, so it receives null and its
        // later StateChanged events find the entry.
        if (objectState == null)
        {
            objectState = new PersistentObjectState()
            {
                ObjectGUID = persistentObject.ElementGUID,
                ObjectState = null,
            };
            ObjectsLevelState.ObjectsState.Add(objectState);
        }

        persistentObject.SetObjectState(objectState.ObjectState);
        persistentObject.StateChanged += HandleStateChange;
    }

    public void RemoveClient(IPersistentLevelObject persistentObject)
    {
        PersistentObjects.Remove(persistentObject);
        persistentObject.StateChanged -= HandleStateChange;
    }

    private void HandleStateChange(IPersistentLevelObject persistentObject, object state)
    {
        var objectState = ObjectsLevelState.ObjectsState.Where(x => x.ObjectGUID == persistentObject.ElementGUID).FirstOrDefault();
        // Only the in-memory entry changes; nothing reaches disk until SaveCurrentLevelPickupState
        // runs.
        objectState.ObjectState = state;
    }

    private PersistentLevelState LoadCurrentLevelPickupState()
    {
        return LoadLevelState(Settings.GameSettings.Instance.levelSettings.LevelName, Settings.GameSettings.Instance.levelSettings.GameMode);
    }

    private void SaveCurrentLevelPickupState()
    {
        SaveLevelState(ObjectsLevelState, Settings.GameSettings.Instance.levelSettings.LevelName, Settings.GameSettings.Instance.levelSettings.GameMode);
    }

    private PersistentLevelState LoadLevelState(string levelName, GameMode gameMode)
    {
        // The LevelState directory is created here. SaveLevelState does not create it, so saving
        // relies on a load having run first.
        CreatePathIfNotExists();
        string path = CreateLevelStateFilePath(levelName, gameMode);

        PersistentLevelState state = null;

        if (File.Exists(path))
        {
            byte[] bytes = File.ReadAllBytes(path);
            state = Serializer.Deserialize<PersistentLevelState>(bytes);
        }

        // A missing file or a deserialized null yields an empty state with an empty list, so
        // callers can add entries without null checks.
        if (state == null)
        {
            state = new PersistentLevelState();
            state.ObjectsState = new List<PersistentObjectState>();
        }

        return state;
    }

    private void SaveLevelState(PersistentLevelState state, string levelName, GameMode gameMode)
    {
        byte[] bytes = Serializer.Serialize(state);
        File.WriteAllBytes(CreateLevelStateFilePath(levelName, gameMode), bytes);
    }

    private void CreatePathIfNotExists()
    {
        IOUtils.CreateDirectoryInDataPath(levelStatePath);
    }

    private string CreateLevelStateFilePath(string levelName, GameMode gameMode)
    {
        // For example, level Level3 in mode {mode} gives DataPath + LevelState/Level3_{mode}.txt.
        return IOUtils.DataPath + levelStatePath + levelName + "_" + gameMode + fileExtension;
    }
}
}
