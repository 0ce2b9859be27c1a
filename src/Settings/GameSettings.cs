/*
 * A lazily created singleton that holds the active level settings together with a separate loaded
 * copy. ResetLevelSettingsToLoaded restores the active settings from that copy.
 */
using System;

namespace Settings
{
    [Serializable]
    public class GameSettings
    {
        private static GameSettings instance;

        public LevelSettings levelSettings;
        /// <summary>
        /// A separate instance. Copying back goes through the property setters, so each field
        /// raises its change event and GameMode reloads the mode configuration.
        /// </summary>
        public LevelSettings loadedLevelSettings;

        public int CurrentHint { get; set; }

        public DateTime LastActive { get; set; }

        public static GameSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameSettings();
                }
                return instance;
            }
        }

        private GameSettings()
        {
            levelSettings = new LevelSettings();
            loadedLevelSettings = new LevelSettings();
        }

        public void ResetLevelSettingsToLoaded()
        {
            levelSettings.GameMode = loadedLevelSettings.GameMode;
            levelSettings.GameDifficulty = loadedLevelSettings.GameDifficulty;
            levelSettings.LevelName = loadedLevelSettings.LevelName;
            levelSettings.VehicleType = loadedLevelSettings.VehicleType;
        }
    }
}
