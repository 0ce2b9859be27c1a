/*
 * Locked stops MissionButton loading; Gold counts toward StatisticsManager's golden levels.
 */
namespace ParkingGame.Scoring
{
    public enum LevelState
    {
        Locked,
        Unlocked,
        Gold,
        Undiscovered
    }
}
