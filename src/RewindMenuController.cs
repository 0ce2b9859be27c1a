/*
 * Opens a named menu while the game state recorder is in a chosen state and closes it on any other
 * state.
 */
using UnityEngine;
using ParkingGame;

public class RewindMenuController : MonoBehaviour
{
    public GameStateRecorder.RecorderState enabledState = GameStateRecorder.RecorderState.Rewinding;
    public string menuName = "TimeRewind";

    private void Awake()
    {
        // Subscribes only when a recorder exists and recording is enabled at Awake; otherwise the
        // menu is never toggled.
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            GameStateRecorder.Instance.StateChanged += HandleStateChanged;
        }
    }


    private void OnDestroy()
    {
        // Unsubscribes without checking RecordingEnabled, because removing a handler that was
        // never added has no effect.
        if (GameStateRecorder.Instance != null)
        {
            GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
        }
    }

    private void HandleStateChanged(GameStateRecorder.RecorderState recorderState)
    {
      if (recorderState == enabledState)
        {
            MenuManager.Instance.OpenMenu(menuName);
        }
        else
        {
            var menu = MenuManager.Instance.GetMenu(menuName);
            MenuManager.Instance.CloseMenu(menu);
        }
    }

    private void HandleAnimationFinished(GameObjectAnimation gameObjectAnimation)
    {
        MenuManager.Instance.CloseMenu(menuName);
    }
}
