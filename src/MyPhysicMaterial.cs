/*
 * A serializable record pairing a Unity PhysicMaterial with a CarDynamics surface type, grip and
 * friction values, and skid effect flags.
 */
using UnityEngine;

[System.Serializable]
public class MyPhysicMaterial {
	public PhysicMaterial physicMaterial;

	public bool isDirty = false;
	
	public CarDynamics.SurfaceType surfaceType;
	public float grip = 1f;
	public float rollingFriction = 0.018f;
	public float staticFriction = 1f;
	
	public bool isSkidSmoke = true;
	public bool isSkidMark = true;
}
