/*
 * Plays the story lines of the StoryLevelElement in the scene through the StoryLineWindow and
 * raises DialogFinished when they are done. The element is looked up with FindObjectOfType on
 * every call and never cached. PlayDialog picks the start or end lines, and PlayLvlFailedAnimation
 * picks the failed lines. PlayLines then either finishes at once or subscribes to the window's
 * DialogFinished, shows the window and plays the lines. When the window reports the end,
 * HandleWindowDialogFinished unsubscribes, hides the window and raises this manager's
 * DialogFinished.
 */
using System;
using UnityEngine;

namespace ParkingGame.Story
{
    /// <summary>
    /// Plays the loaded level's story (its StoryLevelElement) in the StoryLineWindow and raises
    /// DialogFinished once the window has shown all lines of a dialog.
    /// </summary>
    public class StoryManager : MonoBehaviour
    {
        public enum DialogType
        {
            Start,
            End
        }

        #region Custom editor variables
        public StoryLineWindow storyLineWindow;

        /// <summary>
        /// Shortest time a line stays on screen, in seconds.
        /// </summary>
        public float minimumLineTime = 2f;

        /// <summary>
        /// Reading speed that sets how long a line stays on screen.
        /// </summary>
        public float worldsPerSecond = 3f;
        #endregion

        #region Events
        public event Action DialogFinished;
        #endregion

        #region Singleton
        private static StoryManager instance;
        public static StoryManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // The first StoryManager found is cached; if none exists, instance stays null
                    // and the next access searches again.
                    instance = FindObjectOfType(typeof(StoryManager)) as StoryManager;
                }
                return instance;
            }
        }
        #endregion

        #region Properties
        public bool HasStartStory { get { return HasLines(GetLines(DialogType.Start)); } }

        public bool HasEndStory { get { return HasLines(GetLines(DialogType.End)); } }
        #endregion

        #region Public methods
        public void PlayDialog(DialogType dialogType)
        {
            PlayLines(GetLines(dialogType));
        }

        public void PlayLvlFailedAnimation()
        {
            // Failed lines are fetched directly because DialogType has only Start and End.
            StoryLevelElement storyElement = FindObjectOfType(typeof(StoryLevelElement)) as StoryLevelElement;
            PlayLines(storyElement != null ? storyElement.failedLines : null);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// A dialog without lines finishes at once.
        /// </summary>
        private void PlayLines(StoryLevelElement.LineData lineData)
        {
            if (!HasLines(lineData))
            {
                OnDialogFinished();
                return;
            }

            // Subscribing before PlayMessage means a finish raised during PlayMessage is still
            // caught. The handler removes itself, so each play yields one callback.
            storyLineWindow.DialogFinished += HandleWindowDialogFinished;
            storyLineWindow.ShowWindow();
            storyLineWindow.PlayMessage(lineData);
        }

        private StoryLevelElement.LineData GetLines(DialogType dialogType)
        {
            StoryLevelElement storyElement = FindObjectOfType(typeof(StoryLevelElement)) as StoryLevelElement;

            if (storyElement == null)
            {
                return null;
            }

            // Any value other than Start gives endLines.
            return dialogType == DialogType.Start ? storyElement.startLines : storyElement.endLines;
        }

        private static bool HasLines(StoryLevelElement.LineData lineData)
        {
            // Null data, null array and an empty array all count as no story, so HasStartStory and
            // HasEndStory are false.
            return lineData != null && lineData.lines != null && lineData.lines.Length > 0;
        }
        #endregion

        #region Event handlers
        private void HandleWindowDialogFinished()
        {
            // Unsubscribing first keeps a later window dialog from firing this manager's event
            // again.
            storyLineWindow.DialogFinished -= HandleWindowDialogFinished;
            storyLineWindow.HideWindow();
            OnDialogFinished();
        }

        private void OnDialogFinished()
        {
            if (DialogFinished != null)
            {
                DialogFinished();
            }
        }
        #endregion
    }
}
