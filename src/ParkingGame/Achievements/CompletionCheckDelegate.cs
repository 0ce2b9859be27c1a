/*
 * Returns whether an achievement is complete, judged from the gathered StatisticsData.
 */
using ParkingGame.Statistics;

namespace ParkingGame.Achievements {
	public delegate bool CompletionCheckDelegate(Achievement achievement, StatisticsData stats);
}
