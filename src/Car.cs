/*
 * Adapts the vehicle base to a car by forwarding shared settings to sibling components. Drive
 * permission and steering time go to the touch-screen controller, reverse mode goes to the
 * drivetrain, and wiper state goes to two optional animators. Component lookups are cached on
 * first use. Stopping the engine also finishes the sound controller, and a collision turns off
 * speed control before the base handles it.
 */
using UnityEngine;
using ParkingGame.Gameplay;


public class Car : Vehicle
{
	private Drivetrain drivetrain;
	private Axles axles;
	private SoundController soundController;
	private TouchScreenCarController carController;

	public override bool CanDrive
	{
		get
		{
			return this.canDrive;
		}
		set
		{
			this.CarController.canDrive = value;
			this.canDrive = value;
		}
	}

	public Drivetrain Drivetrain
	{
		get
		{
			// Unity's null check also treats a destroyed component as null, so the lookup runs
			// again in that case.
			if (this.drivetrain == null)
			{
				this.drivetrain = base.GetComponent<Drivetrain>();
			}

			return this.drivetrain;
		}
	}

	public Axles Axles
	{
		get
		{
			if (this.axles == null)
			{
				this.axles = base.GetComponent<Axles>();
			}

			return this.axles;
		}
	}

	public SoundController SoundController
	{
		get
		{
			if (this.soundController == null)
			{
				this.soundController = base.GetComponent<SoundController>();
			}

			return this.soundController;
		}
	}

	public TouchScreenCarController CarController
	{
		get
		{
			if (this.carController == null)
			{
				this.carController = base.GetComponent<TouchScreenCarController>();
			}

			return this.carController;
		}
	}

	public override float SteeringSensitivity
	{
		get
		{
			// The controller's value wins whenever one is attached, so the base value is only a
			// fallback.
			if (this.CarController)
			{
				return this.CarController.steerTime;
			}
			else
			{
				return base.SteeringSensitivity;
			}
		}
		set
		{
			base.SteeringSensitivity = value;

			if (this.CarController)
			{
				this.CarController.steerTime = value;
			}
		}
	}

	public override bool ManualReverse
	{
		get
		{
			return this.Drivetrain.autoReverse;
		}
		set
		{
			// Turning manual reverse on turns the drivetrain's automatic reverse off, and the
			// reverse.
			this.Drivetrain.autoReverse = !value;
		}
	}

	public bool LeftBlinkers { get; set; }
	public bool RightBlinkers { get; set; }
	public bool Seatbelts { get; set; }
	public int FrontLights { get; set; }
	private bool _wipers;
	public bool Wipers
	{
		set
		{
			_wipers = value;
			// Either animator may be left unassigned, and the value is still stored for the
			// getter.
			if(insideWipers != null)
			{
				insideWipers.SetBool("IsOn", _wipers);
			}
			if(outsideWipers != null)
			{
				outsideWipers.SetBool("IsOn", _wipers);
			}
		}
		get { return _wipers; }
	}

	public Animator insideWipers;
	public Animator outsideWipers;

	public override void StopEngine()
	{
		base.StopEngine();

		if(this.SoundController != null)
		{
			this.SoundController.Finish();
		}
	}


	public override void OnVehicleCollision(Collision collision)
	{
		this.CarController.SpeedControl = false;
		base.OnVehicleCollision(collision);
	}
}
