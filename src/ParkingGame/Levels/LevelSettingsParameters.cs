namespace ParkingGame.Levels
{
    /// <summary>
    /// Keys of LevelSettings.LevelParameters.
    /// </summary>
    public enum LevelSettingsParameters
    {
        DefaultTimeLimit
    }
}
