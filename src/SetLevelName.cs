/*
 * Writes the level name to a label each time GameManager reports a vehicle loaded; it strips the
 * word level and shows a plain number when the rest parses.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using Settings;

public class SetLevelName : MonoBehaviour 
{
	
	public Label label;
	private Label Label
	{
		get
		{
			if (label == null)
			{
				label = GetComponent<Label>();
			}
			return label;
		}
	}
	
	void Start()
	{
		GameManager.Instance.VehicleLoaded += HandleLevelLoaded;
	}
	void OnDestroy()
	{
		if (GameManager.Instance)
		{
			GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
		}
	}


	private void HandleLevelLoaded()
	{
		int levelNumber;
		// For example, level07 shows 7, while levelBonus fails to parse and is shown as is.
		bool parse = int.TryParse(GameSettings.Instance.levelSettings.LevelName.Replace("level", string.Empty), out levelNumber);

		if (parse)
		{
			Label.Text = levelNumber.ToString();
		}
		else
		{
			Label.Text = GameSettings.Instance.levelSettings.LevelName;
		}
	}
	
}
