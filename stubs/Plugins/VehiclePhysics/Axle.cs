// Stand-in for the vehicle-physics package: one axle's grip, brake and suspension settings, kept as set.
using System;

[Serializable]
public class Axle
{
	public float forwardGripFactor = 1f;
	public float sidewaysGripFactor = 1f;
	public float brakeFrictionTorque = 1500f;
	public float suspensionRate = 20000f;
	public float bumpRate = 4000f;
	public float reboundRate = 4000f;
}
