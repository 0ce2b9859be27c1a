/*
 * Button command that runs the base press handling, loads the level named by levelName and clears
 * SlideList.levelMenu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ParkingGame.UI
{
	public class LoadLevelCommand : ButtonCommand
	{
		public string levelName;

		protected override void HandlePressed(Button button)
		{
			base.HandlePressed(button);
			Levels.LevelLoader.LoadLevel1(levelName);

			// Hide slower
			SlideList.levelMenu = false;
		}
	}
}
