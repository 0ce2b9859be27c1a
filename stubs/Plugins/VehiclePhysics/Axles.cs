// Stand-in for the vehicle-physics package: the car's axles and its wheels (the Wheel components under the car unless set).
using UnityEngine;

public class Axles : MonoBehaviour
{
	public Axle frontAxle = new Axle();
	public Axle rearAxle = new Axle();
	public Axle[] otherAxles = new Axle[0];

	Wheel[] wheels;

	public Wheel[] allWheels
	{
		get
		{
			if (wheels == null || wheels.Length == 0)
			{
				wheels = GetComponentsInChildren<Wheel>(true);
			}
			return wheels;
		}
		set
		{
			wheels = value;
		}
	}

	public int NumberOfAllWheels()
	{
		return allWheels.Length;
	}
}
