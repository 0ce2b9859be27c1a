namespace ParkingGame.Levels
{
    /// <summary>
    /// Loads a scene through UnitySceneManager; the game scene plays the level set in
    /// Settings.GameSettings.
    /// </summary>
    public static class LevelLoader
    {
        public static void LoadLevel(string sceneName)
        {
            UnitySceneManager.LoadUnityScene(sceneName);
        }

        /// <summary>
        /// Shows the "Loading" menu first, then loads the scene.
        /// </summary>
        public static void LoadLevel1(string sceneName)
        {
            MenuManager.Instance.OpenMenu("Loading", false);
            LoadLevel(sceneName);
        }
    }
}
