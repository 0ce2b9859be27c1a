/*
 * StatisticsManager counts a fail for any result except Finished.
 */
namespace ParkingGame.Gameplay
{
    public enum GameResult
    {
        Finished = 0,
        Failed
    }
}
