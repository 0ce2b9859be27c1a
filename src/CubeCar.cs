/*
 * Drives the Rigidbody on this object from a CubeCarController found on the same object, applying
 * drive force and steering on every physics step.
 */
using UnityEngine;

public class CubeCar : MonoBehaviour
{
	public float maxForwardForce = 100f;
	public float maxSteerForce = 3f;
	private CubeCarController controller;

	private void Start()
	{
		controller = GetComponent<CubeCarController>();
	}
	private void FixedUpdate()
	{
		if(controller != null)
		{
			// The net push is throttle minus breaks, so throttle 1 with breaks 0.5 gives 50 force
			// along the car's forward axis.
			GetComponent<Rigidbody>().AddForce(transform.forward * maxForwardForce * (controller.throttle - controller.breaks));
			// Overwrites the whole angular velocity each step, so the turn rate about the vertical
			// axis equals maxSteerForce times steer.
			GetComponent<Rigidbody>().angularVelocity = new Vector3(0, maxSteerForce * controller.steer, 0);
		}
	}
}
