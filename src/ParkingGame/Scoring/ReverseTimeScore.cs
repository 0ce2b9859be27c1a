/*
 * Scores a timed level where lower time is better: the scored time is elapsed time plus penalty
 * time from the game manager. Only a finished game earns points and stars; any other result scores
 * 0 with 0 stars. Stars and points are both measured against the level's best and limit times.
 */
using UnityEngine;

namespace ParkingGame.Scoring
{
    public class ReverseTimeScore : IScore
    {
        public static float pointMultiplier = 100f;
        public int finalScore { get; set; }
        public bool isHighscore { get; set; }
        public bool isFirst { get; set; }
        /// <summary>
        /// True only for a three-star result.
        /// </summary>
        public bool AllStars { get => this.StarCount == 3; }
        public int StarCount { get; private set; }

        // accounts for penalties
        public float ScoredTime { get; private set; }

        public bool isGold;

        public void CalculatePoints()
        {
            // Penalties are added to the clock, so 50 s elapsed plus 8 s penalty scores as 58 s.
            this.ScoredTime = Gameplay.GameManager.Instance.ElapsedTime + Gameplay.GameManager.Instance.PenaltyTime;

            if (Gameplay.GameManager.Instance.GameResult == Gameplay.GameResult.Finished)
            {
                this.finalScore = this.CalculateTimeScore();
                this.StarCount = this.CalculateStarsCount();
            }
            else
            {
                this.finalScore = 0;
                this.StarCount = 0;
            }
        }

        /// <summary>
        /// Returns how far the time sits inside its star band. With best 60 and limit 120 the
        /// two-star cutoff is 90: 30 s gives (60-30)/60 = 0.5, 75 s gives (90-75)/90 ≈ 0.17, and
        /// over 90 s gives 1.
        /// </summary>
        public float CalculateStarsLimit()
        {
            float currentTime = Gameplay.GameManager.Instance.ElapsedTime + Gameplay.GameManager.Instance.PenaltyTime;
            float timeSpan = Gameplay.GameManager.Instance.TimeLimitDefault - Gameplay.GameManager.Instance.BestTimeDefault;

            float firstMaxTime = Gameplay.GameManager.Instance.BestTimeDefault;
            float secondMaxTime = Gameplay.GameManager.Instance.BestTimeDefault + timeSpan / 2f;

            if (currentTime <= firstMaxTime)
            {
                return (firstMaxTime - currentTime) / firstMaxTime;
            }
            else if (currentTime <= secondMaxTime)
            {
                return (secondMaxTime - currentTime) / secondMaxTime;
            }
            else
            {
                return 1f;
            }
        }

        public int CalculateStarsCount()
        {
            float currentTime = Gameplay.GameManager.Instance.ElapsedTime + Gameplay.GameManager.Instance.PenaltyTime;
            // Three stars up to the best time, two up to halfway between best and limit, one
            // beyond. Best 60 and limit 120 give 50 s → 3, 80 s → 2, 100 s → 1.
            float timeSpan = Gameplay.GameManager.Instance.TimeLimitDefault - Gameplay.GameManager.Instance.BestTimeDefault;

            float firstMaxTime = Gameplay.GameManager.Instance.BestTimeDefault;
            float secondMaxTime = Gameplay.GameManager.Instance.BestTimeDefault + timeSpan / 2f;

            if (currentTime <= firstMaxTime)
            {
                return 3;
            }
            else if (currentTime <= secondMaxTime)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        public int CalculateTimeScore()
        {
            float referenceTime = Gameplay.GameManager.Instance.BestTimeDefault;
            float currentTime = Gameplay.GameManager.Instance.ElapsedTime + Gameplay.GameManager.Instance.PenaltyTime;

            if (currentTime > 0f)
            {
                // Scales the maximum by best/current. Hitting the best time gives TimeScoreMax,
                // twice the best gives half, and faster than the best exceeds the maximum; a
                // non-positive time gives 0.
                return Mathf.RoundToInt(LevelScoreValues.TimeScoreMax * referenceTime / currentTime);
            }
            else
            {
                return 0;
            }
        }
    }
}
