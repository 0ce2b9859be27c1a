/*
 * Evaluates achievement conditions against StatisticsData through check methods that match
 * CompletionCheckDelegate. Checks for counters and distances turn the current value into a
 * percentage of the target in completionConditionParameter (Clamp01 of value/target, times 100)
 * and pass it to RegisterAchievement with that progress. Threshold checks go through the generic
 * comparer helpers instead. Those helpers set wasAchieved the first time the condition holds,
 * register the achievement at 100 and return true, and from then on they return false. Each check
 * unboxes completionConditionParameter to the exact type it expects, so the stored parameter's
 * boxed type must match.
 */
using System;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using ParkingGame.Statistics;
using UnityEngine;

namespace ParkingGame.Achievements {
    public class AchievementManager {
        void InitAchievements() {

        }

        //Completion check Methods
        /*
         * The method passed as a completion check must have signature consistent with CompletionCheckDelegate
         * (accept an Achievement object which contain achievement Name and Completion Condition
         * as well as a StatisticsData object, from which we use Game and Current Level Stats)
         * and return bool whether achievement was completed or not.
         */
        bool CompletedLevelsCheck(Achievement achievement, StatisticsData stats) {
            // With levelsMin1Stars = 5 and a target of 20, progress is 25. The return value is
            // true only when the count equals the target exactly, so a count past the target
            // returns false.
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.levelsMin1Stars / (int)achievement.completionConditionParameter)) * 100f);

            return stats.GameStatTotal.levelsMin1Stars == (int)achievement.completionConditionParameter;
        }

        bool ThreeStarLevelsCountCheck(Achievement achievement, StatisticsData stats) {
            // Reports progress only. This check and the other progress-only checks below always
            // return false.
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.levels3Stars / (int)achievement.completionConditionParameter)) * 100f);

            return false;
        }

        bool GoldenLevelsCountCheck(Achievement achievement, StatisticsData stats) {
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.levelsGolden / (int)achievement.completionConditionParameter)) * 100f);

            return false;
        }

        bool StarCountCheck(Achievement achievement, StatisticsData stats) {
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.starCount / (int)achievement.completionConditionParameter)) * 100f);

        return stats.GameStatTotal.starCount == (int)achievement.completionConditionParameter;
        }

        bool LastLevelStarCountCheck(Achievement achievement, StatisticsData stats) {
            // Delegates to ValueGreaterComparer, so completion needs the last score's StarCount to
            // be at least the target, and the target must be boxed as the same type as StarCount.
            return ValueGreaterComparer(achievement, stats.GetLastScore().StarCount);
        }

        bool LevelScoreCheck(Achievement achievement, StatisticsData stats) {
            return ValueGreaterComparer(achievement, stats.GetLastScore().Score);
        }

        /// <summary>
        /// Expects an int[] of {targetScore, levelsTotal} and counts the levels of the current mode
        /// whose best score reaches targetScore.
        /// </summary>
        bool LevelsScoreCheck(Achievement achievement, StatisticsData stats) {
            var successCounter = 0;
            var completionParam = (int[])achievement.completionConditionParameter;
            // A null parameter or one with fewer than two entries returns before any progress is
            // reported.
            if(completionParam == null || completionParam.Length < 2) {
                return false;
            }

            var targetScore = completionParam[0];
            var levelsTotal = completionParam[1];
            foreach(var levelScore in GameManager.Instance.CurrentModeScoreData)
            {
                if(levelScore.ScoreBest >= targetScore){
                    successCounter++;
                    // Stopping at levelsTotal keeps the counter from exceeding it, so the equality
                    // test below works. With {5000, 3} and best scores 6000, 4000, 5000, 7000, the
                    // count reaches 3 at the fourth level, progress is 100 and the check returns
                    // true.
                    if(successCounter >= levelsTotal){
                        break;
                    }
                }
            }
            RegisterAchievement(achievement, (Mathf.Clamp01((float)successCounter / levelsTotal)) * 100f);

            return successCounter == levelsTotal;
        }

        bool LevelFailCheck(Achievement achievement, StatisticsData stats) {
            // True only when the last score equals the target exactly, for example a target of 0.
            return ValueEqualComparer(achievement, stats.GetLastScore().Score);
        }

        bool ImprovemenetCheck(Achievement achievement, StatisticsData stats) {
            var currentHistoryScore = stats.GetLastScore();
            // The parameter must be a boxed bool. With true, this completes on a new highscore for
            // a level that was not being played for the first time.
            return ValueEqualComparer(achievement, currentHistoryScore.WasHighscore && !currentHistoryScore.PlayedFirstTime);
        }

        bool ImprovemenetImmediateCheck(Achievement achievement, StatisticsData stats) {
            // Needs at least two history entries. It only counts when the last two runs share
            // level, difficulty and vehicle, meaning an immediate retry that beat the previous
            // best.
            if(stats.LevelHistory.Count > 1) {
                var currentHistoryScore = stats.GetLastScore();
                var prevHistoryScore = stats.LevelHistory[stats.LevelHistory.Count - 2];
                if( currentHistoryScore.LevelName == prevHistoryScore.LevelName && 
                    currentHistoryScore.GameDifficulty == prevHistoryScore.GameDifficulty && 
                    currentHistoryScore.Vehicle == prevHistoryScore.Vehicle ) 
                {
                    return ValueEqualComparer(achievement, currentHistoryScore.WasHighscore && !currentHistoryScore.PlayedFirstTime);
                }
            }
            return false;
        }

        bool FailCountCheck(Achievement achievement, StatisticsData stats) {
            // Reads the per-level fail counter, not a game total.
            return ValueGreaterComparer(achievement, stats.currentLevelStats.FailsCount);
        }

        bool LastScoreRangeCheck(Achievement achievement, StatisticsData stats) {
            var currentHistoryScore = stats.GetLastScore();
            // A zero score never counts, even when zero lies inside the range.
            if(currentHistoryScore.Score == 0) {
                return false;
            }
            // The parameter must be a two-element array of Score's type holding min and max, both
            // inclusive. With {100, 200}, a score of 150 completes.
            return ValueInRangeComparer(achievement, currentHistoryScore.Score);
        }

        bool ModeTotalScoreCheck(Achievement achievement, StatisticsData stats) {
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.totalModeScore / (int)achievement.completionConditionParameter)) * 100f);
            return false;
        }

        bool Runs3StarsCheck(Achievement achievement, StatisticsData stats) {
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.runs3Stars / (int)achievement.completionConditionParameter)) * 100f);
            return false;
        }

        bool Runs2StarsCheck(Achievement achievement, StatisticsData stats) {
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.runs2Stars / (int)achievement.completionConditionParameter)) * 100f);
            return false;
        }


        bool ReverseDriveCheck(Achievement achievement, StatisticsData stats) {
            // Distance checks divide by a float, so their parameter must be a boxed float, while
            // the count checks above need a boxed int.
            RegisterAchievement(achievement, (Mathf.Clamp01(stats.currentCarStats.DistanceReverse / (float)achievement.completionConditionParameter)) * 100f);
            return false;
        }

        bool ForwardsDriveCheck(Achievement achievement, StatisticsData stats) {
            Debug.Log(stats.currentCarStats.Distance + ":" + (Mathf.Clamp01(stats.currentCarStats.Distance / (float)achievement.completionConditionParameter)) * 100f);
            RegisterAchievement(achievement, (Mathf.Clamp01(stats.currentCarStats.Distance / (float)achievement.completionConditionParameter)) * 100f);
            return false;
        }

        bool CleanDriveCheck(Achievement achievement, StatisticsData stats) {
            RegisterAchievement(achievement, (Mathf.Clamp01(stats.currentCarStats.DistanceClean / (float)achievement.completionConditionParameter)) * 100f);
            return false;
        }

        bool HitsCheck(Achievement achievement, StatisticsData stats) {
            RegisterAchievement(achievement, (Mathf.Clamp01((float)stats.GameStatTotal.Collisions / (int)achievement.completionConditionParameter)) * 100f);
            return false;
        }

        bool ConsecutiveHitsCheck(Achievement achievement, StatisticsData stats) {
            return ValueGreaterComparer(achievement, stats.maxConsecutiveHits);
        }

        //Convenience Method for checking and register ("calling") given achievement
        bool ValueGreaterComparer<T>(Achievement achievement, T val) where T : IComparable
        {
            if(!achievement.wasAchieved) {
                // Unboxing requires the parameter to be boxed as exactly T. An int target with a
                // float value throws.
                var target = (T)achievement.completionConditionParameter;
                if(val.CompareTo(target) >= 0) {
                    achievement.wasAchieved = true;
                    RegisterAchievement(achievement);
                    return true;
                }
            }
            return false;
        }

        bool ValueEqualComparer<T>(Achievement achievement, T val) where T : IComparable
        {
            if(!achievement.wasAchieved) {
                var target = (T)achievement.completionConditionParameter;
                if(val.CompareTo(target) == 0) {
                    achievement.wasAchieved = true;
                    RegisterAchievement(achievement);
                    return true;
                }
            }
            return false;
        }

        bool ValueLesserComparer<T>(Achievement achievement, T val) where T : IComparable
        {
            if(!achievement.wasAchieved) {
                var target = (T)achievement.completionConditionParameter;
                if(val.CompareTo(target) <= 0) {
                    achievement.wasAchieved = true;
                    RegisterAchievement(achievement);
                    return true;
                }
            }
            return false;
        }

        bool ValueInRangeComparer<T>(Achievement achievement, T val) where T : IComparable
        {
            if(!achievement.wasAchieved) {
                // Reads only the first two elements, as the inclusive lower and upper bounds.
                var target = (T[])achievement.completionConditionParameter;
                var minValue = target[0];
                var maxValue = target[1];
                if(val.CompareTo(minValue) >=0 && val.CompareTo(maxValue) <= 0) {
                    achievement.wasAchieved = true;
                    RegisterAchievement(achievement);
                    return true;
                }
            }
            return false;
        }

       
        void RegisterAchievement(Achievement achievement) {
            // Threshold completions are always registered as 100 percent progress.
            RegisterAchievement(achievement, 100f);
        }

        void RegisterAchievement(Achievement achievement, float progress) {
        }

        public static void ShowAchievements() {
        }

        public static void ReportAchievement(String achievementID, float percent) {
        }
       
        void HandleStatisticsManagerInstanceLevelStatsRegistered() {
        }
    }
}
