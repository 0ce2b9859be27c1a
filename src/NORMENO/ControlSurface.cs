/*
 * Rotates a control surface model about a local axis according to smoothed stick input. Each
 * LateUpdate reads horizontal and vertical axes from either the flight manager or the player
 * input, and picks one of them by pivot type. It eases the stored input toward that value, or
 * toward zero while the joystick is unused. It then maps the input's magnitude through the curve,
 * restores the sign, and scales the result by the maximum deflection.
 */
using UnityEngine;

namespace NORMENO
{
	public class ControlSurface : MonoBehaviour {

		public float MaxDeflectionDegrees = 30f;

		public Vector3 ModelRotationAxis = Vector3.left;
		public bool useFlightManager = true;

		public float sensitivity = 4f;

		public AnimationCurve InputCurve;
		public ModelPivotType modelPivot;

		private Quaternion InitialModelRotation = Quaternion.identity;
		private float CurrentDeflection;

		private float curveValue;

		private float input;
		private float targetInput;

		private float horizontal;
		private float vertical;


		// Use this for initialization
		void Start () {
			ModelRotationAxis.Normalize();
			InitialModelRotation = gameObject.transform.localRotation;
		}

		void LateUpdate () {

			if (FlightManager.Instance.joystickIsInUse) {

				if (useFlightManager) {
					horizontal = FlightManager.Instance.axisHorizontal;
					vertical = FlightManager.Instance.axisVertical;
				}
				else {
					horizontal = PlayerInput.Instance.CyclicLeftRight;
					vertical = PlayerInput.Instance.CyclicUpDown;
				}

				switch (modelPivot) {
					case ModelPivotType.PivotLAileron:
						targetInput = horizontal * -1;
						break;

					case ModelPivotType.PivotRAileron:
						targetInput = horizontal;
						break;

					case ModelPivotType.PivotRudder:
						targetInput = horizontal;
						break;

					case ModelPivotType.PivotStabilator:
						targetInput = vertical;
						break;

				}
					
				// Lerp by deltaTime times sensitivity: at sensitivity 4 and 0.02 s frames, the
				// input closes 8% of the remaining gap each frame.
				input = Mathf.Lerp(input, targetInput, Time.deltaTime * sensitivity);
			}
			else {
				input = Mathf.Lerp(input, 0, Time.deltaTime * sensitivity);
			}
				

			curveValue = InputCurve.Evaluate(Mathf.Abs(input));
			curveValue *= Mathf.Sign(input);
	
			CurrentDeflection = curveValue * MaxDeflectionDegrees;

			// Resetting to the starting rotation before rotating keeps deflections from
			// accumulating across frames.
			gameObject.transform.localRotation = InitialModelRotation;
			gameObject.transform.Rotate(ModelRotationAxis, CurrentDeflection);
		}
	}
}
