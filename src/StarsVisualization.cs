using UnityEngine;

/// <summary>
/// Medals shown on the end screen instead of stars; medal i stands for star i+1.
/// </summary>
public class StarsVisualization : MonoBehaviour
{
	public GameObjectAnimation[] medals;
}
