namespace ParkingGame.Levels
{
    /// <summary>
    /// Keys of the parameters every level element saves besides its own.
    /// </summary>
    public enum LevelElementParameters
    {
        MinimumPerformanceClass
    }
}
