/*
 * Scores a drift level from the points manager's total, rounded to an integer. A finished level
 * gets one to three stars against the shared 5000-point maximum. Any other result gets zero score
 * and zero stars.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Scoring
{
    public class DriftLevelScore : IScore
    {
        public int finalScore { get; set; }
        public bool isHighscore { get; set; }
        public bool isFirst { get; set; }

        public bool AllStars
        {
            get { return StarCount == 3; }
        }

        public int StarCount { get; private set; }

        public float ScoredTime { get; private set; }

        public void CalculatePoints()
        {
            // Penalty time is added to the recorded time, although the score itself comes from
            // points.
            ScoredTime = GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime;
            if (GameManager.Instance.GameResult == GameResult.Finished)
            {
                finalScore = CalculateTimeScore();
                StarCount = CalculateStarsCount();
            }
            else
            {
                finalScore = 0;
                StarCount = 0;
            }
        }

        public float CalculateStarsLimit()
        {
            int currentScore = CalculateTimeScore();
            float maxScore = LevelScoreValues.TimeScoreMax;
            float middleScore = LevelScoreValues.TimeScoreMax * 0.5f;
            // Above the maximum it returns the surplus as a share of it, so 6000 points give 0.2.
            // In the 2-star band, 3000 points give (3000 - 2500) / 2500 = 0.2. Below 2500 it
            // returns 1.
            if (currentScore >= maxScore)
                return (currentScore - maxScore) / maxScore;
            else if (currentScore >= middleScore)
                return (currentScore - middleScore) / (maxScore - middleScore);
            else
                return 1;
        }

        public int CalculateStarsCount()
        {
            int currentScore = CalculateTimeScore();
            float maxScore = LevelScoreValues.TimeScoreMax;
            float middleScore = LevelScoreValues.TimeScoreMax * 0.5f;
            // A finished run never gets fewer than one star here.
            if (currentScore >= maxScore)
                return 3;
            else if (currentScore >= middleScore)
                return 2;
            else
                return 1;
        }

        public int CalculateTimeScore()
        {
            float score = PointsManager.Instance.GetTotalPoints();
            return Mathf.RoundToInt(score);
        }
    }
}
