/*
 * Scores a timed level by comparing the run's time, penalties included, with the level's best
 * time. Matching the best time gives exactly the 5000-point maximum. Stars and star progress use
 * the same 5000 and 2500 thresholds as the drift score.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Scoring
{
    public static class LevelScoreValues
    {
        public static readonly int TimeScoreMax = 5000;
        /// <summary>
        /// Never assigned, so it stays at zero.
        /// </summary>
        public static readonly int TimeScoreMin;
    }

    public class LevelScore : IScore
    {
        public static float pointMultiplier = 100.0f;

        public int finalScore { get; set; }
        public bool isHighscore { get; set; }
        public bool isFirst { get; set; }
        public bool isGold;

        public bool AllStars
        {
            get { return StarCount == 3; }
        }

        public int StarCount { get; private set; }

        public float ScoredTime { get; private set; }

        public void CalculatePoints()
        {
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
            // With 4000 points it returns (4000 - 2500) / 2500 = 0.6.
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
            // A run at or under the best time scores at least 5000 and so gets 3 stars.
            if (currentScore >= maxScore)
                return 3;
            else if (currentScore >= middleScore)
                return 2;
            else
                return 1;
        }

        public int CalculateTimeScore()
        {
            float bestTime = GameManager.Instance.BestTime;
            float currentTime = GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime;

            // Score scales with best time over run time: best 30 s and run 40 s give 5000 * 0.75 =
            // 3750, which is two stars; a run faster than the best exceeds 5000.
            float score = LevelScoreValues.TimeScoreMax;
            // Times of 0.05 s or less are replaced by 0.1 s, so the division never uses a zero or
            // tiny divisor.
            if (currentTime > 0.05f)
                score = score * (bestTime / currentTime);
            else
                score = score * (bestTime / 0.1f);
            return Mathf.RoundToInt(score);
        }
    }
}
