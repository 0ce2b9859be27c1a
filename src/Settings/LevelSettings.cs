/*
 * Holds the chosen level, scenery, game mode, vehicle and difficulty. Each setter stores its value
 * and raises its own change event, and the GameMode setter also reloads the mode configuration.
 * The SceneryName and VehicleType getters prefer values from the loaded mode configuration: first
 * the entry for this level, then the mode-wide value, then the stored field. Because of this, a
 * value read back can differ from the value that was set.
 */
using System;

namespace Settings
{
    [Serializable]
    public class LevelSettings
    {
        /// <summary>
        /// Also the key used for lookups in the per-level configuration.
        /// </summary>
        private string levelName = "level01";
        private string sceneryName = string.Empty;
        private GameplayType gameplayType;
        private GameMode gameMode;
        private GameDifficulty gameDifficulty;
        private VehicleType vehicleType;

        public GameplayType GameplayType
        {
            get { return gameplayType; }
            set
            {
                gameplayType = value;
                OnGameplayTypeChanged(gameplayType);
            }
        }

        public string LevelName
        {
            get { return levelName; }
            set
            {
                levelName = value;
                OnSettingChanged();
            }
        }

        public string SceneryName
        {
            get { return GetSceneryName(); }
            set
            {
                sceneryName = value;
                OnSettingChanged();
            }
        }


        public GameMode GameMode
        {
            get { return gameMode; }
            set
            {
                gameMode = value;
                // The config is loaded before the events fire, so GameModeChanged listeners
                // already see the new ModeConfig, and VehicleType or SceneryName reads resolve
                // against it.
                ParkingGame.GameConfiguration.GameConfigDataManager.Instance.LoadGameModeConfig(gameMode);
                OnGameModeChanged(value);
                OnSettingChanged();
            }
        }

        public VehicleType VehicleType
        {
            get { return GetVehicleType(); }
            set
            {
                vehicleType = value;
                OnVehicleTypeChanged(value);
                OnSettingChanged();
            }


        }
        public GameDifficulty GameDifficulty
        {
            get { return gameDifficulty; }
            set
            {
                gameDifficulty = value;
                OnGameDifficultyChanged(value);
                OnSettingChanged();
            }
        }

        public event Action<GameplayType> GameplayTypeChanged;
        public event Action<GameMode> GameModeChanged;
        public event Action<VehicleType> VehicleTypeChanged;
        public event Action<GameDifficulty> GameDifficultyChanged;

        /// <summary>
        /// Unset enum fields hold 0. When 0 is not a defined member, the first value returned by
        /// Enum.GetValues is used instead. The mode config is loaded directly rather than through
        /// the setter, so no events fire. gameplayType is not checked.
        /// </summary>
        public LevelSettings ()
        {
          
            gameDifficulty = GameDifficulty.Normal;

            if (!Enum.IsDefined(typeof(VehicleType), vehicleType))
            {
                vehicleType = GetFirstDefinedEnum<VehicleType>();
            }

            if(!Enum.IsDefined(typeof(GameMode), gameMode))
            {
                gameMode = GetFirstDefinedEnum<GameMode>();
            }

            ParkingGame.GameConfiguration.GameConfigDataManager.Instance.LoadGameModeConfig(gameMode);
        }

        /// <summary>
        /// Copies the stored fields, not the config-resolved getter values. Subscribers are not
        /// carried over, and no mode config is loaded.
        /// </summary>
        public LevelSettings(LevelSettings levelSettings)
        {
            levelName = levelSettings.levelName;
            sceneryName = levelSettings.sceneryName;
            vehicleType = levelSettings.vehicleType;
            gameMode = levelSettings.gameMode;
            gameDifficulty = levelSettings.gameDifficulty;
        }

        /// <summary>
        /// Example: if the "level01" entry has an empty scenery and the mode has "X", the result is
        /// "X". With no config loaded, the stored field is returned, which is empty by default.
        /// </summary>
        private string GetSceneryName()
        {
            ParkingGame.GameConfiguration.GameModeConfig modeConfig = ParkingGame.GameConfiguration.GameConfigDataManager.Instance.ModeConfig;

            if(modeConfig != null)
            {
                ParkingGame.GameConfiguration.ModeLevelConfig gameLevelConfig;

                if(modeConfig.LevelsConfig != null && modeConfig.LevelsConfig.TryGetValue(LevelName, out gameLevelConfig) &&
                    !string.IsNullOrEmpty(gameLevelConfig.SceneryName) )
                {
                    return gameLevelConfig.SceneryName;
                }

                if(!string.IsNullOrEmpty(modeConfig.SceneryName))
                {
                    return modeConfig.SceneryName;
                }
            }

            return sceneryName;
        }
        /// <summary>
        /// Uses the same lookup order as GetSceneryName, but a candidate is accepted only when
        /// Enum.IsDefined confirms it, so an undefined number in the config is skipped.
        /// </summary>
        private VehicleType GetVehicleType ()
        {
            ParkingGame.GameConfiguration.GameModeConfig modeConfig = ParkingGame.GameConfiguration.GameConfigDataManager.Instance.ModeConfig;

            if(modeConfig != null)
            {
                ParkingGame.GameConfiguration.ModeLevelConfig gameLevelConfig;

                if (modeConfig.LevelsConfig != null && modeConfig.LevelsConfig.TryGetValue(LevelName, out gameLevelConfig) &&
                    Enum.IsDefined(typeof(VehicleType), gameLevelConfig.VehicleType))
                {
                    return gameLevelConfig.VehicleType;
                }

                if (Enum.IsDefined(typeof(VehicleType), modeConfig.VehicleType))
                {
                    return modeConfig.VehicleType;
                }
            }

            return vehicleType;
        }


        /// <summary>
        /// Throws when T is not an enum, and returns default(T) for an enum with no members.
        /// </summary>
        private T GetFirstDefinedEnum<T>() where T : struct
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            Array definedValues = Enum.GetValues(typeof(T));
            if (definedValues.Length > 0)
            {
                return (T)definedValues.GetValue(0);
            }
            else return default(T);
        }


        public bool IsModeSandbox()
        {
            // Every mode whose value is at or above the member named "Sandbox" counts: if Sandbox
            // is 3, a mode with value 4 also returns true. Without such a member, the result is
            // false.
            return Enum.IsDefined(typeof(GameMode), "Sandbox") && GameMode >= (GameMode)Enum.Parse(typeof(GameMode), "Sandbox");
        }

        private void OnGameplayTypeChanged(GameplayType gameType)
        {
            if (GameplayTypeChanged != null)
            {
                GameplayTypeChanged(gameType);
            }
        }

        private void OnGameModeChanged(GameMode gameMode)
        {
            if (GameModeChanged != null)
            {
                GameModeChanged(gameMode);
            }
        }

        private void OnVehicleTypeChanged(VehicleType vehicleType)
        {
            if (VehicleTypeChanged != null)
            {
                VehicleTypeChanged(vehicleType);
            }
        }

        private void OnGameDifficultyChanged(GameDifficulty gameDifficulty)
        {
            if (GameDifficultyChanged != null)
            {
                GameDifficultyChanged(gameDifficulty);
            }
        }

        private void OnSettingChanged()
        {
        }
    }
}
