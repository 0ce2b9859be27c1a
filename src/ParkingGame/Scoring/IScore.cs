/*
 * Score of a finished run; StatisticsManager copies StarCount, finalScore, isHighscore and isFirst
 * into each history entry.
 */
namespace ParkingGame.Scoring
{
    public interface IScore
    {
        int finalScore { get; set; }
        bool isHighscore { get; set; }
        bool isFirst { get; set; }
        bool AllStars { get; }
        int StarCount { get; }
        float ScoredTime { get; }

        void CalculatePoints();
        float CalculateStarsLimit();
        int CalculateStarsCount();
        int CalculateTimeScore();
    }
}
