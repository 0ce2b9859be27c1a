using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// Hides this object on the listed mode and level pairs. The check runs every time a vehicle
    /// loads.
    /// </summary>
    public class SceneryElementDisable : MonoBehaviour
    {
        public List<LevelToDisable> _levelsToDisable = new List<LevelToDisable>();

        private void Start()
        {
            GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        }

        private void OnDestroy()
        {
            if (GameManager.Instance)
            {
                GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            }
        }

        /// <summary>
        /// Called when a vehicle is loaded
        /// </summary>
        private void HandleVehicleLoaded()
        {
            // Level names are 1-based and indices 0-based, so "level3" becomes 2. A name not made
            // of "level" plus digits makes int.Parse throw.
            int levelIndex = int.Parse(Settings.GameSettings.Instance.levelSettings.LevelName.Replace("level", string.Empty)) - 1;
            CheckAndDisable(Settings.GameSettings.Instance.levelSettings.GameMode, levelIndex);
        }

        /// <summary>
        /// Check if object is in list of levels where to disappear
        /// </summary>
        /// <param name="gameMode"></param>
        /// <param name="levelIndex"></param>
        public void CheckAndDisable(GameMode gameMode, int levelIndex)
        {
            // The object is also re-activated on any level that isn't listed. Duplicate entries
            // have no extra effect.
            LevelToDisable onLevel = _levelsToDisable.FirstOrDefault(a => a.Mode == gameMode && a.Level == levelIndex);
            // on that level, disable gameobject
            gameObject.SetActive(onLevel == null);

        }

        /// <summary>
        /// Reset list
        /// </summary>
        public void ResetLevelList()
        {
            _levelsToDisable = new List<LevelToDisable>();
        }

        /// <summary>
        /// Add level to list
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="level"></param>
        public void AddLevelToList(GameMode mode, int level)
        {
            LevelToDisable levelToEdit = new LevelToDisable(mode, level);
            _levelsToDisable.Add(levelToEdit);
        }

        /// <summary>
        /// Delete level from list
        /// </summary>
        /// <param name="level"></param>
        public void RemoveLevelFromList(LevelToDisable level)
        {
            // Removes only the first matching entry.
            _levelsToDisable.Remove(level);
        }
    }
}
