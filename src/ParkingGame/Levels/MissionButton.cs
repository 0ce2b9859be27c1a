/*
 * Holds a mission's level data as plain properties and hooks its own button-up event in Awake.
 * Loading writes LevelName into GameSettings, then opens the game scene through
 * LevelLoader.LoadLevel1, which shows the Loading menu first; a Locked State returns before
 * anything changes.
 */
using ParkingGame.Scoring;
using Settings;

namespace ParkingGame.Levels
{
    /// <summary>
    /// A mission on the mission list. Releasing it plays its level unless the level is locked.
    /// </summary>
    public class MissionButton : Button, ILevelButton
    {
        public LevelState State { get; set; }

        public string LevelName { get; set; }

        public int Score { get; set; }

        public int StarCount { get; set; }

        public float Time { get; set; }

        public string Description { get; set; }

        public int Reward { get; set; }

        public float Distance { get; set; }

        protected override void Awake()
        {
            base.Awake();
            ButtonUp += HandleButtonUp;
        }

        private void HandleButtonUp(Button button)
        {
            LoadLevel();
        }

        public void LoadLevel()
        {
            if (State == LevelState.Locked)
            {
                return;
            }

            // Set before loading, so the game scene finds the chosen level.
            GameSettings.Instance.levelSettings.LevelName = LevelName;
            LevelLoader.LoadLevel1(UnitySceneManager.GameSceneName);
        }
    }
}
