/*
 * Both the button press and the public click handler set Normal difficulty and open the levels
 * menu. The click handler also plays the button sound, sets the slide list's level-menu flag and
 * hides the shop button.
 */
using UnityEngine;
using Settings;
public class OpenGameModeMenuOrSkipToLevelsMenu : ButtonCommand
{
	public string levelsMenuName = "Levels";
	public string gameModeMenuName = "GameMode";

	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);

 		 Settings.GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
    	MenuManager.Instance.OpenMenu(levelsMenuName, true);

	}


	public void Onclick()
	{
		AudioManager.Instance.Play(Sound.Button);
		SlideList.levelMenu=true;
		ShopManage._instance.shopButton.SetActive(false);

    		 Settings.GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
    	MenuManager.Instance.OpenMenu(levelsMenuName, true);

	}
}
