/*
 * Turns game, menu and scene events into named activity events, and writes each one to the Unity
 * log as a name plus key=value parameters. Init subscribes to the global managers. When a
 * GameManager instance initializes, the controller builds levelData for the current level and
 * subscribes to that instance's game events. A CurrentLevelData object tracks restarts, rewinds
 * and the first completion of the level in play; it is created when a level loads, kept across
 * reloads of the same level, and dropped when a scene load starts. Several handlers pick the event
 * to log from the current scene and the open menu windows.
 */
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using ParkingGame.Waypoints;
using Settings;
using System;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame;

namespace PluginAgents
{

    public class StatsTrackingController
    {
        private const string levelsMenuName = "Levels";
        private const string endGameMenuName = "EndGameMenu";
        private const string settingsMenuName = "Settings";
        private const string storeMenuName = "Shop";
        private const string gameModeMenuName = "GameMode";

        /// <summary>
        /// Created lazily on the first read of Instance; the getter takes no lock.
        /// </summary>
        private static StatsTrackingController instance;

        /// <summary>
        /// Attempt tracking for the level in play. It is null before the first level load and after
        /// any scene load starts.
        /// </summary>
        private CurrentLevelData currentLevelData;
        /// <summary>
        /// Parameters describing the level from the latest GameManager init. Until that init it is
        /// null, and events that use it carry no parameters.
        /// </summary>
        private Dictionary<string, string> levelData;

        #region Properties

        public static StatsTrackingController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StatsTrackingController();
                }
                return instance;
            }
        }
        #endregion Properties

        /// <summary>
        /// Call this once. Each call adds the handlers again, and every event would then be logged
        /// once per subscription.
        /// </summary>
        public void Init()
        {
            GameManager.InstanceInit += HandleGameManagerInstanceInit;
            MenuManager.Instance.MenuOpened += HandleMenuOpened;
            MenuManager.Instance.MenuOpen += HandleMenuOpen;

            LevelScoreDataManager.Instance.LevelUnlocked += HandleLevelUnlocked;
            GameSettings.Instance.levelSettings.GameModeChanged += HandleGameModeChanged;
            UnitySceneManager.LoadSceneStarted += HandleLoadSceneStarted;
        }

        private void HandleLoadSceneStarted(string sceneName)
        {
            // Only the move from the game scene to the menu scene counts here. Success means the
            // end screen is showing a finished result; every other state counts as leaving a
            // failed level. LevelIndex is 0-based, so index 0 is reported as "1".
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName) && sceneName == UnitySceneManager.MenuSceneName)
            {
                if (GameManager.Instance.GameState == GameState.EndGameScreen && GameManager.Instance.GameResult == GameResult.Finished)
                {
                    LogEvent(ActivityEvent.BACK_TO_MAIN_MENU_SUCCESS_LEVEL, new Dictionary<string, string> {
						{ "LevelNumber", (GameManager.Instance.LevelIndex + 1).ToString() }
					});
                }
                else
                {
                    LogEvent(ActivityEvent.BACK_TO_MAIN_MENU_FAIL_LEVEL, new Dictionary<string, string>{
						{ "LevelNumber", ( GameManager.Instance.LevelIndex + 1 ).ToString() }
					});
                }
            }

            // Leaving before a first completion logs the tries so far (restartCounter with no +1
            // added, unlike the level-change path) and how far the player got. The data is then
            // cleared, so the next load starts fresh.
            if (null != currentLevelData)
            {
                if (!currentLevelData.wasFinished)
                {
                    LogEvent(ActivityEvent.TRIES_SKIPPED_LEVEL, new Dictionary<string, string>{
						{ "LevelIndex", ( GameManager.Instance.LevelIndex + 1 ).ToString() },
						{ "TriesCount", currentLevelData.restartCounter.ToString() }
					});
                    LogLevelFailProgress();
                }
                currentLevelData = null;
            }
        }

        private void HandleOpeningRateThisApp()
        {
            // The two checks require different scenes, so at most one of these two events is
            // logged.
            MainMenuActivity(ActivityEvent.MAIN_MENU_RATE_ME);
            EndScreenActivityWithLevel(ActivityEvent.END_SCREEN_RATE_ME_LEVEL);
        }

        private void HandleOpeningSharePanel()
        {
            MainMenuActivity(ActivityEvent.MAIN_MENU_SHARE);
            EndScreenActivityWithLevel(ActivityEvent.END_SCREEN_SHARE_LEVEL);
        }

        private void MainMenuActivity(ActivityEvent eventNameMainMenu)
        {
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName))
            {
                LogEvent(eventNameMainMenu);
            }
        }

        private void EndScreenActivityWithLevel(ActivityEvent eventNameEndScreen)
        {
            // Logged only while the end-game menu is the current window in the game scene.
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName) && MenuManager.Instance.CurrentMenu != null && MenuManager.Instance.CurrentMenu.name == endGameMenuName && GameManager.Instance != null)
            {
                LogEvent(eventNameEndScreen, new Dictionary<string, string>{
					{ "LevelIndex", ( GameManager.Instance.LevelIndex + 1 ).ToString() }
				});
            }
        }

        private void HandleMenuOpen(MenuWindow menuWindow)
        {
            // The unlock window is told apart by where it was opened from: from the levels list it
            // is a free unlock, and from the end screen it is moving on to the next level.
            if (MenuManager.Instance.CurrentMenu != null && UnlockLevel.Instance != null && menuWindow.name == UnlockLevel.Instance.menuName)
            {
                if (MenuManager.Instance.CurrentMenu.name == levelsMenuName)
                {
                    LogEvent(ActivityEvent.UNLOCK_FOR_FREE_LEVEL, new Dictionary<string, string>{
						{ "LevelID", UnlockLevel.Instance.LevelID.ToString() }
					});
                }
                else if (MenuManager.Instance.CurrentMenu.name == endGameMenuName)
                {
                    LogEvent(ActivityEvent.END_SCREEN_NEXT_LEVEL, new Dictionary<string, string>{
						{ "LevelID", UnlockLevel.Instance.LevelID.ToString() }
					});
                }
            }

            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName))
            {
                if (menuWindow.name == settingsMenuName)
                {
                    LogEvent(ActivityEvent.MAIN_MENU_OPTIONS);
                }
                else if (menuWindow.name == storeMenuName)
                {
                    LogEvent(ActivityEvent.MAIN_MENU_STORE);
                }
            }
            else if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
            {
                // In the game scene, a store visit counts only when the last window in
                // WindowsCycle is the end-game menu. The Count check keeps the index from going
                // below zero.
                if (menuWindow.name == storeMenuName && MenuManager.Instance.WindowsCycle.Count > 0 && MenuManager.Instance.WindowsCycle[MenuManager.Instance.WindowsCycle.Count - 1].name == endGameMenuName)
                {
                    LogEvent(ActivityEvent.END_SCREEN_STORE_LEVEL, new Dictionary<string, string>{
						{ "LevelIndex", ( GameManager.Instance.LevelIndex + 1 ).ToString() }
					});
                }
            }
        }

        private void HandleGameModeChanged(GameMode gameMode)
        {
            // Logged only in the menu scene, and only when exactly one window is fully open, or
            // when two windows are in the cycle and the current one is still opening.
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName)
                && (MenuManager.Instance.WindowsInCycle == 1 && MenuManager.Instance.CurrentMenu.CurrentMenuState == MenuWindow.MenuState.Open || MenuManager.Instance.WindowsInCycle == 2 && MenuManager.Instance.CurrentMenu.CurrentMenuState == MenuWindow.MenuState.Opening))
            {
                // Adding a string to the enum gives a name such as "PLAY_BUTTON_" followed by the
                // mode in upper case.
                LogEvent(ActivityEvent.PLAY_BUTTON + "_" + gameMode.ToString().ToUpper());
                // The flag is read with no default, so an unset key falls back to PlayerPrefs' 0.
                // Setting it to 1 means the first-launch event fires once per preference store.
                if (RemotePrefsAgent.GetInt(PrefNamesInt.FirstModeSelectLogged.ToString()) == 0)
                {
                    LogEvent(ActivityEvent.PLAY_BUTTON_FIRST_LAUNCH + "_" + gameMode.ToString().ToUpper());
                    RemotePrefsAgent.SetInt(PrefNamesInt.FirstModeSelectLogged.ToString(), 1);
                }
            }
        }

        private void HandleMoreGamesOpen()
        {
            MenuWindow currentMenu = MenuManager.Instance.CurrentMenu;
            // With no current menu, the "menu" parameter is an empty string.
            string menuName = string.Empty;
            if (currentMenu != null)
            {
                menuName = currentMenu.name;
            }

            Dictionary<string, string> menuMap = new Dictionary<string, string> {
				{ "menu", menuName }
			};

            LogEvent(ActivityEvent.MORE_GAMES, menuMap);
            // On the end screen, MORE_GAMES is logged a second time here, this time with the
            // level.
            EndScreenActivityWithLevel(ActivityEvent.MORE_GAMES);
        }

        private void HandleInAppPurchuaseStoreKitStarted(string iapName)
        {
            LogEvent(ActivityEvent.PURCHASE_STARTED + "_" + iapName, CreateEventMenuContext());
        }

        private void HandleInAppPurchuaseStarted(string iapName)
        {
            LogEvent(ActivityEvent.STORE_POPUP_OPENED + "_" + iapName, CreateEventMenuContext());
        }

        private void HandleInAppPurchuaseSuccess(string iapName)
        {
            LogEvent(ActivityEvent.PURCHASE_FINISHED + "_" + iapName, CreateEventMenuContext());
        }

        /// <summary>
        /// Builds the "MenuWindow" context from the scene and the windows. For example, scene
        /// "Game_Low" with current menu "Shop" and popup "Confirm" gives "Game_Shop_Popup_Confirm".
        /// With no window open, the menu part is "NONE". Every "_Low" in the scene name is removed.
        /// </summary>
        private Dictionary<string, string> CreateEventMenuContext()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            string menuName = string.Empty;
            if (MenuManager.Instance.CurrentMenu != null && MenuManager.Instance.CurrentPopupMenu != null)
            {
                menuName = MenuManager.Instance.CurrentMenu.name + "_Popup_" + MenuManager.Instance.CurrentPopupMenu.name;
            }
            else if (MenuManager.Instance.CurrentMenu != null)
            {
                menuName = MenuManager.Instance.CurrentMenu.name;
            }
            else if (MenuManager.Instance.CurrentPopupMenu != null)
            {
                menuName = "Popup_" + MenuManager.Instance.CurrentPopupMenu.name;
            }
            else
            {
                menuName = "NONE";
            }

            data["MenuWindow"] = UnitySceneManager.CurrentSceneName.Replace("_Low", string.Empty) + "_" + menuName;
            return data;
        }

        /// <summary>
        /// The handler's arguments are not used, because the parameters come from levelData. The
        /// current menu decides between an unlock from the levels list and a skip from the end
        /// screen; any other menu logs nothing.
        /// </summary>
        private void HandleLevelUnlocked(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType, int levelIndex)
        {
            MenuWindow currentMenu = MenuManager.Instance.CurrentMenu;
            if (currentMenu != null)
            {
                if (currentMenu.name == levelsMenuName)
                {
                    LogEvent(ActivityEvent.VIDEO_AD_UNLOCK, levelData);
                }
                else if (currentMenu.name == endGameMenuName)
                {
                    LogEvent(ActivityEvent.VIDEO_AD_SKIP_LEVEL, levelData);
                }
            }
        }

        private void HandleMenuOpened(MenuWindow menuName)
        {
            if (menuName.name == gameModeMenuName && UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
            {
                // Logged only when the game mode window opens inside the game scene.
                LogEvent(ActivityEvent.RESTART_GAME_MODE_OPENED, levelData);
            }
        }
        #region Handlers

        private void HandleGameManagerInstanceInit()
        {
            // Levels are numbered across all modes by adding up the level counts of every mode
            // ordered before the current one. If the current mode is not in GameModeOrder, all
            // modes are added; a null level list adds nothing.
            GameMode[] gameModes = ParkingGame.GameConfiguration.GameConfigDataManager.Instance.Config.GameModeOrder;
            int levelOverall = 0;
            for (int i = 0; i < gameModes.Length; i++)
            {
                if (gameModes[i] == GameSettings.Instance.levelSettings.GameMode)
                    break;
                string[] levelList = LevelDataManager.Instance.GetLevelList(gameModes[i]);
                if (levelList != null)
                {
                    levelOverall += levelList.Length;
                }
            }

            string levelName = GameSettings.Instance.levelSettings.LevelName.Replace("level", string.Empty);
            int lvlNumber;
            // For example, with modes ordered A then B, A holding 10 levels, current mode B and
            // LevelName "level3", the text "3" parses and Level becomes "13". A name that does not
            // parse after "level" is removed is reported unchanged.
            levelName = int.TryParse(levelName, out lvlNumber) ? (levelOverall + lvlNumber).ToString() : GameSettings.Instance.levelSettings.LevelName;
            levelData = new Dictionary<string, string> {
				{ "GameMode", GameSettings.Instance.levelSettings.GameMode.ToString() },
				{ "GameDifficulty", GameSettings.Instance.levelSettings.GameDifficulty.ToString() },
				{ "Vehicle", GameSettings.Instance.levelSettings.VehicleType.ToString() },
				{ "Level", levelName },
				{ "GameMode_Level", GameSettings.Instance.levelSettings.GameMode + "_" + GameSettings.Instance.levelSettings.LevelName }
			};
            // These subscriptions go to the GameManager instance that just initialized, and each
            // init adds them again on that instance.
            GameManager.Instance.GameStarted += HandleGameStarted;
            GameManager.Instance.GameFinished += HandleGameFinished;
            GameManager.Instance.GameRestart += HandleGameRestart;
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;

            GameStateRecorder.Instance.StateChanged += HandleRecorderStateChanged;
        }

        private void HandleRecorderStateChanged(GameStateRecorder.RecorderState recordingState)
        {
            // Rewinds are counted only while a level is being tracked; other recorder states are
            // ignored.
            if (recordingState == GameStateRecorder.RecorderState.Rewinding && null != currentLevelData)
            {
                currentLevelData.rewindCounter++;
            }
        }

        private void HandleLevelLoaded()
        {
            if (null != currentLevelData)
            {
                Debug.Log("Curr lvl Data = " + currentLevelData.levelName + ", " + currentLevelData.gameMode);

                // Reloading the same level and mode keeps the existing counters, so restarts add
                // up across reloads.
                if (GameSettings.Instance.levelSettings.LevelName == currentLevelData.levelName
                    && GameSettings.Instance.levelSettings.GameMode == currentLevelData.gameMode)
                {
                    return;
                }

                // A different level has loaded while one was tracked. The tracked level's tries
                // are logged as restartCounter + 1, whether or not it was finished, followed by
                // its fail progress.
                LogEvent(ActivityEvent.TRIES_SKIPPED_LEVEL, new Dictionary<string, string>{
					{ "LevelIndex", ( GameManager.Instance.LevelIndex + 1 ).ToString() },
					{ "triesCount", ( currentLevelData.restartCounter + 1 ).ToString() }
				});

                LogLevelFailProgress();
            }

            currentLevelData = new CurrentLevelData();
            currentLevelData.levelName = GameSettings.Instance.levelSettings.LevelName;
            currentLevelData.gameMode = GameSettings.Instance.levelSettings.GameMode;
            // A level that already has stars counts as finished from the start, so its tries and
            // rewinds are not reported when it is completed again.
            currentLevelData.wasFinished = GameManager.Instance.CurrentScoreData != null && GameManager.Instance.CurrentScoreData.StarCount > 0;
        }

        private void HandleGameRestart()
        {
            LogEvent(ActivityEvent.RESTARTED, levelData);
            EndScreenActivityWithLevel(ActivityEvent.END_SCREEN_RETRY_LEVEL);
            if (null != currentLevelData)
            {
                // The counter rises after the events are logged; for example, two restarts and
                // then a finish report triesCount 2.
                currentLevelData.restartCounter++;
            }
        }

        private void HandleGameStarted()
        {
            LogEvent(ActivityEvent.STARTED, levelData);
        }

        private void HandleGameFinished()
        {
            // A failed run also logs how far through the waypoints it got.
            if (GameManager.Instance.GameResult == GameResult.Failed)
            {
                LogEvent(ActivityEvent.CRASHED, levelData);
                LogLevelFailProgress();
            }
            else
            {
                LogEvent(ActivityEvent.FINISHED, levelData);
            }

            // Tries and rewinds are reported only the first time the tracked level is finished.
            // Setting wasFinished stops these repeats and also stops the skip event when the
            // player leaves.
            if (currentLevelData != null && !currentLevelData.wasFinished && GameManager.Instance.GameResult == GameResult.Finished)
            {
                LogEvent(ActivityEvent.TRIES_FINISHED_LEVEL, new Dictionary<string, string>{
					{ "LevelIndex", ( GameManager.Instance.LevelIndex + 1 ).ToString() },
					{ "triesCount", currentLevelData.restartCounter.ToString() }
				});

                LogEvent(ActivityEvent.REWINDS_USED_LEVEL, new Dictionary<string, string>(){
					{ "LevelIndex", ( GameManager.Instance.LevelIndex + 1 ).ToString() },
					{ "rewindCount", currentLevelData.rewindCounter.ToString() }
				});
                currentLevelData.wasFinished = true;
            }
        }

        private void LogLevelFailProgress()
        {
            if (WaypointManager.Instance != null && WaypointManager.Instance.Count > 0)
            {
                // The Count > 0 check prevents division by zero. For example, waypoint 3 of 10
                // gives 0.3, which falls in the second quarter. Each bound is inclusive, so
                // exactly 0.25 counts as the first quarter, and index 0 always does.
                float completionRate = (WaypointManager.Instance.ActiveWaypointIndex) / (float)WaypointManager.Instance.Count;
                ActivityEvent progressEvent = completionRate <= 0.25f ? ActivityEvent.FAILED_IN_FIRST_QUARTER_LEVEL :
                    completionRate <= 0.5f ? ActivityEvent.FAILED_IN_SECOND_QUARTER_LEVEL :
                        completionRate <= 0.75f ? ActivityEvent.FAILED_IN_THIRD_QUARTER_LEVEL : ActivityEvent.FAILED_IN_FOURTH_QUARTER_LEVEL;

                LogEvent(progressEvent, new Dictionary<string, string>{
					{ "LevelIndex", ( GameManager.Instance.LevelIndex + 1 ).ToString() },
				});
            }
        }

        #endregion Handlers

        #region Logging

        void LogEvent(ActivityEvent activityEvent)
        {
            LogEvent(activityEvent.ToString());
        }

        void LogEvent(string activityEventName)
        {
            Debug.Log("Activity event: " + activityEventName);
        }

        void LogEvent(ActivityEvent activityEvent, Dictionary<string, string> parameters)
        {
            LogEvent(activityEvent.ToString(), parameters);
        }

        void LogEvent(string activityEvent, Dictionary<string, string> parameters)
        {
            // Output looks like "Activity event: STARTED GameMode=A, Level=13", with keys in
            // dictionary enumeration order. A null dictionary logs the name alone.
            Debug.Log("Activity event: " + activityEvent + (parameters == null ? string.Empty : " " + string.Join(", ", System.Linq.Enumerable.Select(parameters, p => p.Key + "=" + p.Value))));
        }
        #endregion Logging

        #region Types

        /// <summary>
        /// Member names are used as event names through ToString, so renaming a member changes the
        /// logged name.
        /// </summary>
        public enum ActivityEvent
        {
            STARTED,
            RESTARTED,
            CRASHED,
            FINISHED,
            RESTART_GAME_MODE_OPENED,
            VIDEO_AD_UNLOCK,
            VIDEO_AD_CRASH,
            VIDEO_AD_SKIP_LEVEL,
            VIDEO_AD_REQUESTED,
            VIDEO_AD_SUCCESS,
            VIDEO_AD_FAIL,
            VIDEO_AD_CANCEL,
            STORE_POPUP_OPENED,
            PURCHASE_STARTED,
            PURCHASE_FINISHED,
            MORE_GAMES,
            VIDEO_AD_CONTINUE,
            PLAY_BUTTON,
            UNLOCK_FOR_FREE_LEVEL,
            MAIN_MENU_OPTIONS,
            MAIN_MENU_SHARE,
            END_SCREEN_SHARE_LEVEL,
            MAIN_MENU_STORE,
            END_SCREEN_STORE_LEVEL,
            MAIN_MENU_RATE_ME,
            END_SCREEN_RATE_ME_LEVEL,
            END_SCREEN_RETRY_LEVEL,
            END_SCREEN_NEXT_LEVEL,
            BACK_TO_MAIN_MENU_SUCCESS_LEVEL,
            BACK_TO_MAIN_MENU_FAIL_LEVEL,
            END_SCREEN_MORE_GAMES_LEVEL,
            PLAY_BUTTON_FIRST_LAUNCH,
            TRIES_FINISHED_LEVEL,
            TRIES_SKIPPED_LEVEL,
            REWINDS_USED_LEVEL,
            FAILED_IN_FIRST_QUARTER_LEVEL,
            FAILED_IN_SECOND_QUARTER_LEVEL,
            FAILED_IN_THIRD_QUARTER_LEVEL,
            FAILED_IN_FOURTH_QUARTER_LEVEL
        }

        /// <summary>
        /// Attempt state for one level. The counters start at 0, and gameMode starts as -1 cast to
        /// GameMode until HandleLevelLoaded fills it.
        /// </summary>
        public class CurrentLevelData
        {
            public string levelName;
            public bool wasFinished;
            public int restartCounter;
            public int rewindCounter;
            public GameMode gameMode = (GameMode)(-1);
        }
        #endregion Types
    }
}
