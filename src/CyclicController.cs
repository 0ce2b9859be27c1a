/*
 * Feeds a DynamicDpad's axes into two input controls, CyclicUpDown and CyclicLeftRight, registered
 * with PlayerInput, and turns the object toward its movement direction. Start must run before
 * Update, because it creates the controls that Update writes to. Each frame the axes pass through
 * a 0.1 dead zone before they are written. When rotationDpad is assigned, it decides the facing
 * instead.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class CyclicController : MonoBehaviour {

	public Camera mainCamera;
	
	public float cameraHeight = 10.0f;

	public float movementSpeed = 10.0f;
	public float turnSpeed = 10.0f;

	private InputControll[] inputControll;
	
	void Start ()
	{
		dpad = gameObject.GetComponent<DynamicDpad>();

		// Index 0 carries the vertical axis and index 1 the horizontal axis.
		inputControll = new InputControll[2];
		for (int i = 0; i < inputControll.Length; i++)
		{
			inputControll[i] = gameObject.AddComponent<InputControll>();
		}

		inputControll[0].name = "CyclicUpDown";
		inputControll[1].name = "CyclicLeftRight";
		PlayerInput.Instance.RegisterControll(inputControll[0]);
		PlayerInput.Instance.RegisterControll(inputControll[1]);

	}

	private DynamicDpad dpad;
	private CharacterController controller;



	public DynamicDpad rotationDpad;
	
	void Update ()
	{
		float dt = Time.deltaTime;
		Vector3 move = new Vector3();

		if (dpad != null)
		{
			move = new Vector3(dpad.Axes.x * movementSpeed * dt, 0, dpad.Axes.y * movementSpeed * dt);


			// Returning here when no HeliController exists also skips the rotationDpad turn below.
			if (HeliController.Instance == null)
				return;
			
			// Values within plus or minus 0.1 are sent as 0; e.g. x = 0.05 gives 0 and x = 0.3
			// gives 0.3.
			if (dpad.Axes.x > 0.1f)
			{
				inputControll[1].Value = dpad.Axes.x;
			}
			else if (dpad.Axes.x < -0.1f)
			{
				inputControll[1].Value = dpad.Axes.x;
			}
			else
			{
				inputControll[1].Value = 0f;
			}
			
			if (dpad.Axes.y > 0.1f)
			{
				inputControll[0].Value = dpad.Axes.y;
			}
			else if (dpad.Axes.y < -0.1f)
			{
				inputControll[0].Value = dpad.Axes.y;
			}
			else
			{
				inputControll[0].Value = 0f;
			}

			// Faces the move direction only when no rotationDpad is set; the zero check keeps a
			// zero vector out of LookRotation.
			if (move.sqrMagnitude != 0 && rotationDpad == null)
			{
				Quaternion wantedRotation = Quaternion.LookRotation(move);
				transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, dt * turnSpeed);
			}
		}

		if (rotationDpad != null && rotationDpad.HasNonZeroInput)
		{
			move = new Vector3(rotationDpad.Axes.x, 0, rotationDpad.Axes.y);
			Quaternion wantedRotation = Quaternion.LookRotation(move);
			// Slerp by dt * turnSpeed eases toward the target; at 60 fps with turnSpeed 10 it
			// closes about one sixth of the remaining angle per frame.
			transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, dt * turnSpeed);
		}
	}
}
