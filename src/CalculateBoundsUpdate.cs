/*
 * Stores this object's bounds, computed once on start, in play and edit mode.
 */
using UnityEngine;
using ParkingGame;

[ExecuteInEditMode]
public class CalculateBoundsUpdate : MonoBehaviour
{
	public Bounds bounds;
	void Start ()
	{
		bounds = Util.CalculateObjectBounds(gameObject);
	}

	void Update ()
	{
	
	}
}
