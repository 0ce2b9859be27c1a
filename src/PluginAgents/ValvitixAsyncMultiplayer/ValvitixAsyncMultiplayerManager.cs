/*
 * Connects the game to an asynchronous multiplayer flow through one private static instance,
 * reached by static wrappers. To play a challenge, the code parses its primary and category
 * strings into MultiplayerData, writes mode, level and vehicle into GameSettings, and loads the
 * game scene. When GameManager starts, ghost recording and playback are set up, and the opponent's
 * ghost is loaded from the challenge bytes once the vehicle loads. When a game ends, the result,
 * time, level data and recorded ghost are packed into a score report. lastMatchData is shared
 * between these steps: PlayChallenge writes it and HandleVehicleLoaded reads it, so PlayChallenge
 * has to run first.
 */
using CyroRex;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Settings;

namespace PluginAgents.ValvitixAsyncMultiplayer
{
    public class ValvitixAsyncMultiplayerManager
    {
        /// <summary>
        /// Created at type initialization; every static entry point forwards to it.
        /// </summary>
        private static readonly ValvitixAsyncMultiplayerManager instance = new ValvitixAsyncMultiplayerManager();


        public static event Action MultiplayerInitializedEvent;

        public static bool IsInitialized { get => false; }

        /// <summary>
        /// Null until a challenge is played; it is set before the game scene loads.
        /// </summary>
        private MultiplayerData lastMatchData;
        /// <summary>
        /// Counts disable calls minus enable calls and is used only for logging.
        /// </summary>
        private int touchCounter;


        private ValvitixAsyncMultiplayerManager()
        {
        }

        public static void Init()
        {
            instance.init();
        }

        protected void init()
        {
        }

        /// <summary>
        /// A failed game reports score 0 with the text "Unfinished". Any other result reports
        /// GameManager's final score and a time formatted from elapsed plus penalty time, e.g.
        /// elapsed 62 plus penalty 5 is formatted from 67. Ghost bytes are attached only when a
        /// GhostManager exists and returns a recording; otherwise secondaryData stays null.
        /// </summary>
        protected void reportAsyncMultiplayerScore(GameResult result)
        {
            int score = 0;
            string scoreText = "Unfinished";

            if (result != GameResult.Failed)
            {
                score = GameManager.Instance.Score.finalScore;
                scoreText = TextUtils.TimeFormater(GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime);
            }

            // Captures the current level settings and UnityEngine.Random.seed; of these, only
            // vehicle and seed go into the reported primary string.
            var data = new MultiplayerData() {
                levelName = GameSettings.Instance.levelSettings.LevelName,
                gameMode = GameSettings.Instance.levelSettings.GameMode,
                enemyVehicle = GameSettings.Instance.levelSettings.VehicleType,
                randomSeed = UnityEngine.Random.seed
            };

            byte[] ghostData = null;
            if (GhostManager.Instance != null)
            {
                var ghostRecords = GhostManager.Instance.GetRecordedGhost();
                if (ghostRecords != null)
                {
                    ghostData = Serializer.Serialize(ghostRecords);
                }
            }

            Debug.Log(">>> REPORTING SCORE WITH PRIMARY DATA: " + data.GeneratePrimaryData());

            reportAsyncMultiplayerScore(
                score,
                scoreText,
                GameSettings.Instance.levelSettings.LevelName,
                data.GeneratePrimaryData(),
                ghostData
            );
        }
        protected void reportAsyncMultiplayerScore(int score, string scoreText, string category, string primaryData = null, byte[] secondaryData = null)
        {
            Debug.Log("£££££££££££££ VALVITIX ASYNC MULTI REPORT SCORE " + score);
        }

        public static void StartMultiplayerGame()
        {
            instance.startMultiplayerGame();
        }

        protected void startMultiplayerGame()
        {
            Debug.Log("£££££££££££££ ASYNC MULTI START GAME");
            if (IsInitialized)
            {
            }
        }

        public static bool IsMultiplayerAvailable()
        {
            return instance.isMultiplayerAvailable();
        }
        protected bool isMultiplayerAvailable()
        {
            return IsInitialized;
        }

        private void HandleLoadSceneFinished(string sceneName)
        {
            // Scene loads outside async multiplayer are ignored.
            if (GameSettings.Instance.levelSettings.GameplayType != GameplayType.AsyncMultiplayer)
                return;

            Debug.Log(">>> MULTIPLAYER SCENE LOADING FINISHED " + sceneName);

            // waiting for animation event
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
            {
                // The report waits for the end-game animation's AnimationFinished when the scene
                // has that animation, and for GameFinished otherwise.
                if (GameManager.Instance.EndGameAnimation != null)
                {
                    GameManager.Instance.EndGameAnimation.AnimationFinished += HandleGameFinished;
                }
                else
                {
                    GameManager.Instance.GameFinished += HandleGameFinished;
                }
            }
        }

        private void HandleLoadSceneStarted(string sceneName)
        {
        }


        private void HandleGameFinished()
        {
            Debug.Log("GAME FINISHED IN GAMEPLAY TYPE: " + GameSettings.Instance.levelSettings.GameplayType);

            // Reports single player games as well as async multiplayer ones; any other gameplay
            // type reports nothing.
            if (GameSettings.Instance.levelSettings.GameplayType == GameplayType.AsyncMultiplayer
                || GameSettings.Instance.levelSettings.GameplayType == GameplayType.SinglePlayer)
            {
                reportAsyncMultiplayerScore(GameManager.Instance.GameResult);
            }
        }

        protected void PlayChallenge(bool isChallenged, string primaryData, byte[] additionalData, float? score, string opponentName, Sprite profilePicture, string category, string avatar)
        {
            // The Loading menu opens at once; all other work runs after the delay in
            // WaitForAnimationFinishAndExecute.
            MenuManager.Instance.OpenMenu("Loading");

            CoroutineHost.HostCoroutine(
                    WaitForAnimationFinishAndExecute(() =>
                    {
                        Debug.Log(">>>>> PLAY CHALLENGE:  isChallenged = " + isChallenged +
                            ", category = " + category +
                            ", primaryData = " + primaryData +
                            ", additionalData.Length = " + (additionalData?.Length ?? 0) +
                            ", score = " + score +
                            ", opponentName = " + opponentName);


                        // If the primary string fails to parse, vehicle and seed stay at their
                        // default of 0 and only the category is parsed again. For example, primary
                        // "abc" with a category whose first part names a GameMode still yields
                        // that mode and level.
                        if (!MultiplayerData.TryParsePrimaryData(primaryData, category, out lastMatchData))
                        {
                            lastMatchData = new MultiplayerData();
                            if (!MultiplayerData.TryParseCategory(category, out lastMatchData.gameMode, out lastMatchData.levelName))
                            {
                                Debug.LogError("Category parsing error. Cannot parse '" + category + "' into valid category");
                            }
                        }

                        // The ghost bytes are kept on either parse path so that
                        // HandleVehicleLoaded can read them.
                        lastMatchData.additionalData = additionalData;

                        GameSettings.Instance.levelSettings.GameplayType = GameplayType.AsyncMultiplayer;
                        GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
                        GameSettings.Instance.levelSettings.GameMode = lastMatchData.gameMode;
                        GameSettings.Instance.levelSettings.LevelName = lastMatchData.levelName;

                        // The avatar must be the exact name of a VehicleType, or the player's
                        // current vehicle stays. A null avatar also keeps the current vehicle.
                        if (avatar != null && Enum.IsDefined(typeof(VehicleType), avatar))
                        {
                            GameSettings.Instance.levelSettings.VehicleType = (VehicleType)Enum.Parse(typeof(VehicleType), avatar);
                        }

                        // Removing the handler before adding it keeps exactly one subscription,
                        // even if PlayChallenge runs twice before the game starts.
                        GameManager.InstanceInit -= HandleInstanceInit;
                        GameManager.InstanceInit += HandleInstanceInit;

                        LevelLoader.LoadLevel(UnitySceneManager.GameSceneName);
                    })
                );
        }

        protected void BackFromBattleScreen()
        {
            // The Loading menu opens only when leaving the game scene; the delayed step runs
            // either way.
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
            {
                MenuManager.Instance.OpenMenu("Loading");
            }

            CoroutineHost.HostCoroutine(
                WaitForAnimationFinishAndExecute(() =>
                {
                    Debug.Log(">>>> AMPWF BackFromBattleScreen");
                    if (GameManager.Instance != null)
                    {
                        Debug.Log(GameManager.Instance.GameState);
                        // The condition reduces to a state of EndGameAnimation, EndGameScreen or
                        // EndGameStory; only in those states does the menu scene load, and any
                        // other state leaves the scene as it is.
                        if (!(GameManager.Instance.GameState != GameState.EndGameAnimation
                                && GameManager.Instance.GameState != GameState.EndGameScreen)
                            || GameManager.Instance.GameState== GameState.EndGameStory
                            )
                        {
                            LevelLoader.LoadLevel(UnitySceneManager.MenuSceneName);
                        }
                    }
                })
                );

        }

        /// <summary>
        /// A null action ends the coroutine at once with no wait. Otherwise the 0.35 s wait runs as
        /// its own hosted coroutine, and the action runs when it completes.
        /// </summary>
        protected IEnumerator WaitForAnimationFinishAndExecute(Action action)
        {
            if (action != null)
            {
                yield return CoroutineHost.HostCoroutine(Util.WaitForSecondsRealTime(0.35f)); // desynchronize with closing of menu
                action();
            }
        }

        private void HandleInstanceInit()
        {
            // Unsubscribing first means this setup runs once for each subscription made by
            // PlayChallenge.
            GameManager.InstanceInit -= HandleInstanceInit;

            if (GhostManager.Instance != null)
            {
                // The ghost manager records the player and plays a ghost from the start, skips
                // saving at game end, and skips loading a stored ghost asset, because the
                // opponent's ghost comes from the challenge bytes.
                GhostManager.Instance.recordOnStart = true;
                GhostManager.Instance.playOnStart = true;
                GhostManager.Instance.saveOnGameFinish = false;
                GhostManager.Instance.loadGhostAssetOnStart = false;

                // Uses the same remove-then-add pattern; without a GhostManager nothing subscribes
                // here, so no ghost is loaded.
                GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
                GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
            }
        }

        private void HandleVehicleLoaded()
        {
            // With no challenge bytes nothing changes. Bytes that deserialize to null remove any
            // existing ghost car instead of loading one.
            if (lastMatchData.additionalData != null)
            {
                var dataTable = Serializer.Deserialize<GhostRecordsTable>(lastMatchData.additionalData);
                if (dataTable != null)
                {
                    GhostManager.Instance.LoadGhost(lastMatchData.enemyVehicle, dataTable);
                }
                else
                {
                    if (GhostManager.Instance.ghostCar != null)
                    {
                        GhostManager.Instance.DestroyCurrentGhost();
                    }
                }
            }
        }

        private void HandleAMPWFInitializedEvent()
        {
            OnMultiplayerInitialized();
        }

        private void HandleDisableTouchesInGame()
        {
            // Each call sets BlockTouches directly, so a single enable unblocks touches even after
            // two disables, leaving the counter at 1.
            touchCounter++;
            DragObserver.BlockTouches = true;
            Debug.Log("AMPWF Block Touches " + touchCounter);
        }

        private void HandleEnableTouchesInGame()
        {
            touchCounter--;
            DragObserver.BlockTouches = false;
            Debug.Log("AMPWF Unblock Touches " + touchCounter);
        }

        private MultiplayerData SelectRandomMatchData()
        {
            var result = new MultiplayerData();

            var possibleGameModes = Enum.GetValues(typeof(GameMode)).OfType<GameMode>().ToList();

            // Removal walks backwards so that RemoveAt never shifts entries that have not been
            // checked yet.
            if (ValvitixAsyncMultiplayerData.ignoredGameModes != null && ValvitixAsyncMultiplayerData.ignoredGameModes.Length > 0)
            {
                for (int i = possibleGameModes.Count - 1; i >= 0; i--)
                {
                    if (ValvitixAsyncMultiplayerData.ignoredGameModes.Contains(possibleGameModes[i]))
                    {
                        possibleGameModes.RemoveAt(i);
                    }
                }
            }

            // Range(int, int) excludes its upper bound, so with 4 modes the index falls between 0
            // and 3. An empty list gives index 0, and the indexing then throws.
            var randomGameModeId = UnityEngine.Random.Range(0, possibleGameModes.Count);
            result.gameMode = possibleGameModes[randomGameModeId];


            var possibleLevels = LevelDataManager.Instance.GetLevelList(result.gameMode).ToList();

            if (ValvitixAsyncMultiplayerData.ignoredLevels != null && ValvitixAsyncMultiplayerData.ignoredLevels.Length > 0)
            {
                for (int i = possibleLevels.Count - 1; i >= 0; i--)
                {
                    for (int j = 0; j < ValvitixAsyncMultiplayerData.ignoredLevels.Length; j++)
                    {
                        var ignored = ValvitixAsyncMultiplayerData.ignoredLevels[j];
                        // A level is dropped only when an ignore entry matches both its mode and
                        // its name; break stops at the first match so the removed index is not
                        // read again.
                        if (ignored.gameMode == result.gameMode && ignored.levelName == possibleLevels[i])
                        {
                            possibleLevels.RemoveAt(i);
                            break;
                        }
                    }


                }

            }

            // The same exclusive bound applies: 10 levels give an index from 0 to 9.
            var randomLevelId = UnityEngine.Random.Range(0, possibleLevels.Count);
            result.levelName = possibleLevels[randomLevelId];

            return result;
        }

        private void OnMultiplayerInitialized()
        {
            // The null check skips raising the event when no handler is attached.
            if (MultiplayerInitializedEvent != null)
            {
                MultiplayerInitializedEvent();
            }
        }
    }
}
