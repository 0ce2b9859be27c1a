/*
 * Keeps its GameObject active only while the level's game mode equals gameModeActive, checking
 * once at Start and again on every GameModeChanged event.
 */
using Settings;
using UnityEngine;

public class ShowElementWithMode : MonoBehaviour {

    public GameMode gameModeActive;

    void Start() {

        // The subscription is made in Start and not in OnEnable, so the handler keeps firing while
        // the object is inactive and can turn it back on.
        GameSettings.Instance.levelSettings.GameModeChanged += HandleGameSettingsInstancelevelSettingsGameModeChanged;

        SetObjectActive(GameSettings.Instance.levelSettings.GameMode);
    }

    void OnDestroy() {
        GameSettings.Instance.levelSettings.GameModeChanged -= HandleGameSettingsInstancelevelSettingsGameModeChanged;
    }

    private void HandleGameSettingsInstancelevelSettingsGameModeChanged(GameMode gameMode) {
        SetObjectActive(gameMode);
    }

    private void SetObjectActive(GameMode gameMode) {
        // Compares against activeInHierarchy, so an object hidden by an inactive parent still gets
        // SetActive(true) when the mode matches.
        if (gameMode == gameModeActive && !gameObject.activeInHierarchy) {
            gameObject.SetActive(true);            
        } else if(gameMode != gameModeActive && gameObject.activeInHierarchy){
            gameObject.SetActive(false);
        }
    }
}
