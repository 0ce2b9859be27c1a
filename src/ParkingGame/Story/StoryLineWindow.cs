/*
 * Shows story dialog in an animated window. ShowWindow and HideWindow play the window animation
 * forward or backward and raise WindowOpened or WindowClosed when it ends. PlayMessage shows a set
 * of lines one after another, each for a time based on its word count. The timing uses real time
 * so that pausing game time does not stall it. DialogFinished is raised after the last line, and
 * SkipStep cuts the current wait short.
 */
using System;
using System.Collections;

using UnityEngine;

namespace ParkingGame.Story
{
    public class StoryLineWindow : MonoBehaviour
    {
        #region Custom editor variables
        public Material avatarMaterial;
        public GameObject avatarObject;

        public exSpriteFontLayout linesFont;
        public TextDisplayMode textDisplayMode;

        public GameObjectAnimation showAnimation;
        public GameObjectAnimation linesBoxAnimation;
        #endregion

        #region Runtime variables
        private float waitTime;

        public bool IsAnimating { get; private set; }
        #endregion

        #region Events

        public event Action DialogFinished;
        public event Action WindowOpened;
        public event Action WindowClosed;

        #endregion

        #region Monobehaviour lifecycle methods

        /// <summary>
        /// Both animations start rewound to their first frame.
        /// </summary>
        private void Start()
        {
            showAnimation.Rewind();
            linesBoxAnimation.Rewind();
        }

        #endregion

        #region Public methods

        public void DisplayText(string dialogLine)
        {
            linesFont.SetText(dialogLine, true);
        }

        /// <summary>
        /// Does nothing when the animation is undefined. Both handlers are removed before one is
        /// added, so repeated calls or a close still in progress never leave two handlers that fire
        /// together.
        /// </summary>
        public void ShowWindow()
        {
            if (showAnimation.IsDefined)
            {
                showAnimation.AnimationFinished -= HandleAnimationFinishedOpening;
                showAnimation.AnimationFinished -= HandleAnimationFinishedClosing;
                IsAnimating = true;
                showAnimation.AnimationFinished += HandleAnimationFinishedOpening;
                showAnimation.Play();
            }
        }

        public void HideWindow()
        {
            if (showAnimation.IsDefined)
            {
                // Stops DisplayAllLines, so a message cut off by closing never raises
                // DialogFinished.
                StopAllCoroutines();
                showAnimation.AnimationFinished -= HandleAnimationFinishedOpening;
                showAnimation.AnimationFinished -= HandleAnimationFinishedClosing;
                IsAnimating = true;
                linesBoxAnimation.Stop();
                linesBoxAnimation.Rewind();
                showAnimation.AnimationFinished += HandleAnimationFinishedClosing;
                showAnimation.PlayReverse();
            }
        }

        /// <summary>
        /// Returns the full display time in seconds: the box animation time plus each line's time.
        /// For example, 0.5 s of animation and lines of 2 and 3 s give 5.5 s. The first line is
        /// shown at once while the box animates in.
        /// </summary>
        public float PlayMessage(StoryLevelElement.LineData lineData)
        {
            linesBoxAnimation.Stop();
            linesBoxAnimation.Rewind();
            linesBoxAnimation.Play();
            linesFont.SetText(TextUtils.ApplyDisplayMode(lineData.lines[0], textDisplayMode), true);
            var totalTime = (float)0;
            var lineTimes = CalculateLineTimes(lineData);
            for (var i = 0; i < lineTimes.Length; i++)
            {
                totalTime += lineTimes[i];
            }
            StartCoroutine(DisplayAllLines(linesBoxAnimation.animationTime, lineData, lineTimes));
            return totalTime + linesBoxAnimation.animationTime;
        }
        
        /// <summary>
        /// Zeroing waitTime ends the current wait in DisplayAllLines on its next frame. The
        /// following line then gets its own full time.
        /// </summary>
        public void SkipStep()
        {
            waitTime = 0f;
        }

        #endregion

        #region Private methods

        private IEnumerator DisplayAllLines(float animationDelay, StoryLevelElement.LineData lineData, float[] lineTimes)
        {
            waitTime = animationDelay;
            var waitStart = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - waitStart < waitTime)
            {
                yield return null;
            }

            // A zero wait here means the delay was skipped or was zero, so the box animation jumps
            // to its last frame.
            if (waitTime == 0f)
            {
                linesBoxAnimation.Stop();
                linesBoxAnimation.SetLastFrame();
            }
            
            for (var i = 0; i < lineData.lines.Length; i++)
            {
                linesFont.SetText(TextUtils.ApplyDisplayMode(lineData.lines[i], textDisplayMode), true);

                waitTime = lineTimes[i];
                waitStart = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - waitStart < waitTime)
                {
                    yield return null;
                }
            }
            linesBoxAnimation.PlayReverse();
            OnMessageFinished();
        }
        
        /// <summary>
        /// Counts words as whitespace runs plus one, so "Park  the car" with a double space gives
        /// 3. The line time is that count divided by worldsPerSecond, but never below
        /// minimumLineTime.
        /// </summary>
        private float[] CalculateLineTimes(StoryLevelElement.LineData lineData)
        {
            var lineTimes = new float[lineData.lines.Length];
            for (var i = 0; i < lineData.lines.Length; i++)
            {
                var wordCount = 0;
                for (var j = 0; j < lineData.lines[i].Length; j++)
                {
                    if (char.IsWhiteSpace(lineData.lines[i][j]))
                    {
                        wordCount++;
                        //multiple spaces are treated as one
                        while (j < lineData.lines[i].Length - 1 && char.IsWhiteSpace(lineData.lines[i][j + 1]))
                        {
                            j++;
                        }
                    }
                }
                wordCount++;
                lineTimes[i] = Mathf.Max(StoryManager.Instance.minimumLineTime, wordCount / StoryManager.Instance.worldsPerSecond);
            }
            return lineTimes;
        }

        public void HideMessage()
        {
            linesBoxAnimation.PlayReverse();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Both handlers unsubscribe themselves, so each open or close raises its event once.
        /// </summary>
        void HandleAnimationFinishedClosing(GameObjectAnimation obj)
        {
            IsAnimating = false;
            showAnimation.AnimationFinished -= HandleAnimationFinishedClosing;
            OnWindowClosed();
        }

        void HandleAnimationFinishedOpening(GameObjectAnimation obj)
        {
            IsAnimating = false;
            showAnimation.AnimationFinished -= HandleAnimationFinishedOpening;
            OnWindowOpened();
        }

        private void OnMessageFinished()
        {
            if (DialogFinished != null)
            {
                DialogFinished();
            }
        }

        private void OnWindowOpened()
        {
            if (WindowOpened != null)
            {
                WindowOpened();
            }
        }

        private void OnWindowClosed()
        {
            if (WindowClosed != null)
            {
                WindowClosed();
            }
        }

        #endregion
    }
}
