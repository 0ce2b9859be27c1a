/*
 * Fills the mission-selection list and keeps its highlighted entry in step with the player's
 * current vehicle. The base list manager builds the list. CreateElement then fills each button
 * from saved score data and from per-level custom parameters in the game configuration.
 * CreateListElements attaches an optional image beside each button. The index of the active entry
 * is stored in currentActiveElement. It is refreshed when a game finishes or restarts, saved
 * before the list is cleared, and applied through SetActiveElement.
 */
using System;
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using Garage;
using Settings;
using ParkingGame.GameConfiguration;

namespace ParkingGame.Levels
{
    public class MissionListManager : BaseLevelListManager<MissionButton>
    {
        /// <summary>
        /// Static event raised after the list has been built in InitList; subscribers must
        /// unsubscribe themselves, since nothing here clears it.
        /// </summary>
        public static event Action LevelListInitialized;

        public GameObject[] images;

        #region PRIVATE
        /// <summary>
        /// Index of the entry to highlight; -1 until set, and also -1 whenever Array.IndexOf cannot
        /// find the current vehicle type in the order array.
        /// </summary>
        private int currentActiveElement = -1;
        #endregion //END PRIVATE

        protected override void InitList()
        {
            base.InitList();
            // Raised only after base.InitList returns, so listeners see a fully built list.
            OnLevelListInitialized();
        }


        protected override GameObject CreateElement(string name, MissionButton button, LevelScoreData data)
        {
            button.State = data.LevelState;
            button.LevelName = name;
            button.Score = data.ScoreBest;
            button.StarCount = data.StarCount;
            button.gameObject.name = name;
            button.Time = data.TimeBest;

            GameMode mode = GameSettings.Instance.levelSettings.GameMode;

            object result;

            // Custom parameters are looked up by game mode, level name and key; a missing
            // description shows "N/A".
            if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(mode, name, "description", out result))
            {
                button.Description = (string)result;
            }
            else
            {
                button.Description = "N/A";
            }

            if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(mode, name, "reward", out result))
            {
                // Three or more stars leave nothing to earn, so the reward is 0.
                if (data.StarCount >= 3)
                {
                    button.Reward = 0;
                }
                else
                {
                    // Each star removes a quarter of the configured reward: with a reward of 100,
                    // 0 stars give 100, 1 star gives 75 and 2 stars give 50. The stored value must
                    // be a boxed int for the unboxing cast to succeed.
                    button.Reward = (int)((int)result * (1.0f  - data.StarCount * 0.25f));
                }
            }
            else
            {
                button.Reward = 0;
            }

            if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(mode, name, "distance", out result))
            {
                // The stored distance must be a boxed float for this unboxing cast to succeed; a
                // missing entry gives 0.
                button.Distance = (float)result;
            }
            else
            {
                button.Distance = 0;
            }

            return button.gameObject;
        }

        private void OnLevelListInitialized()
        {
            if (LevelListInitialized != null)
            {
                LevelListInitialized();
            }
        }

        protected override void CreateListElements()
        {
            base.CreateListElements();
            // Images are placed only when there is at least one per element; image i is
            // re-parented to element i, and null slots are skipped.
            if (images != null)
                if (images.Length >= elements.Count)
                    for (var i = 0; i < elements.Count; i++)
                        if (images[i] != null)
                        {
                            var imageBounds = images[i].GetComponent<BoundsObject>();
                            images[i].transform.parent = elements[i].transform;
                            var position = elements[i].transform.position;
                            // The image is moved left of the button by the list collider's centre
                            // offset, half its width and the image's own half-width. Element x 10,
                            // centre 0, width 4, extents 1 gives 10 - 0 - 2 - 1 = 7.
                            position.x -= list.BoxCol.center.x;
                            position.x -= list.BoxCol.size.x / 2;
                            position.x -= imageBounds.Bounds.extents.x;
                            images[i].transform.position = position;
                        }
        }

        private void SetCurrentElement()
        {
            // Highlights the vehicle type currently chosen in the garage, by its position in the
            // shared vehicle order array.
            currentActiveElement = Array.IndexOf(ShowCurrencyPopupAtEndScreen.VehicleTypesOrder, Garage.GarageConfigDataManager.Instance.Config.CurrentVehicleType);
        }

        protected override void Start()
        {
            // The index is set before the base class's start-up runs.
            SetCurrentElement();

            base.Start();

            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameFinished += Refresh;
                GameManager.Instance.GameRestart += Refresh;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameFinished -= Refresh;
                GameManager.Instance.GameRestart -= Refresh;
            }
        }

        private void Refresh()
        {
            SetCurrentElement();
            SetActiveElement();
        }

        protected override void ClearList()
        {
            if (GameManager.Instance == null)
            {
                SetCurrentElement();
            }
            else
            {
                // During play the list's own current position is remembered before clearing, so
                // SetActiveElement can restore it after the rebuild.
                currentActiveElement = list.CalculateCurrentElement();
            }
            base.ClearList();
        }

        protected override void SetActiveElement()
        {
            list.SetCurrentElement(currentActiveElement);
        }
    }
}
