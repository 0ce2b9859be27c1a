/*
 * Static ShowActivityView and HideActivityView drive the single LoadingIndicator found in the
 * scene. Showing activates the graphics and plays the visibility animation forward along with the
 * indicator animations. Hiding plays the visibility animation in reverse, and only when that ends
 * are the indicator animations stopped and the graphics deactivated. isVisible turns repeated
 * calls in the same direction into no-ops, and a reversal mid-animation continues from the reached
 * time instead of restarting.
 */
using UnityEngine;

namespace ParkingGame.UI
{
    public class LoadingIndicator : MonoBehaviour
    {
        private static LoadingIndicator instance;

        /// <summary>
        /// The instance is looked up lazily and cached. While none exists in the scene it returns
        /// null, the search repeats on each access, and the static calls do nothing.
        /// </summary>
        private static LoadingIndicator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(LoadingIndicator)) as LoadingIndicator;
                }

                return instance;
            }
        }

        public GameObjectAnimation visibilityAnimation;

        public GameObjectAnimation[] indicatorAnimations;
        
        public GameObject[] graphicsObjects;

        private bool isVisible;

        private void Start()
        {
            SetActiveGraphics(false);
        }

        public static void ShowActivityView()
        {
            if(Instance != null)
            {
                Instance.showActivityView();
            }
        }

        private void showActivityView()
        {
            if(!isVisible)
            {
                isVisible = true;
                float time = 0.0f;

                // A hide that is still running is stopped and its finish handler removed, so the
                // graphics are not switched off after this show. In that case they are still
                // active, so they only need enabling when nothing was playing.
                if(visibilityAnimation.IsPlaying)
                {
                    visibilityAnimation.Stop();
                    visibilityAnimation.AnimationFinished -= HandleHideAnimationFinished;
                    time = visibilityAnimation.CurrentTime;
                }else
                {
                    SetActiveGraphics(true);
                }

                visibilityAnimation.Play(time);

                for(int i = 0; i < Instance.indicatorAnimations.Length; i++)
                {
                    indicatorAnimations[i].Play(Instance.indicatorAnimations[i].CurrentTime);
                }
            }
        }

        public static void HideActivityView()
        {
            if(Instance != null)
            {
                Instance.hideActivityView();
            }
        }

        private void hideActivityView()
        {
            if(isVisible)
            {
                isVisible = false;
                float time = 0.0f;

                // Interrupting a show mid-way makes the reverse play start from the point the show
                // had reached.
                if(visibilityAnimation.IsPlaying)
                {
                    visibilityAnimation.Stop();
                    visibilityAnimation.AnimationFinished -= HandleHideAnimationFinished;
                    time = visibilityAnimation.CurrentTime;
                }

                visibilityAnimation.PlayReverse(time);
                // The handler is removed before being added again, so each reverse play has one
                // subscription. Only the end of that reverse play deactivates the graphics.
                visibilityAnimation.AnimationFinished += HandleHideAnimationFinished;
            }
        }

        private void SetActiveGraphics(bool state)
        {
            if(graphicsObjects == null)
            {
                return;
            }

            for(int i = 0; i < graphicsObjects.Length; i++)
            {
                if(graphicsObjects[i] != null)
                {
                    graphicsObjects[i].SetActive(state);
                }
            }
        }

        /// <summary>
        /// The handler unsubscribes itself, so a later forward play reaching its end does not hide
        /// the graphics.
        /// </summary>
        private void HandleHideAnimationFinished(GameObjectAnimation obj)
        {
            visibilityAnimation.AnimationFinished -= HandleHideAnimationFinished;

            for(int i = 0; i < Instance.indicatorAnimations.Length; i++)
            {
                Instance.indicatorAnimations[i].Stop();
            }

            SetActiveGraphics(false);
        }
    }
}
