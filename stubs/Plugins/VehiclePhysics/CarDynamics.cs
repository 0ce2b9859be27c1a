// Stand-in for the vehicle-physics package: car dynamics settings are kept as set; applying them to wheels and brakes has no physics to drive.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
	public enum SurfaceType
	{
	}

	/// <summary>Air density in kg/m³ at sea level.</summary>
	public float airDensity = 1.2f;

	public void SetWheelsParams()
	{
	}

	public void SetBrakes()
	{
	}
}
