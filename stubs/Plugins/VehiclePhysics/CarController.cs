// Stand-in for the vehicle-physics package: the car controller reads its input each physics step, keeps the steering and brake input and hands the wanted gear to the drivetrain; no forces are simulated.
using UnityEngine;

public class CarController : MonoBehaviour
{
	protected Drivetrain drivetrain;

	public float steerTime = 1f;
	public float steerReleaseTime = 1f;
	public float veloSteerTime = 1f;
	public float veloSteerReleaseTime = 1f;

	/// <summary>Current steering, -1 (left) to 1 (right), as last read from the input.</summary>
	public float steering;
	public float brakeInput;
	public bool reverse;
	public bool SpeedControl;

	protected virtual void Start()
	{
		drivetrain = GetComponent<Drivetrain>();
	}

	/// <summary>
	/// A controller without a drivetrain has nothing to drive and reads no input.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if (drivetrain == null)
		{
			return;
		}
		float throttleInput, brake, steerInput, handbrake, clutch;
		bool startEngine;
		int targetGear;
		GetInput(out throttleInput, out brake, out steerInput, out handbrake, out clutch, out startEngine, out targetGear);

		brakeInput = Mathf.Clamp01(brake);
		steering = Mathf.Clamp(steerInput, -1f, 1f);

		if (targetGear != drivetrain.gear)
		{
			drivetrain.Shift(targetGear);
		}
	}

	/// <summary>
	/// The input of one physics step. Without a player input this holds the car still in its
	/// current gear; input controllers override it.
	/// </summary>
	protected virtual void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		throttleInput = 0f;
		brakeInput = 0f;
		steerInput = 0f;
		handbrakeInput = 0f;
		clutchInput = 0f;
		startEngineInput = false;
		targetGear = drivetrain != null ? drivetrain.gear : 0;
	}
}
