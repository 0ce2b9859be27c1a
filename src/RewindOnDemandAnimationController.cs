/*
 * Plays a GameObjectAnimation forward when the recorder's rewind-on-demand state equals
 * stateWithRewindOnDemand and backward otherwise. It subscribes to GameStateRecorder only when
 * recording is enabled, so without recording the animation simply stays rewound.
 */
using UnityEngine;
using ParkingGame;
using ParkingGame.Gameplay;

public class RewindOnDemandAnimationController : MonoBehaviour
{
    public GameObjectAnimation gameObjectAnimation;
    public Button rewindTimeButton;
    public bool stateWithRewindOnDemand;

    void Awake()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            GameStateRecorder.Instance.RewindOnDemandStateChanged += HandleRewindOnDemandStateChanged;
        }

        if (gameObjectAnimation == null)
        {
            gameObjectAnimation = GetComponent<GameObjectAnimation>();
        }
        // Puts the animation in its start pose before any state change arrives.
        gameObjectAnimation.Rewind();
    }

    void OnDestroy()
    {
        if (GameStateRecorder.Instance != null)
        {
            GameStateRecorder.Instance.RewindOnDemandStateChanged -= HandleRewindOnDemandStateChanged;
        }
    }

    void HandleRewindOnDemandStateChanged(bool state)
    {
        if (state == stateWithRewindOnDemand)
        {
            if (gameObjectAnimation.IsPlaying)
            {
                gameObjectAnimation.Stop();
            }

            gameObjectAnimation.Play();
        }
        else if (state != stateWithRewindOnDemand)
        {
            if (gameObjectAnimation.IsPlaying)
            {
                gameObjectAnimation.Stop();
            }
            // Backward motion is animated only during play or the end-game animation; in any other
            // game state the animation jumps straight back through Rewind.
            if (GameManager.Instance.GameState == GameState.Playing || GameManager.Instance.GameState == GameState.EndGameAnimation)
            {
                gameObjectAnimation.PlayReverse();
            }
            else
            {
                gameObjectAnimation.Rewind();
            }
        }
    }
}
