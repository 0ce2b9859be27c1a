/*
 * On each level load, writes the level's target time, formatted by TextUtils, into the assigned
 * Label, or into the Label on this object.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class TargetTime : MonoBehaviour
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

	protected void Awake()
	{
		GameManager.Instance.LevelLoaded += HandleLevelLoaded;
	}

	private void HandleLevelLoaded()
	{
		Label.Text = TextUtils.TimeFormater(GameManager.Instance.CurrentLevelSettings.TargetTime);
	}
}
