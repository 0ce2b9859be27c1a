// Stand-in for the vehicle-physics package: a wheel keeps its slip, spin and ground-hit values as set; no tyre model runs.
using UnityEngine;

public class Wheel : MonoBehaviour
{
	public GameObject model;
	public bool isPowered;

	public float slipAngle;
	public float slipVelo;
	public float slipRatio;
	public float lateralSlip;

	public float angularVelocity;
	public float rotation;

	public RaycastHit hitDown;

	public void ResetSkidmarks()
	{
	}
}
