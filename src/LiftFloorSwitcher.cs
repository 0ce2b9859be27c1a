/*
 * Turns the mesh renderers of lift floors on and off as one group per floor. Start gathers every
 * renderer under each floor's switchable objects, hides them all and records every floor as
 * inactive. SwitchFloor then changes a floor only when its state differs, and all floors are
 * hidden again on level preload and on restart.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiftFloorSwitcher : MonoBehaviour
{
	public LiftFloorCarrier[] floorToSwitch;
	
	private List<MeshRenderer>[] meshRenderers;
	private bool[] activeFloors;
	private bool isStarted;
	
	void Start()
	{
		if (floorToSwitch != null)
		{
			meshRenderers = new List<MeshRenderer>[floorToSwitch.Length];
			activeFloors = new bool[floorToSwitch.Length];
			for (int i = 0; i < floorToSwitch.Length; i++)
			{
				meshRenderers[i] = new List<MeshRenderer>();
				activeFloors[i] = false;
				
				// A null floor keeps an empty renderer list, so switching it only flips its flag.
				if (floorToSwitch[i] == null)
				{
					continue;
				}
				
				for (int j = 0; j < floorToSwitch[i].objectsToSwitch.Length; j++)
				{
					foreach(MeshRenderer mr in floorToSwitch[i].objectsToSwitch[j].GetComponentsInChildren<MeshRenderer>())
					{
						meshRenderers[i].Add(mr);
						mr.enabled = false;
					}
				}
			}
		}
		
		if (ParkingGame.Gameplay.GameManager.Instance != null)
		{
			ParkingGame.Gameplay.GameManager.Instance.LevelPreload += ResetOnLevel;
			ParkingGame.Gameplay.GameManager.Instance.GameRestart += ResetOnLevel;
		}
		
		isStarted = true;
	}
	
	void OnDestroy()
	{
		if (ParkingGame.Gameplay.GameManager.Instance != null)
		{
			ParkingGame.Gameplay.GameManager.Instance.LevelPreload -= ResetOnLevel;
			ParkingGame.Gameplay.GameManager.Instance.GameRestart -= ResetOnLevel;
		}
	}
	
	private void ResetOnLevel()
	{
		DisableAll();
	}
	
	public void SwitchFloor(int floor, bool enable)
	{
		// Calls made before Start has run are ignored.
		if (isStarted)
		{
			// Out-of-range indices are clamped; for example, with 3 floors, 5 becomes 2 and -1
			// becomes 0.
			if (floor >= activeFloors.Length)
			{
				floor = activeFloors.Length-1;
			}
			else if (floor < 0)
			{
				floor = 0;
			}
			
			if (activeFloors != null && activeFloors[floor] != enable)
			{
				foreach(MeshRenderer mr in meshRenderers[floor])
				{
					mr.enabled = enable;
				}
				
				activeFloors[floor] = enable;
			}
		}
	}
	
	public void DisableAll()
	{
		for (int i = 0; i < activeFloors.Length; i++)
		{
			// Goes through SwitchFloor, so floors that are already off are skipped.
			SwitchFloor(i, false);
		}
	}
}
