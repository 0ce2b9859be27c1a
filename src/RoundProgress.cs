/*
 * Uses a GameObjectAnimation as a countdown. PlayProgress sets the animation length and plays it.
 * Progress reports elapsed time as a fraction of that length. When the animation raises its
 * finished event, TimePassed is forwarded to listeners. The pause, stop and reset calls go
 * straight to the animation.
 */
using System;
using UnityEngine;

public class RoundProgress : MonoBehaviour
{
    public GameObjectAnimation gameObjectAnimation;

    public float Progress
    {
        // Elapsed over total: CurrentTime 1.5 with animationTime 6 gives 0.25; with a zero length
        // the float division gives infinity or NaN.
        get { return gameObjectAnimation.CurrentTime / gameObjectAnimation.animationTime; }
    }

    public float CurrentTime
    {
        get { return gameObjectAnimation.CurrentTime; }
    }

    public bool IsRunning
    {
        get { return gameObjectAnimation.IsPlaying; }
    }

    public bool IsPaused
    {
        get { return gameObjectAnimation.IsPaused; }
    }

    public event Action TimePassed;

    private void Awake()
    {
        // Subscribing in Awake means the handler is attached before any PlayProgress call made
        // from another component's Start.
        gameObjectAnimation.AnimationFinished += HandleAnimationFinished;
    }

    public void PlayProgress(float time)
    {
        // The new length stays on the animation and is used by later plays too.
        gameObjectAnimation.animationTime = time;
        gameObjectAnimation.Play();
    }

    public void StopProgress()
    {
        gameObjectAnimation.Stop();
    }

    public void ResetProgress()
    {
        StopProgress();
        // Stops first, then rewinds, so the animation is left at its start and not running.
        gameObjectAnimation.Rewind();
    }

    public void PauseProgress()
    {
        gameObjectAnimation.Pause();
    }

    public void UnPauseProgress()
    {
        gameObjectAnimation.UnPause();
    }

    private void HandleAnimationFinished(GameObjectAnimation finishedAnimation)
    {
        OnTimePassed();
    }

    private void OnTimePassed()
    {
        if (TimePassed != null)
        {
            TimePassed();
        }
    }
}
