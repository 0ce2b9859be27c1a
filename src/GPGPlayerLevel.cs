/*
 * Holds a player level number and its experience-point bounds.
 */
using UnityEngine;

public class GPGPlayerLevel 
{
	public int level;
	public long minExperiencePoints;
	public long maxExperiencePoints;

}
