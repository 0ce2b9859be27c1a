/*
 * Lets the game end only after FinishGameWithSuccess has been called. It registers itself with
 * FlightManager on Start and clears the flag whenever GameManager raises GameRestart.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Levels;

public class FlightFinishMonitor : GameFinishMonitor {

    private bool endGame = false;

	// Use this for initialization
	void Start () {
        FlightManager.Instance.finishMonitor = this;
        GameManager.Instance.GameRestart += HandleGameRestart;


    }
    
    void HandleGameRestart() {
        endGame = false;
    }

    protected override void OnDestroy() {
       // Skips unsubscribing when no GameManager instance is left during destruction.
       if (GameManager.Instance != null) {
            GameManager.Instance.GameRestart -= HandleGameRestart;
        }
    }
    
    protected override bool CanEndGame() {
        return endGame;
    }

    public void FinishGameWithSuccess() {
        endGame = true;
    }
}
