/*
 * Moves a Transform's local Y between two positions in fixed-update steps, using a coroutine run
 * on a borrowed MonoBehaviour. The first SetAnimationParameters overload must be called before the
 * others, because only it stores the MonoBehaviour and Transform that the others reuse. Each
 * overload builds a fresh coroutine that starts from the current Y, or from a given value, so a
 * reversed or interrupted move carries on without jumping. Listeners get AnimationProgress on
 * every step and AnimationEnded once the end is reached.
 */
using System;
using System.Collections;
using UnityEngine;

public class LiftAnimation {

    public event Action AnimationEnded;

    private MonoBehaviour myMonoBehaviour;
    private Transform animatedTransform;

    private float animationStep;
    private float startingPosition;
    private float endingPosition;

    public float progress;
    private float currentValue;

    public bool isAnimating;
    private IEnumerator animationCoroutine;
    
    public event Action<float> AnimationProgress;

    public void SetAnimationParameters(float animationStep, float startingPosition, float endingPosition, MonoBehaviour myMonoBehaviour,
        Transform animatedTransform, bool animateImmediately = false) {

        this.myMonoBehaviour = myMonoBehaviour;
        this.animatedTransform = animatedTransform;
        this.animationStep = animationStep;
        this.startingPosition = startingPosition;
        this.endingPosition = endingPosition;
        currentValue = animatedTransform.localPosition.y;
        animationCoroutine = AnimationCoroutine();
        if (animateImmediately) {
            myMonoBehaviour.StartCoroutine(animationCoroutine);
        }
    }

    public void SetAnimationParameters(float startingPosition, float endingPosition, bool animateImmediately = false) {
        this.startingPosition = startingPosition;
        this.endingPosition = endingPosition;
        currentValue = animatedTransform.localPosition.y;
        animationCoroutine = AnimationCoroutine();
        if (animateImmediately) {
            myMonoBehaviour.StartCoroutine(animationCoroutine);
        }
    }

    public void SetAnimationParameters(float startingPosition, float endingPosition, float currentValue, bool animateImmediately = false) {
        this.startingPosition = startingPosition;
        this.endingPosition = endingPosition;
        this.currentValue = currentValue;
        animationCoroutine = AnimationCoroutine();
        if (animateImmediately) {
            myMonoBehaviour.StartCoroutine(animationCoroutine);
        }
    }

    public void StartAnimation() {
        // StartCoroutine runs the body up to its first yield at once, so isAnimating is already
        // true afterwards and repeated calls don't start a parallel run.
        if (!isAnimating) { //jesli nie trwa animacja
            myMonoBehaviour.StartCoroutine(animationCoroutine);
        }
    }

    public void ResetValues() {
        StopAnimation();
        // Clears every progress subscriber but keeps the AnimationEnded listeners.
        AnimationProgress = null;
    }

    public void StopAnimation() {
        if (isAnimating) {
            myMonoBehaviour.StopCoroutine(animationCoroutine);
        }
        // Dropping the enumerator means a SetAnimationParameters call is needed before
        // StartAnimation can run again.
        animationCoroutine = null;
        isAnimating = false;
    }

    private void SetPosition(float value) {
        Vector3 localPos = animatedTransform.localPosition;
        localPos.y = value;
        animatedTransform.localPosition = localPos;
    }

    private IEnumerator AnimationCoroutine() {
        progress = 0;
        float distance = Mathf.Abs(endingPosition - startingPosition);
        // A zero distance would divide by zero below, so the move ends at once and still raises
        // AnimationEnded.
        if (distance == 0) {
            OnAnimationEnded();
            yield break;
        }
        // Dividing by the distance makes the speed three times animationStep in units per second;
        // for example, step 2 and distance 6 give 1 progress per second, so the 6 units take one
        // second.
        float progressPerSecond = animationStep * (1 / distance) * 3;
        // This is the resume point: start 0, end 10 and current 4 give progress 0.4, so only the
        // remaining 6 units are moved.
        progress = Mathf.Abs(currentValue - startingPosition) / distance;
        isAnimating = true;
        while (progress < 1) {
            yield return new WaitForFixedUpdate();
            progress += Time.fixedDeltaTime * progressPerSecond;
            // Snaps the last percent to exactly 1, so the loop ends and the object lands on
            // endingPosition.
            if (0.99 < progress)
                progress = 1;
            currentValue = Mathf.Lerp(startingPosition, endingPosition, progress);
            OnAnimationProgress(progress);
            SetPosition(currentValue);
        }
        OnAnimationEnded();
    }

    public void OnAnimationProgress(float progress) {
        if (AnimationProgress != null) {
            AnimationProgress(progress);
        }
    }

    public void OnAnimationEnded() {
        // Clears progress and the enumerator, so the next run also needs fresh parameters.
        progress = 0;
        isAnimating = false;
        animationCoroutine = null;
        if (AnimationEnded != null) {
            AnimationEnded();
        }
    }
}
