/*
 * Drives a HUD that shows the level timer, a medal target time and a row of star icons that follow
 * the score's star rating. Each VehicleLoaded event resets it: in Comfort scoring it hides itself;
 * otherwise it picks a count-up or count-down display and lights only the last star. Every frame
 * after the level loads, it refreshes the texts and compares the score's star count with
 * currentStar, switching icons when the rating changes. While CalculateStarsLimit is below 0.15
 * the current star's animation plays; otherwise it is held at its half-way frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using UnityEngine;

public class StarsBar: MonoBehaviour {

    /// <summary>
    /// Index into stars of the lit star: it is -1 before any level and set to stars.Length on load,
    /// so the first rating after load only records the index and leaves the icons that LevelLoaded
    /// set up.
    /// </summary>
    private int currentStar = -1;

    [Serializable]
    public class Star {
        public GameObjectAnimation starAnimation;
        public GameObject starOff;
        public GameObject starOn;
    }

    public exSpriteFont elapsedTime;
    public Star[] stars;
    private TimeFlow timeFlow;
    public exSpriteFont medalTime;

    void Awake() {
        // Subscribed in Awake, so LevelLoaded still runs while the object is inactive and can
        // activate it again.
        GameManager.Instance.VehicleLoaded += LevelLoaded;
    }

    void OnDestroy() {
        if (GameManager.Instance != null) {
            GameManager.Instance.VehicleLoaded -= LevelLoaded;
        }
    }

    void Update() {

        if (!GameManager.Instance.IsLevelLoaded) {
            return;
        }

        switch (timeFlow) {
        case TimeFlow.Decrease:
            elapsedTime.text = TextUtils.TimeFormater(GameManager.Instance.TimeLeft);
            break;
        case TimeFlow.Increase:
            // Count-up time includes penalty seconds; for example, 40 elapsed plus 5 penalty shows
            // 45.
            elapsedTime.text = TextUtils.TimeFormater(GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime);
            if (medalTime != null) {
                // The medal target depends on the star index: index 0 shows a dash, index 1 shows
                // twice BestTime and higher indices show BestTime itself. For example, a BestTime
                // of 30 shows 60 for index 1.
                if (currentStar == 0) {
                    medalTime.text = "-";
                } else {
                    if (currentStar == 1) {
                        medalTime.text = TextUtils.TimeFormater(GameManager.Instance.BestTime * 2.0f);
                    } else {
                        medalTime.text = TextUtils.TimeFormater(GameManager.Instance.BestTime);
                    }
                }
            }
		    break;
        }
        CheckStar();
    }

    private void CheckStar() {
        if (GameManager.Instance.IsGameStarted) {
            // A star count of 3 gives index 2; a count of 0 gives -1, which the range check below
            // ignores.
            int starIndex = (GameManager.Instance.Score.CalculateStarsCount() - 1);
            if (starIndex >= stars.Length || starIndex < 0)
                return;

            ManageCurrentStar(starIndex);
        }
    }

    private void ManageCurrentStar(int starIndex) {
        // Rating dropped. The lost star settles at its half-way pose, turns off, and the star
        // for the new rating lights up again.
        if (currentStar > starIndex) {
            // This range check skips the icon updates on the first rating after load, while
            // currentStar still equals stars.Length.
            if (currentStar >= 0 && currentStar < stars.Length) {
                if (stars[currentStar].starAnimation != null && stars[currentStar].starAnimation.IsPlaying) {
                    // A playing animation is allowed to run until its half-way time before it
                    // stops, instead of stopping on whatever frame it has reached.
                    StartCoroutine(StopAnimationInMid(stars[currentStar].starAnimation));
                }
                if (stars[currentStar].starOff != null) {
                    stars[currentStar].starOff.SetActive(true);
                }
                if (stars[currentStar].starOn != null) {
                    stars[currentStar].starOn.SetActive(false);
                }
                if (currentStar > 0) {
                    stars[starIndex].starOn.SetActive(true);
                }
            }
            currentStar = starIndex;
        } else {
            if (currentStar < starIndex) {
                if (currentStar >= 0 && currentStar < stars.Length) {
                    if (stars[starIndex].starOff != null) {
                        stars[starIndex].starOff.SetActive(false);
                    }
                    if (stars[starIndex].starOn != null) {
                        stars[starIndex].starOn.SetActive(true);
                    }

                    if (currentStar >= 0) {
                        stars[currentStar].starOn.SetActive(false);
                    }

                    // A newly reached star stops any running animation and rests at its half-way
                    // frame.
                    if (stars[starIndex].starAnimation != null && stars[starIndex].starAnimation.IsPlaying) {
                        stars[starIndex].starAnimation.Stop();
                        stars[starIndex].starAnimation.SetAnimationTime(stars[starIndex].starAnimation.animationTime * 0.5f);
                    }
                }
                currentStar = starIndex;
            }
        }

        if (GameManager.Instance.Score.CalculateStarsLimit() < 0.15f) {
            if (currentStar >= 0 && currentStar < stars.Length && !stars[currentStar].starAnimation.IsPlaying) {
                stars[currentStar].starAnimation.Play(stars[currentStar].starAnimation.animationTime * 0.5f);
            }
        } else {
            if (currentStar >= 0 && currentStar < stars.Length && stars[currentStar].starAnimation.IsPlaying) {
                stars[currentStar].starAnimation.Stop();
                stars[currentStar].starAnimation.SetAnimationTime(stars[currentStar].starAnimation.animationTime * 0.5f);
            }
        }
    }

    IEnumerator StopAnimationInMid(GameObjectAnimation animation) {
        float animHalfTime = animation.animationTime * 0.5f;
        // If CurrentTime is already past half way, this waits for it to fall back below, as after
        // the cycle restarts; otherwise it waits for it to climb to half way, then freezes the
        // animation exactly at the midpoint.
        if (animation.CurrentTime > animHalfTime) {
            while (animation.CurrentTime > animHalfTime) {
                yield return null;
            }
        } else {
            while (animation.CurrentTime < animHalfTime) {
                yield return null;
            }
        }
        animation.Stop();
        animation.SetAnimationTime(animHalfTime);
    }

    private void HandleAnimationCycleFinished(GameObjectAnimation finishedAnimation) {
        // Detaches itself before stopping, so each subscription handles one finished cycle.
        finishedAnimation.AnimationCycleFinished -= HandleAnimationCycleFinished;
        finishedAnimation.Stop();
    }

    private void LevelLoaded() {
        
        currentStar = stars.Length;

        // Stops any StopAnimationInMid still waiting from the previous level, so it cannot freeze
        // a star after this reset.
        StopAllCoroutines();

        if (GameConfigDataManager.Instance.Config.ScoringMode == ScoringMode.Comfort) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            elapsedTime.text = TextUtils.TimeFormater(0);
            timeFlow = GameConfigDataManager.Instance.Config.TimeSettings.TimeFlow;
            // A count-down with infinite time has nothing to show, so the component stops updating
            // and shows a fixed label; a count-up display still runs.
            if (GameManager.Instance.IsInfiniteTime) {
                if (timeFlow == TimeFlow.Decrease) {
                    enabled = false;
                    elapsedTime.text = "NO LIMIT";
                } else {
                    enabled = true;
                }
            } else {
                enabled = true;
                elapsedTime.text = string.Empty;
                if (medalTime != null) {
                    medalTime.text = string.Empty;
                }
            }

            // Every star starts hidden with its animation parked at the midpoint; then only the
            // last star, which stands for the highest star count, is lit.
            for (int i = 0; i < stars.Length; i++) {
                stars[i].starOn.SetActive(false);
                if (stars[i].starOff != null) {
                    stars[i].starOff.SetActive(false);
                }
                stars[i].starAnimation.Stop();
                stars[i].starAnimation.SetAnimationTime(stars[i].starAnimation.animationTime * 0.5f);
            }
            stars[stars.Length - 1].starOn.SetActive(true);
        }
    }
}
