/*
 * Serializable holder for an array of GameObjects to switch.
 */
using System;
using UnityEngine;

[Serializable]
public class LiftFloorCarrier
{
	public GameObject[] objectsToSwitch;
}
