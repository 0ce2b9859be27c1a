/*
 * Turns a steering wheel model about its local Y or Z axis by the car controller's steering value
 * times the maximum angle, offset from the rest angle captured at Start.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour
{
    public float maxSteeringAngle = 270;
	public bool rotateAroundY;

	private Transform myTransform;
	private float restAngle;

    [HideInInspector]
    public CarController carController;

	void Start()
	{
		myTransform = transform;
		if(carController == null)
		{
			carController = GetComponentInParent<CarController>();
		}
		if(rotateAroundY)
		{
			restAngle = myTransform.localEulerAngles.y;
		}
		else
		{
			restAngle = myTransform.localEulerAngles.z;
		}
	}
    
    void Update()
    {
        if (carController)
        {
			if(rotateAroundY)
			{
				// Example: a steering value of 0.5 with a maximum of 270 turns the wheel 135
				// degrees past its rest angle, and the other two angles are kept.
				myTransform.localEulerAngles = new Vector3 (myTransform.localEulerAngles.x, 
					restAngle + carController.steering * maxSteeringAngle, myTransform.localEulerAngles.z);
			}
			else
			{
				myTransform.localEulerAngles = new Vector3 (myTransform.localEulerAngles.x, 
					myTransform.localEulerAngles.y, restAngle + carController.steering * maxSteeringAngle);
			}
        }
    }
}
