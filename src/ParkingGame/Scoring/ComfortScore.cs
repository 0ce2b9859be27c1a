/*
 * Scores a level from the current comfort points. A finished level gets the truncated points as
 * its score, plus zero to three stars from where the points sit between the comfort minimum and
 * maximum. Any other result gets zero for both.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Scoring
{
    public class ComfortScore : IScore
    {
        public bool AllStars
        {
            get { return StarCount == 3; }
        }

        public int finalScore { get; set; }
        public bool isFirst { get; set; }
        public bool isHighscore { get; set; }
        public float ScoredTime { get; set; }
        public int StarCount { get; set; }

        public void CalculatePoints()
        {
            // Only elapsed time is stored; penalty time is not added here.
            ScoredTime = GameManager.Instance.ElapsedTime;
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

        public int CalculateStarsCount()
        {
            float range = ComfortPoints.Instance.maxPoints - ComfortPoints.Instance.minPoints;
            float minimalLimit = (ComfortPoints.Instance.minPoints);
            float currentValue = ComfortPoints.Instance.currentPoints - ComfortPoints.Instance.minPoints;
            // Stars come from the offset above minPoints as a share of the range: with min 0 and
            // max 100, 85 points give 3 stars and 60 give 2.
            if (currentValue >= 0.8f * range)
                return 3;
            else if (currentValue >= 0.5f * range)
                return 2;
            else if (currentValue > minimalLimit)
                return 1;
            else
                return 0;
        }

        public float CalculateStarsLimit()
        {
            float range = ComfortPoints.Instance.maxPoints - ComfortPoints.Instance.minPoints;
            float currentValue = ComfortPoints.Instance.currentPoints - ComfortPoints.Instance.minPoints;
            // At or above the 3-star threshold it returns 1; below it, it returns the gap to the
            // next threshold relative to that threshold, so range 100 and offset 60 give (60 - 80)
            // / 80 = -0.25.
            if (currentValue >= 0.8f * range)
                return 1;
            else if (currentValue >= 0.5f * range)
                return (currentValue - 0.8f * range) / (0.8f * range);
            else
                return (currentValue - 0.5f * range) / (0.5f * range);
        }

        public int CalculateTimeScore()
        {
            Debug.Log((int)ComfortPoints.Instance.currentPoints);
            // The cast truncates toward zero, so 72.9 points score 72.
            return (int)ComfortPoints.Instance.currentPoints;
        }
    }
}
