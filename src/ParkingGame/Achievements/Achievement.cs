/*
 * Holds one achievement's name, its achieved flag and a target value, and leaves the completion
 * decision to an optional CompletionCheckDelegate that reads StatisticsData.
 */
using UnityEngine;
using ParkingGame.Statistics;

namespace ParkingGame.Achievements {
	public class Achievement  {
		public AchievementName name;
		public bool wasAchieved;
		public object completionConditionParameter;
		private CompletionCheckDelegate completionChecker;
		private readonly string achievementPrefix = "achievement_";

		public Achievement(AchievementName name) {
			this.name = name;
		}
		public Achievement( AchievementName name, object completionParam, CompletionCheckDelegate completionChecker ) {
			this.name = name;
			this.completionConditionParameter = completionParam;
			this.completionChecker = completionChecker;
		}

		/// <summary>
		/// Joins the prefix with the enum member name, so AchievementName.Achievement01 gives
		/// "achievement_Achievement01".
		/// </summary>
		public string GetAchievementID() {
			return achievementPrefix + name;
		}

		/// <summary>
		/// An achievement built with the name-only constructor has no checker, so it reports false.
		/// </summary>
		public bool WasAchievementCompleted(StatisticsData stats) {
			if(completionChecker != null) {
				return completionChecker(this, stats);
			}
			else return false;
		}
	}
}
