using UnityEngine;

namespace ParkingGame
{
	public class SteeringAccelerometer : InputControll
	{
		private float targetValue;

		private float input;

		private void Update()
		{
			input = Input.acceleration.x;
			// A sensitivity of 0 gives 0.5. Otherwise the value is the sensitivity over the range
			// width, shifted down by 0.5.
			float sensitivity = ((PlayerInput.Instance.SteeringSensitivity != 0f) ? (PlayerInput.Instance.SteeringSensitivity / (PlayerInput.maxSteerSensitivity - PlayerInput.minSteerSensitivity) - 0.5f) : 0.5f);
			// The fourth power, signed, keeps the direction. With sensitivity at 0, tilt 0.3 gives
			// about 0.29, and full lock comes near 0.41.
			targetValue = Mathf.Clamp(Mathf.Sign(input) * input * input * input * input * 36f * (1f + sensitivity * 0.15f), -1f, 1f);
			if (Value != targetValue)
			{
				Value = targetValue;
			}
		}
	}
}
