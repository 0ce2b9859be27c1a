/*
 * Closing the mission description first notifies StoryMissionDecription, then runs the base close
 * command, and finally unpauses the level.
 */
using ParkingGame.Gameplay;

public class CloseMenuMissionDescription : CloseMenuCommand
{
    protected override void HandlePressed(Button button)
    {
        StoryMissionDecription.Instance.OnMissionDescriptionClosed();
        base.HandlePressed(button);
        GameManager.Instance.PauseLevel(false);
    }
}
