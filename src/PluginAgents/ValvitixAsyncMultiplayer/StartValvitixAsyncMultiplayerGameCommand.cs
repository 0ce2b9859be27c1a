/*
 * Button command that runs the base press handling and then asks the multiplayer manager to start
 * a game.
 */
namespace PluginAgents.ValvitixAsyncMultiplayer
{
    public class StartValvitixAsyncMultiplayerGameCommand : ButtonCommand
    {
        protected override void HandlePressed(Button button)
        {
            base.HandlePressed(button);
            ValvitixAsyncMultiplayerManager.StartMultiplayerGame();
        }
    }
}
