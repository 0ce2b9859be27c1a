/*
 * Game modes and levels excluded from random match selection; both lists are empty, so nothing is
 * excluded.
 */
namespace PluginAgents.ValvitixAsyncMultiplayer
{
    public static class ValvitixAsyncMultiplayerData
    {
        public class IgnoredLevel
        {
            public GameMode gameMode;
            public string levelName;
        }

        public static readonly GameMode[] ignoredGameModes = new GameMode[] { };
        public static readonly IgnoredLevel[] ignoredLevels = new IgnoredLevel[] {
		};
    }
}
