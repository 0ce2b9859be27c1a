/*
 * Drives a car controller from the shared player input, turning gear-up and gear-down actions into
 * a target gear. The action handler sets inputTargetGear to the forward or reverse value, and
 * GetInput passes it on as the target gear. Once the drivetrain is in the forward gear, GetInput
 * switches inputTargetGear to the automatic value, so later calls keep whatever gear the
 * drivetrain holds.
 */
using UnityEngine;

public class TouchScreenCarController : CarController
{
	/// <summary>
	/// Gear values used here: 0 (the default of targetReverseValue), 2 for forward, and 3, which
	/// makes GetInput keep the drivetrain's own gear.
	/// </summary>
	public readonly int targetAutomaticValue = 3;

	public readonly int targetForwardValue = 2;

	public readonly int targetReverseValue;

	public int inputTargetGear;

	public bool canDrive = true;

	protected override void Start()
	{
		base.Start();
		if (PlayerInput.Instance != null)
		{
			PlayerInput.Instance.ActionInputRegistered += HandlePlayerInputInstanceActionInputRegistered;
		}
		inputTargetGear = drivetrain.gear;
	}

	protected void OnDestroy()
	{
		if (PlayerInput.Instance != null)
		{
			PlayerInput.Instance.ActionInputRegistered -= HandlePlayerInputInstanceActionInputRegistered;
		}
	}

	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		if (PlayerInput.Instance != null)
		{
			// Throttle is scaled by timeScale, so it is zero while timeScale is zero.
			throttleInput = PlayerInput.Instance.Throttle * Time.timeScale;
			brakeInput = PlayerInput.Instance.Brakes;
			steerInput = PlayerInput.Instance.Steer;
			if (canDrive)
			{
				handbrakeInput = PlayerInput.Instance.HandBrake;
			}
			else
			{
				// With canDrive off, the handbrake is held fully on.
				handbrakeInput = 1f;
			}
			startEngineInput = PlayerInput.Instance.Engine;
		}
		else
		{
			throttleInput = 0f;
			brakeInput = 0f;
			steerInput = 0f;
			startEngineInput = false;
			handbrakeInput = 0f;
		}
		clutchInput = 0f;
		// Once inputTargetGear is 3, or while autoReverse is on, the drivetrain's current gear is
		// passed back unchanged.
		if (inputTargetGear > targetForwardValue || drivetrain.autoReverse)
		{
			targetGear = drivetrain.gear;
			return;
		}
		targetGear = inputTargetGear;
		// When the drivetrain is settled in gear 2 and that gear was requested, switches to 3, so
		// later calls keep the drivetrain's gear.
		if (drivetrain.gear == targetForwardValue && inputTargetGear == targetForwardValue && !drivetrain.changingGear)
		{
			inputTargetGear = targetAutomaticValue;
		}
	}

	private void HandlePlayerInputInstanceActionInputRegistered(PlayerInput.InputActions action, object[] param)
	{
		if (canDrive)
		{
			switch (action)
			{
			case PlayerInput.InputActions.GearUp:
				if (inputTargetGear != targetForwardValue)
				{
					inputTargetGear = targetForwardValue;
				}
				break;
			case PlayerInput.InputActions.GearDown:
				if (inputTargetGear != targetReverseValue)
				{
					inputTargetGear = targetReverseValue;
				}
				break;
			}
		}
		else
		{
			// While driving is blocked, any action sets the target gear to 1.
			inputTargetGear = 1;
		}
	}
}
