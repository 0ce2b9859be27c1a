/*
 * OnGUI window that holds inspector settings: a stressTest flag, gridWidth and gridHeight, a car
 * count and two GUI styles.
 */
using UnityEngine;
using ParkingGame.Levels;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;

public class UnitCarSettingsWindow : OnGUIWindow
{
	public bool stressTest = false;

	public int gridWidth = 354;
	public int gridHeight = 262;
	/// <summary>
	/// Hidden from the inspector, but the field is still public and serialized.
	/// </summary>
	[HideInInspector]
	public int carsNumber = 0;

	public GUIStyle powerStyle;
	public GUIStyle torqueStyle;
	
	private void LoadGrid()
	{	
	}
}
