/*
 * Rotates the cabin steering wheel through its Animator from the parent car's steering, but only
 * while the cabin camera is active. Each frame it sets the Left and Right bools from the steering
 * sign and the current state. It also sets a smoothed "Speed" float that is positive while
 * steering into the current side and negative to run the clip back toward idle.
 */
using UnityEngine;

using ParkingGame;
using ParkingGame.Cameras;

public class CabinWheelAnimation : MonoBehaviour
{
	private static int IdleState = Animator.StringToHash("Base.Idle");
	private static int RightState = Animator.StringToHash("Base.Right");
	private static int LeftState = Animator.StringToHash("Base.Left");

	public float smooth = .1f;
	public float backSmooth = .1f;
	public float backSpeed = -1.8f;
	public float forwardSpeed = .4f;

	private CarController _carController;
	private Animator _controller;

	public bool inverse;
	private float _speed;
	private float _speedVelo;

	private void Awake()
	{
		_carController = GetComponentInParent<CarController>();
		_controller = GetComponent<Animator>();
	}
	
	private void Update()
	{
		if (CameraSettingsManager.Instance.CurrentCamType != ParkingGame.Cameras.CameraType.Cabin)
			return;

		// With inverse false the sign flips: a steering of 0.5 becomes -0.5 and drives the Left
		// state.
		float steering = (_carController.steering*(inverse ? 1 : -1));

		AnimatorStateInfo state = _controller.GetCurrentAnimatorStateInfo(0);
		
		// Left stays true while steering left, and also while the Left clip is still above time
		// zero with the steering released. That lets the clip unwind before Right can be entered.
		_controller.SetBool("Left", (steering < 0 && (state.fullPathHash == IdleState || state.fullPathHash == LeftState || (state.fullPathHash == RightState && state.normalizedTime <= 0))) || (steering >= 0 && state.fullPathHash == LeftState && state.normalizedTime > 0));
		_controller.SetBool("Right", (steering > 0 && (state.fullPathHash == IdleState || state.fullPathHash == RightState || (state.fullPathHash == LeftState && state.normalizedTime <= 0))) || (steering <= 0 && state.fullPathHash == RightState && state.normalizedTime > 0));

		if ((steering < 0 && state.fullPathHash == LeftState) || ((steering > 0 && state.fullPathHash == RightState)))
		{
			float targetSpeed = forwardSpeed;
			if (_speed < 0)
			{
				// Turning from reverse to forward restarts at a fifth of forwardSpeed (0.08 at the
				// default 0.4) with zero velocity, so no reverse momentum carries over.
				_speed = forwardSpeed/5;
				_speedVelo = 0;
			}
			_speed = Mathf.SmoothDamp(_speed, targetSpeed, ref _speedVelo, smooth);
		}
		else if ((steering >= 0 && state.fullPathHash == LeftState) || ((steering <= 0 && state.fullPathHash == RightState)))
		{
			if (state.normalizedTime > 1)
			{
				// An overshot clip is pinned back to its end so reverse playback starts moving at
				// once.
				_controller.Play(state.fullPathHash, 0, 1);
			}
			float targetSpeed = backSpeed;
			if (_speed > 0)
			{
				_speed = 0;
				_speedVelo = 0;
			}
			_speed = Mathf.SmoothDamp(_speed, targetSpeed, ref _speedVelo, backSmooth);
		}
		else
		{
			// Idle, or steering exactly zero outside a side state: the speed is reset.
			_speed = 0;
			_speedVelo = 0;
		}

		_controller.SetFloat("Speed", _speed);
	}
}
