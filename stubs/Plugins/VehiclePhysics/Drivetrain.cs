// Stand-in for the vehicle-physics package: the drivetrain keeps its gear and engine values; Shift changes gear at once, within reverse to top gear.
using System.Collections;
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	/// <summary>Gear indices: reverse, neutral, then the forward gears up to topGear.</summary>
	public int firstReverse = 0;
	public int neutral = 1;
	public int gear = 1;
	int topGear = 7;

	public bool automatic = true;
	public bool autoReverse;
	public bool changingGear;
	public bool blockWheels;

	public float maxPower = 100f;
	public float maxTorque = 200f;
	public float maxPowerRPM = 5000f;
	public float shiftTime = 0.5f;
	public float finalDriveRatio = 3.5f;

	public float rpm;
	public float engineAngularVelo;

	/// <summary>
	/// Settles the drivetrain in its current gear with the engine at rest. It is a coroutine, so
	/// it can also be restarted by name.
	/// </summary>
	IEnumerator Start()
	{
		changingGear = false;
		rpm = 0f;
		engineAngularVelo = 0f;
		yield break;
	}

	/// <summary>
	/// A gear outside reverse..topGear is ignored.
	/// </summary>
	public void Shift(int newGear)
	{
		if (newGear < firstReverse || newGear > topGear)
		{
			return;
		}
		gear = newGear;
		changingGear = false;
	}
}
