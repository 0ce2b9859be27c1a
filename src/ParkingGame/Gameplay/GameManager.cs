/*
 * Runs one parking level from start to finish as the scene's singleton. LoadLevel starts a chain
 * of coroutines that loads scenery, the level and the vehicle, then resets the timer and score
 * state and waits for the player before the state becomes Playing. Update advances the clock and
 * starts a continue check when a countdown runs out. Crashes and timeouts go through
 * CrashHandling, whose one-shot callbacks either resume play or start the end-game animation. When
 * that animation finishes, an optional story dialog plays, then the end screen, which saves
 * scores. Pausing and the timed bullet-time recovery both work by saving and restoring
 * Time.timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ParkingGame.Cameras;
using ParkingGame.GameConfiguration;
using Garage;
using ParkingGame.Levels;
using Performance;
using ParkingGame.Scoring;
using ParkingGame.Story;
using ParkingGame.VehicleSettings;

namespace ParkingGame.Gameplay
{
    public class GameManager : MonoBehaviour
    {
        #region Public members

        /// <summary>
        /// Each event is raised only through its matching private On method further down, and only
        /// when it has subscribers.
        /// </summary>
        public event Action LevelDataReloaded;
        public event Action LevelLoaded;
        public event Action VehicleLoaded;
        public event Action LevelPreload;
        public event Action GameRestart;
        public event Action GameStarted;
        public event Action EndGameAnimationStarted;
        public event Action GameFinished;
        public event Action<GameState> GameStateChanged;
        public event Action<float> TimePenaltyApplied;
        /// <summary>
        /// Static, so it can be subscribed to before any instance exists; it fires once, when the
        /// singleton is first bound, either by the Instance getter or by Awake.
        /// </summary>
        public static event Action InstanceInit;
        public event Action TimeUp;

        /// <summary>
        /// Set by ShowEndScreen on the first successful finish and never cleared here, so the end
        /// story plays at most once per manager.
        /// </summary>
        private bool wasFinished = false;

        private bool outOfTimeIAPState;

        /// <summary>
        /// Binds the singleton lazily, so a caller that runs before Awake still gets an initialized
        /// manager; Awake then sees instance already set and skips its own setup. Returns null when
        /// the scene has no GameManager.
        /// </summary>
        public static GameManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(GameManager)) as GameManager;

                    if (instance != null)
                    {
                        instance.InitSceneComponents();
                        OnInstanceInit();
                    }
                }

                return instance;
            }
        }

        public GameObject DoubleCoinsBtn;
        public GameObject reviveBtn;

        /// <summary>
        /// Shows the revive and double-coins buttons only while the ad SDK's video flag is true;
        /// otherwise both are hidden. Start calls it once.
        /// </summary>
        public void EnableBtn()
        {
            if (ASCSDKInterface.Instance.GetVideoFlag())
            {
                reviveBtn.SetActive(true);
                DoubleCoinsBtn.SetActive(true);
            }
            else
            {
                reviveBtn.SetActive(false);
                DoubleCoinsBtn.SetActive(false);
            }
        }
        #endregion

        #region Properties

        public Vehicle Vehicle { get; private set; }

        public Trailer Trailer { get; private set; }

        public Trailer[] Trailers { get; private set; }

        public VehicleSize VehicleSize { get; private set; }

        public GameFinishMonitor FinishMonitor { get; private set; }

        public EndGameAnimation EndGameAnimation { get; private set; }

        public List<LevelScoreData> CurrentModeScoreData { get; private set; }

        public LevelSettings CurrentLevelSettings { get; private set; }

        public int LevelIndex { get; private set; }

        public IScore Score { get; private set; }

        public bool IsLevelLoaded { get; private set; }

        public bool IsLoadingLevel { get; private set; }

        public bool IsGameStarted { get; private set; }

        public GameResult GameResult { get; private set; }

        public bool NextWasUnlocked { get; private set; }

        public bool NextUnlocked { get; private set; }

        /// <summary>
        /// Publicly settable, unlike the other timing values; TimeLeft reads it on every access.
        /// </summary>
        public float ElapsedTime { get; set; }

        public bool IsInfiniteTime { get; private set; }

        public float BestTime { get; private set; }

        public float BestTimeDefault { get; private set; }

        public float TimeLimit { get; private set; }

        public float TimeLimitDefault { get; private set; }

        /// <summary>
        /// Accumulated by ApplyTimePenalty and subtracted from the remaining time rather than from
        /// TimeLimit.
        /// </summary>
        public float PenaltyTime { get; private set; }

        /// <summary>
        /// Assigning the current value again does nothing, so GameStateChanged fires only on a real
        /// change.
        /// </summary>
        public GameState GameState
        {
            get
            {
                return gameState;
            }
            private set
            {
                if (gameState == value)
                {
                    return;
                }

                gameState = value;

                OnGameStateChanged(value);
            }
        }

        /// <summary>
        /// Reading this property has a side effect: each read while no time remains raises TimeUp,
        /// and Update reads it every frame. Example: TimeLimit 60, ElapsedTime 50, PenaltyTime 15
        /// gives 60 - 65 = -5, so TimeUp is raised and 0 is returned.
        /// </summary>
        public float TimeLeft
        {
            get
            {
                if (TimeLimit - (ElapsedTime + PenaltyTime) <= 0f)
                {
                    OnTimeUp();
                }
                return Mathf.Max(0f, TimeLimit - (ElapsedTime + PenaltyTime));
            }
        }

        /// <summary>
        /// UpauseBulletTimeRoutine sets timeScale to 0 at its start, so bulletTimeActive is checked
        /// to keep bullet time from reading as a pause.
        /// </summary>
        public bool IsPaused { get { return Time.timeScale == 0f && !bulletTimeActive; } }

        /// <summary>
        /// Returns null when LevelIndex is -1 (the level name was not in the mode's list) or past
        /// the end of the score list.
        /// </summary>
        public LevelScoreData CurrentScoreData
        {
            get
            {
                if (LevelIndex >= 0 && CurrentModeScoreData.Count > LevelIndex)
                {
                    return CurrentModeScoreData[LevelIndex];
                }

                return null;
            }
        }

        #endregion
        #region Level loading, reseting

        /// <summary>
        /// LevelIndex is the position of the configured level name in the mode's level list, or -1
        /// when it is absent. The score list is then loaded for the same mode, difficulty and
        /// vehicle, so that LevelIndex also indexes it.
        /// </summary>
        public void ReloadCurrentLevelsData()
        {
            string[] levelList = LevelDataManager.Instance.GetLevelList(Settings.GameSettings.Instance.levelSettings.GameMode);

            LevelIndex = Array.IndexOf(levelList, Settings.GameSettings.Instance.levelSettings.LevelName);

            CurrentModeScoreData = LevelScoreDataManager.Instance.LoadModeScores(Settings.GameSettings.Instance.levelSettings.GameMode, Settings.GameSettings.Instance.levelSettings.GameDifficulty, Settings.GameSettings.Instance.levelSettings.VehicleType);

            UnlockNextLevelCheck();

            OnLevelDataReloaded();
        }

        public void LoadLevel()
        {
            LoadLevel(Settings.GameSettings.Instance.levelSettings.LevelName, Settings.GameSettings.Instance.levelSettings.SceneryName, Settings.GameSettings.Instance.levelSettings.GameMode, Settings.GameSettings.Instance.levelSettings.GameDifficulty, Settings.GameSettings.Instance.levelSettings.VehicleType);
        }

        /// <summary>
        /// IsLoadingLevel stays true until SignalLoadingFinished, so a second call during a load
        /// only logs a warning. timeScale is forced to 1 and saved, so that a paused or slowed
        /// previous run doesn't carry over into the load.
        /// </summary>
        private void LoadLevel(string levelName, string sceneryName, GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType)
        {
            if (!IsLoadingLevel)
            {
                isFirstStart = true;
                Time.timeScale = 1f;

                lastTimeScale = Time.timeScale;
                ReloadCurrentLevelsData();

                GameState = GameState.LoadingLevel;
                Debug.Log("Load level " + levelName + " Mode:" + gameMode + " Difficulty" + gameDifficulty + " Vehicle:" + vehicleType);
                Settings.GameSettings.Instance.loadedLevelSettings.GameDifficulty = gameDifficulty;
                Settings.GameSettings.Instance.loadedLevelSettings.GameMode = gameMode;
                Settings.GameSettings.Instance.loadedLevelSettings.LevelName = levelName;
                Settings.GameSettings.Instance.loadedLevelSettings.VehicleType = vehicleType;
                // LevelDataManager.LoadLevel expects the vehicle type to be set.
                GarageConfigDataManager.Instance.Config.CurrentVehicleType = vehicleType;

                IsLoadingLevel = true;
                StartCoroutine(LoadingSequence(levelName, sceneryName, gameMode, gameDifficulty, vehicleType));
            }
            else
            {
                Debug.LogWarning("Loading of level already in progress. Wait for it to finish to load again");
            }
        }

        /// <summary>
        /// The order matters: level data must be loaded before ResetStateParams reads
        /// LastLoadedLevelData, and the vehicle must exist before OnVehicleLoaded looks it up. The
        /// frame waits give newly spawned objects time to run their startup code.
        /// </summary>
        private IEnumerator LoadingSequence(string levelName, string sceneryName, GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType)
        {
            OnLevelPreload();

            // Load the scenery only first time or if the scenery is different. Lazy loading.
            if (string.IsNullOrEmpty(UnitySceneManager.LastLoadedScene) || lastLoadedScenery != sceneryName)
            {
                yield return 0;
                SceneryDataManager.Instance.LoadScenery(sceneryName);
                lastLoadedScenery = sceneryName;
            }

            yield return StartCoroutine(Util.WaitForFrames(3));

            LevelDataManager.Instance.LoadLevel(levelName, gameMode, vehicleType);

            VehicleSettingsManager.Instance.LoadVehicleSettings(gameDifficulty, vehicleType);

            // The finish monitor is looked up only once and kept. Later loads reuse it, so
            // HandleFinishGame is subscribed a single time.
            if (FinishMonitor == null)
            {
                FinishMonitor = FindObjectOfType(typeof(GameFinishMonitor)) as GameFinishMonitor;
                if (FinishMonitor != null)
                {
                    FinishMonitor.FinishGame += HandleFinishGame;
                }
            }

            ResetStateParams();

            yield return StartCoroutine(Util.WaitForFrames(3));

            OnVehicleLoaded();

            // Started by name, like the other coroutines here, which lets StopCoroutine(string)
            // stop them.
            StartCoroutine("WaitForAwakesAndSignalLevelLoaded");
        }

        /// <summary>
        /// Unlike LoadLevel, this leaves IsLoadingLevel and GameState untouched. LevelIndex is
        /// looked up in the list for the currently configured mode.
        /// </summary>
        public void LoadLevelWWW(string levelName, Action<string> downloadCallback)
        {
            string[] levelList = LevelDataManager.Instance.GetLevelList(Settings.GameSettings.Instance.levelSettings.GameMode);

            LevelIndex = Array.IndexOf(levelList, levelName);

            Settings.GameSettings.Instance.levelSettings.LevelName = levelName;

            OnLevelPreload();
            IsLevelLoaded = false;
            StartCoroutine(LoadLevelFromWWW(levelName, downloadCallback));
        }

        /// <summary>
        /// The request URL is levelURL + levelName + ".txt". On a network error the callback gets
        /// the error text, and on a deserialization failure it gets "Serialization error". On
        /// success it runs twice: first with the downloaded text, then with null once
        /// LevelDataManager has loaded the data.
        /// </summary>
        private IEnumerator LoadLevelFromWWW(string levelName, Action<string> downloadCallback)
        {
            Debug.Log("START REQUEST:" + levelURL + levelName + ".txt");
            WWW dataRequest = new WWW(levelURL + levelName + ".txt");

            yield return dataRequest;

            if (string.IsNullOrEmpty(dataRequest.error))
            {
                LevelData levelData = Serializer.Deserialize<LevelData>(dataRequest.bytes);

                if (levelData == null)
                {
                    downloadCallback("Serialization error");
                    yield break;
                }

                downloadCallback(dataRequest.text);

                if (levelData != null)
                {
                    LevelDataManager.Instance.LoadLevel(levelData);
                    downloadCallback(null);
                }

                ResetStateParams();

                yield return StartCoroutine(Util.WaitForFrames(3));

                OnVehicleLoaded();

                StartCoroutine("WaitForAwakesAndSignalLevelLoaded");
            }
            else
            {
                downloadCallback(dataRequest.error);
            }
        }

        /// <summary>
        /// Reuses the loaded level instead of reloading it. The vehicle is destroyed here, and
        /// WaitAndResetElements rebuilds it. If no level data was loaded, nothing is reset and an
        /// error is logged.
        /// </summary>
        public void RestartLevel()
        {
            OnGameRestart();

            GameState = GameState.RestartingLevel;

            if (EndGameAnimation != null && EndGameAnimation.IsPlaying)
            {
                EndGameAnimation.Stop();
            }

            if (LevelDataManager.Instance.LastLoadedLevelData != null)
            {
                LevelDataManager.Instance.DestroyVehicle();
                StartCoroutine("WaitAndResetElements");
            }
            else
            {
                Debug.LogError("Cannot restart. Level was not loaded");
            }
        }

        /// <summary>
        /// The level's stored settings pass through the difficulty modifier, so timing values such
        /// as TargetTime already reflect the current difficulty.
        /// </summary>
        private LevelSettings SetLevelSettings(LevelData levelData)
        {
            return LevelSettingsModifierManager.Instance.ModifySettings(levelData.Settings, Settings.GameSettings.Instance.levelSettings.GameDifficulty);
        }

        /// <summary>
        /// Restores every level element to its default transform and state with colliders
        /// re-enabled, then resets the scenery elements' state. OnVehicleLoaded runs only when
        /// ReloadVehicle returns a vehicle. isFirstStart is normally false here, so no shaders are
        /// set and no start story plays.
        /// </summary>
        private IEnumerator WaitAndResetElements()
        {
            ResetStateParams();

            yield return StartCoroutine(Util.WaitForFrames(3));

            foreach (var element in LevelElementManager.Instance.Elements)
            {
                element.SetCollidersState(true);
                element.ResetTransformToDefault();
                element.ResetObjectState();
            }

            // Get all the scenery elements
            NestedLevelElement[] sceneryElements = SceneryDataManager.Instance.GetAllElements();
            // Reset all the scenery elements
            foreach (NestedLevelElement element in sceneryElements)
            {
                // Reset object state so all elements are instantiated and running
                element.ResetObjectState();
            }

            yield return StartCoroutine(Util.WaitForFrames(3));

            if (LevelDataManager.Instance.ReloadVehicle() != null)
            {
                OnVehicleLoaded();
            }

            StartCoroutine("WaitForAwakesAndSignalLevelLoaded");
        }

        #endregion

        #region Loading

        /// <summary>
        /// On the first start, shaders are applied after a short wait and before the level counts
        /// as loaded. lastTimeScale is set to 1 before PauseLevel(false), so unpausing always
        /// restores normal speed.
        /// </summary>
        private IEnumerator WaitForAwakesAndSignalLevelLoaded()
        {
            // Shaders are set on the first start before the level is signalled as loaded.
            if (isFirstStart)
            {
                yield return StartCoroutine(Util.WaitForFrames(2));
                DevicePerformance.Instance.SetShaders();
            }

            yield return StartCoroutine(Util.WaitForFrames(3));
            lastTimeScale = 1f;
            PauseLevel(false);
            MenuManager.Instance.CloseMenu("Loading");

            // When a start story exists, finishing the load is deferred until its dialog ends (see
            // HandleStartDialogFinished).
            if (isFirstStart)
            {
                isFirstStart = false;

                if (StoryManager.Instance != null && StoryManager.Instance.HasStartStory)
                {
                    StoryManager.Instance.DialogFinished += HandleStartDialogFinished;

                    StoryManager.Instance.PlayDialog(StoryManager.DialogType.Start);
                }
                else
                {
                    SignalLoadingFinished();
                }
            }
            else
            {
                SignalLoadingFinished();
            }
        }

        /// <summary>
        /// IsLoadingLevel is cleared before LevelLoaded fires, so a listener may call LoadLevel
        /// again. StartWaitingForPlayer needs Vehicle, which OnVehicleLoaded set earlier.
        /// </summary>
        private void SignalLoadingFinished()
        {
            GameState = GameState.WaitingForPlayer;

            IsLoadingLevel = false;

            OnLevelLoaded();

            StartWaitingForPlayer();

        }

        /// <summary>
        /// Unsubscribes first, so the handler runs once per start dialog.
        /// </summary>
        private void HandleStartDialogFinished()
        {
            StoryManager.Instance.DialogFinished -= HandleStartDialogFinished;
            SignalLoadingFinished();
        }

        #endregion

        #region Game logic 
        /// <summary>
        /// Starts play directly, skipping the wait-for-input coroutines, which end in the same
        /// three steps.
        /// </summary>
        public void StartGame()
        {
            GameState = GameState.Playing;

            IsGameStarted = true;

            OnGameStarted();
        }

        /// <summary>
        /// A vehicle that can already drive waits for throttle or brake input; one that can't yet
        /// drive starts play as soon as it can, without input.
        /// </summary>
        private void StartWaitingForPlayer()
        {
            if (Vehicle.CanDrive)
            {
                StartCoroutine("WaitForThrottle");
            }
            else
            {
                StartCoroutine("WaitForThrottleDelayedStart");
            }
        }

        /// <summary>
        /// A remote pref of 0 means the help menu has not been shown. The level stays paused until
        /// HandleMenuClosed sees the window named "Help" close.
        /// </summary>
        private void OpenHelpFirstTime()
        {
            if (PluginAgents.RemotePrefsAgent.GetInt(PrefNamesInt.WasHelpOpened.ToString()) == 0)
            {
                MenuManager.Instance.MenuClosed += HandleMenuClosed;
                MenuManager.Instance.OpenMenu("Help");
                PauseLevel(true);
                PluginAgents.RemotePrefsAgent.SetInt(PrefNamesInt.WasHelpOpened.ToString(), 1);
            }
        }

        private void HandleMenuClosed(MenuWindow menu)
        {
            if (menu.name == "Help")
            {
                MenuManager.Instance.MenuClosed -= HandleMenuClosed;
                PauseLevel(false);
            }
        }

        /// <summary>
        /// Yields one frame first, so input from the frame that finished loading is not counted.
        /// Play starts once throttle or brakes are nonzero and the vehicle can drive.
        /// </summary>
        private IEnumerator WaitForThrottle()
        {
            yield return null;
            while ((PlayerInput.Instance.Throttle == 0f && PlayerInput.Instance.Brakes == 0f) || !Vehicle.CanDrive)
            {
                yield return null;
            }

            GameState = GameState.Playing;
            IsGameStarted = true;
            OnGameStarted();
        }

        private IEnumerator WaitForThrottleDelayedStart()
        {
            while (!Vehicle.CanDrive)
            {
                yield return null;
            }

            GameState = GameState.Playing;
            IsGameStarted = true;
            OnGameStarted();
        }

        /// <summary>
        /// Uses scaled deltaTime, so the clock stops while timeScale is 0 and slows during bullet
        /// time.
        /// </summary>
        private void CalculateGameTime()
        {
            ElapsedTime += Time.deltaTime;
        }

        /// <summary>
        /// Ignored on infinite-time levels. The penalty is added to PenaltyTime, which lowers
        /// TimeLeft without changing TimeLimit; a negative value would give time back.
        /// </summary>
        public void ApplyTimePenalty(float penalty)
        {
            if (IsInfiniteTime)
            {
                return;
            }

            PenaltyTime += penalty;

            OnTimePenaltyApplied(penalty);
        }

        /// <summary>
        /// Raises no event, unlike ApplyTimePenalty.
        /// </summary>
        public void IncreaseTimeLimit(float value)
        {
            TimeLimit += value;
        }

        /// <summary>
        /// One-shot handler for the timeout continue check that Update starts. On cancel the state
        /// stays CheckingContinue. Otherwise, if time is still at zero, play resumes; timePenalty
        /// is 0, so TimeLimit is unchanged.
        /// </summary>
        private void HandleShouldGameEndContinue(CrashHandling.CrashHandlingResult result)
        {
            CrashHandling.Instance.ShouldGameEnd -= HandleShouldGameEndContinue;

            switch (result)
            {
                case CrashHandling.CrashHandlingResult.CrashHandlingCanceled:
                    break;
                case CrashHandling.CrashHandlingResult.EndGame:
                    PlayEndGameAnimation(GameResult.Failed);
                    break;
                default:
                    if (TimeLeft == 0)
                    {
                        Debug.Log("SHOULD GAME END TIME " + result);
                        float timePenalty = 0f;
                        GameState = GameState.Playing;
                        TimeLimit += timePenalty;
                    }
                    break;
            }
        }

        /// <summary>
        /// One-shot handler for crash checks. On continue in countdown mode, the remaining time is
        /// topped up to at least the remote bonus (default 10 seconds). Example: TimeLeft 4 and
        /// bonus 10 give TimeLimit += 6, so TimeLeft becomes 10; with TimeLeft 15 nothing is added.
        /// </summary>
        private void HandleShouldGameEndCrash(CrashHandling.CrashHandlingResult result)
        {
            CrashHandling.Instance.ShouldGameEnd -= HandleShouldGameEndCrash;

            switch (result)
            {
                case CrashHandling.CrashHandlingResult.CrashHandlingCanceled:
                    break;
                case CrashHandling.CrashHandlingResult.EndGame:
                    PlayEndGameAnimation(GameResult.Failed);
                    break;
                default:
                    if (timeFlow == TimeFlow.Decrease)
                    {
                        float addedInSeconds = PluginManagerUtil.GetRemoteParameterFloat(RemoteParamName.CRASH_CONTINUE_TIME_BONUS, 10f);
                        if (TimeLeft < addedInSeconds)
                        {
                            TimeLimit += addedInSeconds - TimeLeft;
                        }
                    }
                    GameState = GameState.Playing;
                    break;
            }

        }

        /// <summary>
        /// Subscribed in OnVehicleLoaded. The state check stops repeated collisions from opening
        /// more than one crash check.
        /// </summary>
        private void HandleVehicleCollision(Collision collision)
        {
            Debug.Log("hudvehiclecollsion");

            if (GameState != GameState.CheckingContinue)
            {
                GameState = GameState.CheckingContinue;
                CallCrashHandling();
            }
        }

        /// <summary>
        /// Unsubscribes itself, so the look-from animation starts once per look-at animation.
        /// </summary>
        private void HandleLookAtAnimationFinished()
        {
            CameraSettingsManager.Instance.CarCamera.LookAtAnimationFinished -= HandleLookAtAnimationFinished;
            CameraSettingsManager.Instance.CarCamera.StartLookFromAnimation();
        }

        /// <summary>
        /// Always uses the RegularCrash context and has no state guard, so the caller must already
        /// have set CheckingContinue.
        /// </summary>
        private void CallCrashHandling()
        {
            Debug.Log("callcrashHanding");
            CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEndCrash;
            CrashHandling.Instance.HandleCrash(CrashHandling.CrashContext.RegularCrash);
        }

        /// <summary>
        /// Public entry with its own guard: the crash check starts only when no check is already
        /// running, and its result goes to HandleShouldGameEndCrash.
        /// </summary>
        public void CallCrashHandling(CrashHandling.CrashContext context)
        {
            if (GameState != GameState.CheckingContinue)
            {
                Debug.Log("0000000000000000000");
                GameState = GameState.CheckingContinue;

                CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEndCrash;
                CrashHandling.Instance.HandleCrash(context);
            }
        }

        public void PlayEndGameAnimation()
        {
            PlayEndGameAnimation(GameResult.Finished);
        }

        /// <summary>
        /// Points are calculated only for a finished run. IsGameStarted is cleared, but Update
        /// keeps the clock running while the state is EndGameAnimation. EndGameAnimation comes from
        /// InitSceneComponents, and its AnimationFinished event leads to LevelFinished.
        /// </summary>
        public void PlayEndGameAnimation(GameResult result)
        {
            GameResult = result;
            GameState = GameState.EndGameAnimation;
            IsGameStarted = false;

            if (result == GameResult.Finished)
            {
                Score.CalculatePoints();
            }
            EndGameAnimation.Play();

            OnEndGameAnimationStarted();
        }

        /// <summary>
        /// Three outcomes. The end story plays on the first successful finish. A failed run in a
        /// level that has a StoryLevelElement plays the failed animation. Every other case goes
        /// straight to the end screen. Both dialog paths reach the end screen through
        /// HandleDialogFinished.
        /// </summary>
        public void LevelFinished()
        {
            if (StoryManager.Instance != null && StoryManager.Instance.HasEndStory && GameResult == GameResult.Finished && !wasFinished)
            {
                ShowStory();
            }
            else if (StoryManager.Instance != null && (FindObjectOfType(typeof(StoryLevelElement)) as StoryLevelElement) != null && GameResult == GameResult.Failed)
            {
                StoryManager.Instance.DialogFinished += HandleDialogFinished;
                StoryManager.Instance.PlayLvlFailedAnimation();
            }
            else
            {
                ShowEndScreen();
            }
        }

        public void StartCrashHandlingProcess(CrashHandling.CrashContext crashContext)
        {
            StartCrashHandlingProcess(crashContext, 0f);
        }

        /// <summary>
        /// Crash handling is offered only for cruel or regular crashes, or when a state recording
        /// exists; any other context fails the level at once. The delay is passed through to
        /// HandleCrash.
        /// </summary>
        public void StartCrashHandlingProcess(CrashHandling.CrashContext crashContext, float crashHandlingDelay)
        {
            if (GameState != GameState.CheckingContinue)
            {
                GameState = GameState.CheckingContinue;

                if (crashContext == CrashHandling.CrashContext.CruelCrash || crashContext == CrashHandling.CrashContext.RegularCrash || (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled && GameStateRecorder.Instance.HasRecording))
                {
                    Debug.Log("2222222222222222222222222222222222");
                    CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEnd;
                    CrashHandling.Instance.HandleCrash(crashContext, crashHandlingDelay);
                }
                else
                {
                    GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
                }
            }
        }

        /// <summary>
        /// Unlike HandleShouldGameEndCrash, continuing here resumes play without adding time.
        /// </summary>
        private void HandleShouldGameEnd(CrashHandling.CrashHandlingResult result)
        {
            CrashHandling.Instance.ShouldGameEnd -= HandleShouldGameEnd;

            switch (result)
            {
                case CrashHandling.CrashHandlingResult.CrashHandlingCanceled:
                    break;
                case CrashHandling.CrashHandlingResult.EndGame:
                    GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
                    break;
                default:
                    GameState = GameState.Playing;
                    break;
            }
        }

        private void ShowStory()
        {
            StoryManager.Instance.DialogFinished += HandleDialogFinished;
            StoryManager.Instance.PlayDialog(StoryManager.DialogType.End);
        }

        private void HandleDialogFinished()
        {
            StoryManager.Instance.DialogFinished -= HandleDialogFinished;
            ShowEndScreen();
        }
        /// <summary>
        /// Scores are saved only in single-player. They are saved before GameFinished fires, so
        /// listeners see the Score flags and NextUnlocked already updated. The vehicle is destroyed
        /// last.
        /// </summary>
        private void ShowEndScreen()
        {
            if (!wasFinished && GameResult == GameResult.Finished)
            {
                wasFinished = true;
            }


            if (Settings.GameSettings.Instance.levelSettings.GameplayType == GameplayType.SinglePlayer)
            {
                SaveLevelScore();
            }

            GameState = GameState.EndGameScreen;

            OnGameFinished();

            LevelDataManager.Instance.DestroyVehicle();
        }

        private void HandleFinishGame()
        {
            PlayEndGameAnimation();
        }

        private void HandleEndGameAnimationFinished()
        {
            LevelFinished();
        }

        #endregion

        #region Pause

        /// <summary>
        /// Pauses gameplay and audio together. Passing false restores the saved time scale.
        /// </summary>
        public void PauseLevel(bool pauseValue)
        {
            PauseLevel(pauseValue, pauseValue);
        }

        public void PauseLevel(bool pauseGameplay, bool pauseAudio)
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.Pause = pauseAudio;
            }

            PauseGamePlay(pauseGameplay);
        }

        /// <summary>
        /// Pauses gameplay like PauseLevel(true), but calls the audio manager's immediate pause
        /// instead of setting its Pause flag.
        /// </summary>
        public void PauseLevelImmediate()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PauseImmediate();
            }

            PauseGamePlay(true);
        }

        /// <summary>
        /// Pausing first cancels bullet time and restores lastTimeScale, so the value saved next is
        /// the real speed and not a partly eased one. The scale is saved only when it is not
        /// already 0, so pausing twice doesn't overwrite it with 0. Example: bullet time at 0.4
        /// with lastTimeScale 1 gives timeScale 1, saved as 1, then set to 0.
        /// </summary>
        private void PauseGamePlay(bool pauseGameplay)
        {
            if (pauseGameplay)
            {
                if (bulletTimeActive)
                {
                    StopCoroutine("UpauseBulletTimeRoutine");
                    Time.timeScale = lastTimeScale;
                    bulletTimeActive = false;
                }

                if (Time.timeScale != 0f)
                {
                    lastTimeScale = Time.timeScale;
                    Time.timeScale = 0f;
                }
            }
            else
            {
                Time.timeScale = lastTimeScale;
            }
        }


        /// <summary>
        /// Restores gameplay and audio, then lets the routine ease the time scale back up over
        /// bulletTimeDuration seconds.
        /// </summary>
        public void UnpauseBulletTime()
        {
            PauseLevel(false, false);
            bulletTimeActive = true;
            StartCoroutine("UpauseBulletTimeRoutine");
        }

        /// <summary>
        /// Measures elapsed time with realtimeSinceStartup, because scaled time barely advances
        /// while timeScale is near 0. The loop ends after bulletTimeDuration real seconds, or
        /// earlier when PauseGamePlay clears bulletTimeActive. The eased value is clamped to 0..1.
        /// </summary>
        private IEnumerator UpauseBulletTimeRoutine()
        {
            float bulletTimeStart = Time.realtimeSinceStartup;
            float elapsed = 0f;

            Time.timeScale = 0f;

            while (elapsed < bulletTimeDuration && bulletTimeActive)
            {
                Time.timeScale = Mathf.Clamp01(Equations.ChangeFloat(elapsed, 0.1f, lastTimeScale, bulletTimeDuration, Ease.EaseInCirc));
                yield return null;
                elapsed = Time.realtimeSinceStartup - bulletTimeStart;
            }

            Time.timeScale = lastTimeScale;
            bulletTimeActive = false;
        }

        #endregion

        #region Private param reset

        /// <summary>
        /// Derives the timing from the level's TargetTime, where a negative value means infinite
        /// time. The remote multiplier overrides the configured one. Example: TargetTime 42 with
        /// multiplier 1.5 gives BestTime 42 and TimeLimit ceil(63) = 63; TargetTime -30 gives
        /// IsInfiniteTime true and BestTime 30. If settings are null, the timing values keep those
        /// of the previous run.
        /// </summary>
        private void ResetStateParams()
        {
            CurrentLevelSettings = SetLevelSettings(LevelDataManager.Instance.LastLoadedLevelData);

            if (CurrentLevelSettings != null)
            {
                float timeLimitMultiplier = PluginManagerUtil.GetRemoteParameterFloat(RemoteParamName.GAME_CONFIG_TIME_LIMIT_MULTIPLAYER, GameConfigDataManager.Instance.Config.TimeSettings.TimeLimitMultiplier);

                IsInfiniteTime = CurrentLevelSettings.TargetTime < 0;
                BestTime = Mathf.Abs(CurrentLevelSettings.TargetTime);
                TimeLimit = Mathf.Ceil(BestTime * timeLimitMultiplier);

                // A DefaultTimeLimit parameter supplies separate default values. Here the limit is
                // scaled but not rounded up, while BestTimeDefault keeps the raw value.
                if (CurrentLevelSettings.LevelParameters.ContainsKey(LevelSettingsParameters.DefaultTimeLimit))
                {
                    TimeLimitDefault = ((float)CurrentLevelSettings.LevelParameters[LevelSettingsParameters.DefaultTimeLimit]) * timeLimitMultiplier;
                    BestTimeDefault = (float)CurrentLevelSettings.LevelParameters[LevelSettingsParameters.DefaultTimeLimit];
                }
                else
                {
                    BestTimeDefault = BestTime;
                    TimeLimitDefault = TimeLimit;
                }

                ElapsedTime = 0f;
                PenaltyTime = 0f;
            }

            NextWasUnlocked = NextUnlocked = false;

            IsGameStarted = false;

            timeFlow = GameConfigDataManager.Instance.Config.TimeSettings.TimeFlow;
            timeoutBehaviour = GameConfigDataManager.Instance.Config.TimeSettings.TimeoutBehaviour;
            scoringMode = GameConfigDataManager.Instance.Config.ScoringMode;

            lastTimeScale = 1f;

            // A new score object is made on each reset, so a restart discards the previous run's
            // points.
            switch (scoringMode)
            {
                case ScoringMode.ReversedTime:
                    Score = new ReverseTimeScore();
                    break;
                case ScoringMode.Drift:
                    Score = new DriftLevelScore();
                    break;
                case ScoringMode.Comfort:
                    Score = new ComfortScore();
                    break;
                default:
                    Score = new LevelScore();
                    break;
            }
        }

        #endregion

        #region Score saving

        /// <summary>
        /// Requires LevelIndex to be a valid index into CurrentModeScoreData. A stored ScoreBest of
        /// 0 counts as no previous score. A best time of 0 counts as none, and a new best time is
        /// recorded only for a finished run, with a lower time winning. Stars only ever go up.
        /// Example: stored 2 stars and time 50, run with 3 stars and time 45 gives Gold, 3 stars
        /// and time 45.
        /// </summary>
        private void SaveLevelScore()
        {
            LevelScoreData levelScoreData = CurrentModeScoreData[LevelIndex];

            if (Score.StarCount == 3)
            {
                levelScoreData.LevelState = LevelState.Gold;
            }

            if (levelScoreData.ScoreBest == 0)
            {
                Score.isFirst = true;
            }
            if (Score.finalScore > levelScoreData.ScoreBest)
            {
                levelScoreData.ScoreBest = Score.finalScore;
                Score.isHighscore = true;
            }
            if ((Score.ScoredTime < levelScoreData.TimeBest || levelScoreData.TimeBest == 0) && GameResult == GameResult.Finished)
            {
                levelScoreData.TimeBest = Score.ScoredTime;
            }

            if (levelScoreData.StarCount < Score.StarCount)
            {
                levelScoreData.StarCount = Score.StarCount;
            }

            // Runs before the save. The leaderboard total is sent only for finished runs.
            UnlockNextLevelCheck();

            CurrentModeScoreData[LevelIndex] = levelScoreData;

            LevelScoreDataManager.Instance.SaveModeScores(CurrentModeScoreData, Settings.GameSettings.Instance.levelSettings.GameMode, Settings.GameSettings.Instance.levelSettings.GameDifficulty, Settings.GameSettings.Instance.levelSettings.VehicleType);

            if (GameResult == GameResult.Finished)
            {
                RegisterModeScore();
            }
        }

        /// <summary>
        /// NextUnlocked is true when the next level in the mode is not Locked. After a mode's last
        /// level, it is true only when a next mode exists; otherwise it keeps its current value,
        /// which ResetStateParams sets to false.
        /// </summary>
        private void UnlockNextLevelCheck()
        {
            if (LevelIndex < CurrentModeScoreData.Count - 1)
            {
                NextUnlocked = CurrentModeScoreData[LevelIndex + 1].LevelState != LevelState.Locked;
            }
            else
            {
                if (GetNextMode(Settings.GameSettings.Instance.levelSettings.GameMode) != (GameMode)(-1))
                {
                    NextUnlocked = true;
                }
            }
        }

        #region Level Selection

        /// <summary>
        /// The list searched always belongs to the currently configured mode. gameMode is only
        /// written, and only when the result comes from the next mode. Returns null when there is
        /// no next level or the next mode has no levels.
        /// </summary>
        public string GetNextLevelName(ref GameMode gameMode, int levelIndex)
        {
            string levelName = null;

            string[] levelList = LevelDataManager.Instance.GetLevelList(Settings.GameSettings.Instance.levelSettings.GameMode);

            if (levelIndex + 1 < levelList.Length)
            {
                levelName = levelList[levelIndex + 1];
            }
            else
            {
                GameMode nextMode = Instance.GetNextMode(Settings.GameSettings.Instance.levelSettings.GameMode);

                if (nextMode != (GameMode)(-1))
                {
                    levelList = LevelDataManager.Instance.GetLevelList(nextMode);

                    if (levelList != null && levelList.Length > 0)
                    {
                        levelName = levelList[0];
                        gameMode = nextMode;
                    }
                }
            }

            return levelName;
        }

        /// <summary>
        /// Returns the mode after the given one in the configured order, or (GameMode)(-1) when it
        /// is last. A mode missing from the order gives index -1, so the first mode is returned.
        /// Example: order [A, B, C] gives B→C, C→-1, and a missing mode→A.
        /// </summary>
        public GameMode GetNextMode(GameMode mode)
        {
            int modeIndex = Array.FindIndex(GameConfigDataManager.Instance.Config.GameModeOrder, x => x == mode);

            if ((modeIndex + 1) < GameConfigDataManager.Instance.Config.GameModeOrder.Length)
            {
                return GameConfigDataManager.Instance.Config.GameModeOrder[modeIndex + 1];
            }

            return (GameMode)(-1);
        }

        #endregion

        #region Leaderboard

        /// <summary>
        /// The leaderboard total is the sum of ScoreBest over every GameMode value, for the current
        /// difficulty and vehicle, and is submitted under the current mode and level name.
        /// </summary>
        private void RegisterModeScore()
        {
            int totalPlayerScore = 0;
            List<LevelScoreData> allScoreList = new List<LevelScoreData>();

            foreach (GameMode gamemode in Enum.GetValues(typeof(GameMode)))
            {
                allScoreList.AddRange(LevelScoreDataManager.Instance.LoadModeScores(gamemode, Settings.GameSettings.Instance.levelSettings.GameDifficulty, Settings.GameSettings.Instance.levelSettings.VehicleType));
            }

            for (int i = 0; i < allScoreList.Count; i++)
            {
                totalPlayerScore += allScoreList[i].ScoreBest;
            }

            LeaderboardManager.Instance.RegisterScore(Settings.GameSettings.Instance.levelSettings.GameMode, Settings.GameSettings.Instance.levelSettings.GameDifficulty, Settings.GameSettings.Instance.levelSettings.VehicleType, Settings.GameSettings.Instance.levelSettings.LevelName, totalPlayerScore);
        }

        #endregion
        #endregion

        #region Size calculation

        /// <summary>
        /// The level-element root is moved to the origin with no rotation while bounds are
        /// measured, so they are aligned with the root's own axes; its pose is then restored. The
        /// vehicle needs an ancestor with a LevelElement. Total bounds start as the cab and grow to
        /// include every trailer.
        /// </summary>
        private void SetupVehicleSize()
        {
            VehicleSize = new VehicleSize();

            Transform levelElementRoot = GetLevelElementRoot(Vehicle.transform);

            Quaternion rootRotation = levelElementRoot.rotation;
            Vector3 rootPosition = levelElementRoot.position;

            levelElementRoot.transform.position = Vector3.zero;
            levelElementRoot.transform.rotation = Quaternion.identity;

            VehicleSize.cabBounds = Util.CalculateObjectBounds(Vehicle.gameObject);
            VehicleSize.totalBounds = new Bounds(VehicleSize.cabBounds.center, VehicleSize.cabBounds.size);

            if (Trailers != null)
            {
                VehicleSize.trailersBounds = new Bounds[Trailers.Length];

                for (int i = 0; i < Trailers.Length; i++)
                {
                    VehicleSize.trailersBounds[i] = Util.CalculateObjectBounds(Trailers[i].gameObject);

                    VehicleSize.totalBounds.Encapsulate(VehicleSize.trailersBounds[i]);
                }
            }

            levelElementRoot.transform.position = rootPosition;
            levelElementRoot.transform.rotation = rootRotation;
        }

        /// <summary>
        /// Returns the nearest ancestor (never the object itself) that has a LevelElement, or null
        /// after reaching a scene root.
        /// </summary>
        private Transform GetLevelElementRoot(Transform child)
        {
            if (child.parent == null)
            {
                return null;
            }

            LevelElement parentElement = child.parent.gameObject.GetComponent<LevelElement>();

            if (parentElement != null)
            {
                return child.parent;
            }

            return GetLevelElementRoot(child.parent);
        }

        #endregion
        #region Event handling

        private void OnLevelDataReloaded()
        {
            if (LevelDataReloaded != null)
            {
                LevelDataReloaded();
            }
        }

        /// <summary>
        /// IsLevelLoaded is set before the event, so listeners already see true.
        /// </summary>
        private void OnLevelLoaded()
        {
            IsLevelLoaded = true;

            if (LevelLoaded != null)
            {
                LevelLoaded();
            }
        }

        /// <summary>
        /// Looks up the spawned vehicle, applies the garage upgrades, and restarts the Drivetrain's
        /// Start coroutine by name. Trailers are sorted by index, and Trailer is the first one;
        /// both are null when there are none. SetupVehicleSize must run after the trailers are
        /// collected, because it reads them.
        /// </summary>
        private void OnVehicleLoaded()
        {
            Vehicle = FindObjectOfType(typeof(Vehicle)) as Vehicle;

            GarageUpgrades.LoadUpgradedUnityCarSettings(Settings.GameSettings.Instance.levelSettings.VehicleType);

            Vehicle.GetComponent<Drivetrain>().StartCoroutine("Start");
            Vehicle.VehicleCollision += HandleVehicleCollision;
            Debug.Log("onvehicleLoaded");
            Trailers = (Trailer[])FindObjectsOfType(typeof(Trailer));
            if (Trailers.Length == 0)
            {
                Trailers = null;
                Trailer = null;
            }
            else
            {
                Trailers = Trailers.OrderBy(x => x.index).ToArray();
                Trailer = Trailers[0];
            }

            SetupVehicleSize();

            if (VehicleLoaded != null)
            {
                VehicleLoaded();
            }
        }

        private void OnLevelPreload()
        {
            if (LevelPreload != null)
            {
                LevelPreload();
            }
        }

        private void OnGameRestart()
        {
            if (GameRestart != null)
            {
                GameRestart();
            }
        }

        private void OnGameStarted()
        {
            if (GameStarted != null)
            {
                GameStarted();
            }
        }

        private void OnEndGameAnimationStarted()
        {
            if (EndGameAnimationStarted != null)
            {
                EndGameAnimationStarted();
            }
        }

        private void OnGameFinished()
        {
            if (GameFinished != null)
            {
                GameFinished();
            }
        }

        private void OnGameStateChanged(GameState gameState)
        {
            if (GameStateChanged != null)
            {
                GameStateChanged(gameState);
            }
        }

        private void OnTimePenaltyApplied(float penalty)
        {
            if (TimePenaltyApplied != null)
            {
                TimePenaltyApplied(penalty);
            }
        }

        private static void OnInstanceInit()
        {
            if (InstanceInit != null)
            {
                InstanceInit();
            }
        }

        /// <summary>
        /// The log and the event happen only when there is a subscriber. TimeLeft calls this on
        /// every read at zero.
        /// </summary>
        private void OnTimeUp()
        {
            if (TimeUp != null)
            {
                Debug.Log("Time is UP! Calling TimeUp Event!");
                TimeUp();
            }
        }


        #endregion

        #region Initialization

        /// <summary>
        /// Only the first manager binds itself. If the Instance getter already bound one, setup is
        /// not repeated here.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                InitSceneComponents();
                instance = this;
                OnInstanceInit();
            }
        }

        /// <summary>
        /// Subscribes to unlock changes so that NextUnlocked and the score list stay current, then
        /// loads the configured level at once.
        /// </summary>
        private void Start()
        {
            LevelScoreDataManager.Instance.AllLevelsUnlocked += HandleAllLevelsUnlocked;
            LevelScoreDataManager.Instance.LevelUnlocked += HandleLevelUnlocked;

            LoadLevel();
            EnableBtn();
        }

        /// <summary>
        /// Resets timeScale to 1 so that a pause or bullet time does not outlast this scene, and
        /// removes the subscriptions made in Start and InitSceneComponents.
        /// </summary>
        private void OnDestroy()
        {
            Time.timeScale = 1;

            if (LevelScoreDataManager.Instance != null)
            {
                LevelScoreDataManager.Instance.AllLevelsUnlocked -= HandleAllLevelsUnlocked;
                LevelScoreDataManager.Instance.LevelUnlocked -= HandleLevelUnlocked;
            }

            if (EndGameAnimation != null)
            {
                EndGameAnimation.AnimationFinished -= HandleEndGameAnimationFinished;
            }
        }

        /// <summary>
        /// Called once, when the singleton is bound. Without an EndGameAnimation in the scene,
        /// PlayEndGameAnimation has nothing to play.
        /// </summary>
        private void InitSceneComponents()
        {
            EndGameAnimation = FindObjectOfType(typeof(EndGameAnimation)) as EndGameAnimation;

            if (EndGameAnimation != null)
            {
                EndGameAnimation.AnimationFinished += HandleEndGameAnimationFinished;
            }
        }

        /// <summary>
        /// The arguments are ignored; any unlock reloads the current mode's data.
        /// </summary>
        private void HandleLevelUnlocked(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType, int levelIndex)
        {
            ReloadCurrentLevelsData();
        }

        private void HandleAllLevelsUnlocked()
        {
            // Reload
            ReloadCurrentLevelsData();
        }

        #endregion
        #region MonoBehaviours

        /// <summary>
        /// The clock also runs during the end-game animation, after IsGameStarted is cleared. The
        /// timeout check needs countdown mode, the EndGame timeout behaviour, a finite limit and
        /// the Playing state. It switches to CheckingContinue at once, so it fires once until a
        /// handler changes the state.
        /// </summary>
        private void Update()
        {
            if (IsGameStarted || GameState == GameState.EndGameAnimation)
            {
                // Time elapsed from level start
                CalculateGameTime();
            }

            if (IsGameStarted && timeFlow == TimeFlow.Decrease && TimeLeft <= 0 && timeoutBehaviour == TimeoutBehaviour.EndGame && GameState == GameState.Playing && !IsInfiniteTime && GameState != GameState.CheckingContinue)
            {
                GameState = GameState.CheckingContinue;

                CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEndContinue;
                CrashHandling.Instance.HandleContinue();
            }
        }

        /// <summary>
        /// Unpauses on quit, restoring the saved time scale and audio.
        /// </summary>
        private void OnApplicationQuit()
        {
            PauseLevel(false);
        }

        #endregion
        public float unitToKm = 1.8f;

        #region Fields
        /// <summary>
        /// True from each LoadLevel call until the first load signal, so shaders and the start
        /// story run only on a fresh load and not on a restart.
        /// </summary>
        private bool isFirstStart = true;

        /// <summary>
        /// Copied from the game config on each ResetStateParams.
        /// </summary>
        private ParkingGame.GameConfiguration.ScoringMode scoringMode;
        private ParkingGame.GameConfiguration.TimeoutBehaviour timeoutBehaviour;
        private ParkingGame.GameConfiguration.TimeFlow timeFlow;

        /// <summary>
        /// The time scale that unpausing and the end of bullet time restore; PauseGamePlay saves it
        /// before pausing.
        /// </summary>
        private float lastTimeScale = 1f;
        private bool bulletTimeActive = false;
        /// <summary>
        /// Length of the bullet-time ease, in real seconds.
        /// </summary>
        private float bulletTimeDuration = 3f;

        private GameState gameState;
        /// <summary>
        /// Base prefix for downloaded levels; the level name plus ".txt" is appended to it.
        /// </summary>
        public string levelURL = "http://levels.example/AdManager/Levels/";

        /// <summary>
        /// Lets LoadingSequence skip loading the scenery again when the next level uses the same
        /// one.
        /// </summary>
        private string lastLoadedScenery;
        #endregion

        #region Singleton

        private static GameManager instance;

        #endregion
    }
}
