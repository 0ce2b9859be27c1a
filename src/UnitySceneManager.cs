/*
 * Static facade over one private instance that loads Unity scenes by name and raises start and
 * finish events around each load. An ordinary load replaces the open scenes, then adds the common
 * scene and the garage scene. A game load opens a scenery-specific scene and adds the base game
 * and common scenes. IsLoading rejects overlapping requests and is cleared when the finish event
 * fires. Name checks match substrings, so a scene counts as equal when its name contains the given
 * one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Settings;

public class UnitySceneManager
{
    private static readonly UnitySceneManager instance = new UnitySceneManager();

    private string _loadingSceneName = "loading";
    private string _menuSceneName = "menu";
    private string _gameSceneName = "game";
    private string _commonSceneName = "common";
    private string _garageSceneName = "garage";
    private string _emptySceneName = "empty";
    private string _lastLoadedScene;
    private bool _isLoading;

    public static event Action<string> LoadSceneStarted;
    public static event Action<string> LoadSceneFinished;

    public static string LoadingSceneName { get { return instance._loadingSceneName; } }
    public static string MenuSceneName { get { return instance._menuSceneName; } }
    public static string GameSceneName { get { return instance._gameSceneName; } }
    public static string LastLoadedScene {
        get {
            return instance._lastLoadedScene;
        }
        private set {
            instance._lastLoadedScene = value;
        }
    }

    public static bool IsLoading {
        get {
            return instance._isLoading;
        }
        private set {
            instance._isLoading = value;
        }
    }
    public static string CurrentSceneName { get { return SceneManager.GetActiveScene().name; } } 
    public string GarageSceneName { get { return instance._garageSceneName; } }

    public static void InitScenes()
    {
        instance.initScenes();
    }

    
    void initScenes()
    {
        if (IsLoading)
        {
            Debug.LogWarning("Loading already in progress");
            return;
        }

        // Started from the loading scene, nothing is added. Otherwise common is added, and garage
        // too unless the game scene is active.
        if (!CurrentSceneEquals(_loadingSceneName))
        {
            loadCommonScene();
            if (!CurrentSceneEquals(_gameSceneName)) {
                loadGarageScene();
            }
        }

        // Fires the finish event at once and clears IsLoading, which this path never sets.
        OnLoadSceneFinished(CurrentSceneName);
    }

    
    private void loadCommonScene()
    {
        // Adds common unless it is already active. Once any LoadUnityScene call has set
        // LastLoadedScene, common is added again regardless.
        if (!CurrentSceneEquals(_commonSceneName) || LastLoadedScene != null)
        {
            LoadUnitySceneAdditive(_commonSceneName);
        }
    }

    
    private void loadGarageScene()
    {
        if (!CurrentSceneEquals(_garageSceneName) || LastLoadedScene != null)
        {
            loadUnitySceneAdditive(_garageSceneName);
        }
    }

    public static void LoadUnityScene(string sceneName)
    {
        instance.loadUnityScene(sceneName);
    }

    private void loadUnityScene(string sceneName)
    {
        if (IsLoading)
        {
            Debug.LogWarning("Loading already in progress");
            return;
        }

        IsLoading = true;

        // Records the outgoing scene for PreviousSceneEquals and for the reload checks in
        // loadCommonScene and loadGarageScene.
        LastLoadedScene = CurrentSceneName;

        OnLoadSceneStarting(sceneName);

        // For game loads the empty scene is loaded first in single mode, replacing every open
        // scene.
        if (sceneName == GameSceneName) {
            SceneManager.LoadScene(_emptySceneName);
        }

        if (sceneName == GameSceneName) {
            // With SceneryName "city", for example, this becomes "game_city".
            sceneName = GameSceneName + "_" + GameSettings.Instance.levelSettings.SceneryName;
            LoadGameSceneCycle(sceneName);
        }
        else {
            SceneManager.LoadScene(sceneName);
            loadCommonScene();
            if (sceneName != GameSceneName)
            {
                loadGarageScene();
            }
            CoroutineHost.Instance.StartCoroutine(WaitForSceneAndSignal(sceneName));
        }
    }

    /// <summary>
    /// Delays the finish event, and with it the clearing of IsLoading, by one frame, since Unity
    /// completes LoadScene calls at the next frame.
    /// </summary>
    private IEnumerator WaitForSceneAndSignal(string sceneName)
    {
        yield return null; // Czekamy na następną klatkę
        OnLoadSceneFinished(sceneName);
    }

    private void LoadGameSceneCycle(string firstSceneName) {
        SceneManager.LoadScene(firstSceneName);
        LoadUnitySceneAdditive(GameSceneName);
        loadCommonScene();
        CoroutineHost.Instance.StartCoroutine(WaitForSceneAndSignal(firstSceneName));
    }

    public static void LoadUnitySceneAdditive(string sceneName)
    {
        instance.loadUnitySceneAdditive(sceneName);
    }

    private void loadUnitySceneAdditive(string sceneName)
    {
        // Adds the scene alongside those already open instead of replacing them.
        Application.LoadLevelAdditive(sceneName);
    }

    public static bool PreviousSceneEquals(string sceneName)
    {
        return instance.sceneEquals(LastLoadedScene, sceneName);
    }

    public static bool CurrentSceneEquals(string sceneName)
    {
        return instance.sceneEquals(CurrentSceneName, sceneName);
    }

    public static bool SceneEquals(string sceneNameA, string sceneNameB)
    {
        return instance.sceneEquals(sceneNameA, sceneNameB);
    }

    bool sceneEquals(string sceneNameA, string sceneNameB)
    {
        // A null or empty first name never matches. Otherwise "game_city" equals "game", but
        // "game" does not equal "game_city".
        if (!string.IsNullOrEmpty(sceneNameA))
        {
            return sceneNameA.Contains(sceneNameB);
        }

        return false;
    }

    private static void OnLoadSceneStarting(string sceneName)
    {
        if (LoadSceneStarted != null)
        {
            LoadSceneStarted(sceneName);
        }
    }

    /// <summary>
    /// IsLoading is cleared before listeners run, so a listener may start another load.
    /// </summary>
    private static void OnLoadSceneFinished(string sceneName)
    {
        IsLoading = false;

        if (LoadSceneFinished != null)
        {
            LoadSceneFinished(sceneName);
        }
    }
}
