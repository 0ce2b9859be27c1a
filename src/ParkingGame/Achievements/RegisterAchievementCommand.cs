/*
 * Button command that builds a fixed Achievement01 entry with a target of 20000 and no checker,
 * logs its name and ID, and reports that ID to AchievementManager as 100 percent complete.
 */
using ParkingGame.Achievements;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Achievements {
    public class RegisterAchievementCommand : ButtonCommand {
        protected override void HandlePressed(Button button) {
            base.HandlePressed(button);

            Achievement achievement = new Achievement(AchievementName.Achievement01,20000,null);
            Debug.Log("======ACH "+ achievement.name + " for (achievement plist ID: " + achievement.GetAchievementID() + ")");
            AchievementManager.ReportAchievement(achievement.GetAchievementID(), 100f);
        }
    }
}
