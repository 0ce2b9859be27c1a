/*
 * Shows the comfort score in a sprite font while a level is loaded. When a vehicle loads under any
 * scoring mode other than comfort, the bar hides itself.
 */
using UnityEngine;
using ParkingGame.Scoring;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;

public class ComfortBar : MonoBehaviour 
{
	public exSpriteFont scores;
	
	private void Awake() 
	{
		ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded += LevelLoaded;
	}
	
	private void OnDestroy() {
		// The manager can be null during teardown, so removing the handler is guarded.
		if(GameManager.Instance != null)
			ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded -= LevelLoaded;
	}
	
	private void Update() {
		
		if(GameManager.Instance.IsLevelLoaded)
		{
			scores.text = ComfortPoints.Instance.currentPoints.ToString();
		}
	}
	
	private void LevelLoaded()
	{
		if(GameConfigDataManager.Instance.Config.ScoringMode == ScoringMode.Comfort)
		{
			this.gameObject.SetActive(true);
		} 
		else
		{
			this.gameObject.SetActive(false);
		}
	
	}
}
