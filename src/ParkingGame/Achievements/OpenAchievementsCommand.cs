/*
 * Button command that, after the base press handling, asks AchievementManager to show the
 * achievements.
 */
using ParkingGame.Achievements;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Achievements {
    public class OpenAchievementsCommand : ButtonCommand {
        protected override void HandlePressed(Button button) {
            base.HandlePressed(button);

            AchievementManager.ShowAchievements();
        }
    }
}
