/*
 * Saved scores as a list of dictionaries keyed by vehicle type, read by index.
 */
using System.Collections.Generic;

namespace ParkingGame.Scoring
{
    public class ScoresData
    {
        public List<Dictionary<VehicleType, LevelScoreData>> ModeScores { get; set; }
    }
}
