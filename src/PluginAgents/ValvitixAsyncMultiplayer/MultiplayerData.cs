/*
 * Describes one async multiplayer match: the level, the game mode, ghost bytes, the opponent's
 * vehicle and a random seed. The vehicle and seed travel as a "vehicle:seed" primary string; for
 * example, (int)enemyVehicle 3 with seed 42 gives "3:42". Mode and level travel as a "Mode_Level"
 * category string, and TryParsePrimaryData parses both strings.
 */
using System;

namespace PluginAgents.ValvitixAsyncMultiplayer
{
    public class MultiplayerData
    {
        public string levelName;
        public GameMode gameMode;
        public byte[] additionalData;

        public VehicleType enemyVehicle;
        public int randomSeed;


        public string GeneratePrimaryData()
        {
            return $"{(int)enemyVehicle}:{randomSeed}";
        }

        public static bool TryParsePrimaryData(string value, string categoryValue, out MultiplayerData data)
        {
            data = new MultiplayerData();

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            var parts = value.Split(':');
            if (parts.Length != 2)
            {
                return false;
            }

            if (!int.TryParse(parts[0], out var enemyVehicle))
            {
                return false;
            }
            // Any integer is accepted and cast to VehicleType without checking that it is defined.
            data.enemyVehicle = (VehicleType)enemyVehicle;

            if (!int.TryParse(parts[1], out var randomSeed))
            {
                return false;
            }
            data.randomSeed = randomSeed;

            // Vehicle and seed are already set when this runs, so a false result here still
            // carries them.
            return TryParseCategory(categoryValue, out data.gameMode, out data.levelName);
        }

        public static bool TryParseCategory(string category, out GameMode gameMode, out string levelName)
        {
            // A level name that contains '_' splits into more than two parts and is rejected, as
            // with "Mode_A_B". A null category throws NullReferenceException at Split.
            var parts = category.Split('_');
            if (parts.Length == 2 && Enum.IsDefined(typeof(GameMode), parts[0]))
            {
                gameMode = (GameMode)Enum.Parse(typeof(GameMode), parts[0]);
                levelName = parts[1];
                return true;
            }
            else
            {
                gameMode = (GameMode)(-1);
                levelName = null;
                return false;
            }
        }
    }
}
