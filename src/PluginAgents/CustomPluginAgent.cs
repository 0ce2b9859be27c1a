/*
 * Hooks scene-load and menu-open events to run launch-time and end-of-level actions, keeping its
 * counters and flags in RemotePrefsAgent. Init must run before the handlers are active; it
 * subscribes them on one static instance and counts a new start. TryImmediateLaunch skips the menu
 * once by loading the first suitable level. When the end-game menu opens after a finished level,
 * cross-promo and rate prompts run on level numbers listed in remote parameters, each at most once
 * per mode and level.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MelveTia;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using Settings;
using UnityEngine;

namespace PluginAgents
{
    public class CustomPluginAgent
    {
        public CustomPluginAgent()
        {
        }

        private static readonly CustomPluginAgent instance = new CustomPluginAgent();

        /// <summary>
        /// Holds the level whose end-screen content was last handled, with -1 meaning none; it is
        /// reset on each scene load.
        /// </summary>
        private int lastLevelIndex = -1;

        public static int StartsCount
        {
            get { return RemotePrefsAgent.GetInt(PrefNamesInt.RunsCount.ToString()); }
            private set { RemotePrefsAgent.SetInt(PrefNamesInt.RunsCount.ToString(), value); }
        }

        /// <summary>
        /// Stored as an int where nonzero means true. It is set before the level loads, so a load
        /// that finds no level still blocks later attempts.
        /// </summary>
        public static bool WasDirectLaunchExecuted
        {
            get { return RemotePrefsAgent.GetInt(PrefNamesInt.WasMenuSkipped.ToString()) != 0; }
            set { RemotePrefsAgent.SetInt(PrefNamesInt.WasMenuSkipped.ToString(), value ? 1 : 0); }
        }

        public static void Init()
        {
            instance.init();
        }

        private void init()
        {
            // Calling Init twice would subscribe the handlers twice, and each event would then run
            // them twice.
            UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
            MenuManager.Instance.MenuOpened += HandleMenuOpened;
            CheckStartsCount();
        }

        public static void TryImmediateLaunch()
        {
            if (!WasDirectLaunchExecuted)
                CustomPluginAgent.instance.LoadFirstLevelImmediate();
        }

        private void LoadFirstLevelImmediate()
        {
            WasDirectLaunchExecuted = true;
            CoroutineHost.HostCoroutine(WaitAndLoadLevel());
        }

        private IEnumerator WaitAndLoadLevel()
        {
            MenuManager.Instance.OpenMenu("Loading", false);
            // Yielding to the end of the frame lets the Loading menu appear before the score and
            // level lookups run.
            yield return new WaitForEndOfFrame();
            List<LevelScoreData> scores = LevelScoreDataManager.Instance.LoadModeScores(GameSettings.Instance.levelSettings.GameMode, GameDifficulty.Normal, GameSettings.Instance.levelSettings.VehicleType);
            string[] levelNameList = ParkingGame.Levels.LevelDataManager.Instance.GetLevelList(GameSettings.Instance.levelSettings.GameMode);
            string levelName = null;
            GameModeConfig gameModeConfig = null;
            ModeLevelConfig modeLevelConfig = null;
            if (GameConfigDataManager.Instance.Config.ModeConfigs.TryGetValue(GameSettings.Instance.levelSettings.GameMode, out gameModeConfig))
            {
            }

            // Scores and level names are matched by index, so levelNameList needs at least as many
            // entries as scores. The first level that has a config, is not Undiscovered and uses
            // the current garage vehicle is chosen.
            for (int i = 0; i < scores.Count; i++)
            {
                if (gameModeConfig.LevelsConfig.TryGetValue(levelNameList[i], out modeLevelConfig)
                    && scores[i].LevelState != LevelState.Undiscovered
                    && modeLevelConfig.VehicleType == Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType)
                {
                    levelName = levelNameList[i];
                    break;
                }
            }

            // If no level qualifies, no scene load is started.
            if (!string.IsNullOrEmpty(levelName))
            {
                GameSettings.Instance.levelSettings.LevelName = levelName;
                GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
                GameSettings.Instance.levelSettings.GameplayType = GameplayType.SinglePlayer;
                UnitySceneManager.LoadUnityScene(UnitySceneManager.GameSceneName);
            }

            yield return new WaitForEndOfFrame();
        }

        private void HandleLoadSceneFinished(string sceneName)
        {
            lastLevelIndex = -1;
        }

        private void HandleMenuOpened(MenuWindow menu)
        {
            if (menu.name == "EndGameMenu" && MenuManager.Instance.WindowsInCycle == 0)
            {
                CoroutineHost.HostCoroutine(WaitAndTryShowingEndScreenContent());
            }
        }

        private IEnumerator WaitAndTryShowingEndScreenContent()
        {
            yield return new WaitForEndOfFrame();
            TryShowingEndScreenContent();
        }

        private void TryShowingEndScreenContent()
        {
            // Runs only for a finished level not yet handled since the last scene load, so
            // reopening the end menu for the same level does nothing.
            if (GameManager.Instance != null
             && GameManager.Instance.LevelIndex != lastLevelIndex
             && GameManager.Instance.GameResult == GameResult.Finished)
            {
                lastLevelIndex = GameManager.Instance.LevelIndex;
                ExecuteActionOnLevels("SUCCESS_LEVELS_CROSS_PROMO", PrefNamesInt.WasCrossPromoDisplayed, () => ShowCrossPromo());
                // This check reads Unity's PlayerPrefs directly, while the other flags go through
                // RemotePrefsAgent.
                if (PlayerPrefs.GetInt(PrefNamesInt.WasAppRated.ToString()) == 0)
                {
                    ExecuteActionOnLevels("SUCCESS_LEVELS_RATE_POPUP", PrefNamesInt.WasRatePopupDisplayed, () => ShowRatePopup());
                }
            }
        }

        private void ShowCrossPromo()
        {
            Debug.Log(">>>>Show Cross promo");
        }

        private void ShowRatePopup()
        {
            Debug.Log(">>>>Open Rate Popup");
            MenuManager.Instance.OpenMenu("RatePopup");
        }

        /// <summary>
        /// LevelIndex is zero-based and the remote values are one-based level numbers. Example: the
        /// remote key holds [3,5], LevelIndex is 2 and the mode is M. Level 3 matches, the key
        /// prefName+"M"+"3" reads 0, so it is set to 1 and the action runs; later visits read 1 and
        /// skip it.
        /// </summary>
        private void ExecuteActionOnLevels(string remoteKey, PrefNamesInt prefName, Action action)
        {
            if (action == null)
                return;
            int[] remoteParam = PluginManagerUtil.GetRemoteParamIntArray(remoteKey);
            if (remoteParam == null)
            {
                return;
            }
            for (int i = 0; i < remoteParam.Length; i++)
            {
                string prefNameLevel = prefName.ToString() + GameSettings.Instance.levelSettings.GameMode.ToString() + remoteParam[i];
                if (RemotePrefsAgent.GetInt(prefNameLevel) == 0 && GameManager.Instance.LevelIndex + 1 == remoteParam[i])
                {
                    RemotePrefsAgent.SetInt(prefNameLevel, 1);
                    action();
                }
            }
        }

        /// <summary>
        /// Ends any in-progress touches on DragObserver, if one exists.
        /// </summary>
        private void HandlePluginManagerMakePauseEvent()
        {
            if (DragObserver.Instance != null)
            {
                DragObserver.Instance.EndAllTouches();
            }
        }

        private void HandleBackFromBackground()
        {
            CheckStartsCount();
        }

        private void CheckStartsCount()
        {
            // LastActive is updated only when a start is counted, so the eight-hour window runs
            // from the last counted start rather than the last activity.
            if (IsNewStart())
            {
                StartsCount++;
                GameSettings.Instance.LastActive = DateTime.Now;
            }
        }

        private bool IsNewStart()
        {
            // Example: with LastActive at 07:00, a check at 15:00 gives exactly 8 hours and counts
            // as a new start, while one at 14:59 does not.
            return (DateTime.Now - GameSettings.Instance.LastActive).TotalHours >= 8f;
        }
    }
}
