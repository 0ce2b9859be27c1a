/*
 * A button command that runs the base press handling, then stores its configured difficulty in the
 * level settings.
 */
using Settings;

public class SetGameDifficultyCommand : ButtonCommand
{
	public GameDifficulty gameDifficulty;

	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		GameSettings.Instance.levelSettings.GameDifficulty = gameDifficulty;
	}
}
