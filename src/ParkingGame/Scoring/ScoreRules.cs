/*
 * Moves level scores between a per-list structure and the saved ScoresData, one entry per index of
 * ModeScores.
 */
using System.Collections.Generic;
using System.Linq;

namespace ParkingGame.Scoring
{
    public class ScoreRules
    {
        /// <summary>
        /// Ignores vehicleType: takes the first stored value for each index, or a new
        /// LevelScoreData when the dictionary is null or empty. Null input gives an empty list.
        /// </summary>
        public static List<LevelScoreData> ExtractScores(VehicleType vehicleType, ScoresData loadedScores)
        {
            var savedScores = new List<LevelScoreData>();

            if (loadedScores != null && loadedScores.ModeScores != null)
            {
                for (int i = 0; i < loadedScores.ModeScores.Count; i++)
                {
                    if (loadedScores.ModeScores[i] == null || loadedScores.ModeScores[i].Count == 0)
                    {
                        savedScores.Add(new LevelScoreData());
                    }
                    else
                    {
                        savedScores.Add(loadedScores.ModeScores[i].Values.First());
                    }
                }
            }

            return savedScores;
        }

        /// <summary>
        /// Writes entry i back over the first key's value, or adds it under vehicleType when that
        /// dictionary is empty; ModeScores needs at least savedScores.Count non-null entries.
        /// </summary>
        public static void ApplyScores(VehicleType vehicleType, List<LevelScoreData> savedScores, ref ScoresData scores)
        {
            for (int i = 0; i < savedScores.Count; i++)
            {
                if (scores.ModeScores[i].Count > 0)
                {
                    scores.ModeScores[i][scores.ModeScores[i].Keys.First()] = savedScores[i];
                }
                else
                {
                    scores.ModeScores[i][vehicleType] = savedScores[i];
                }
            }
        }

        public static VehicleType[] GetVehiclesForLevelUnlock(VehicleType vehicleType)
        {
            // Returns every VehicleType value, whatever the argument.
            return (VehicleType[])System.Enum.GetValues(typeof(VehicleType));
        }
    }
}
