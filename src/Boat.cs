/*
 * Boat vehicle that routes steering sensitivity and the reverse setting to a BoatController on the
 * same GameObject, caching the lookup on first use.
 */
using UnityEngine;

public class Boat : Vehicle
{
	private BoatController boatController;

	public BoatController BoatController
	{
		get
		{
			if (boatController == null)
			{
				boatController = GetComponent<BoatController>();
			}
			return boatController;
		}
	}

	public override float SteeringSensitivity
	{
		get
		{
			// Falls back to the base value when no controller is attached.
			if (BoatController)
			{
				return BoatController.steerSensivity;
			}
			return base.SteeringSensitivity;
		}
		set
		{
			base.SteeringSensitivity = value;
			if (BoatController)
			{
				boatController.steerSensivity = value;
			}
		}
	}

	public override bool ManualReverse
	{
		get
		{
			return BoatController.autoReverse;
		}
		set
		{
			BoatController.autoReverse = value;
		}
	}
}
