/*
 * Serializable pair that maps a device performance class to a lighting type.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public class PerClassLighting
{
	public Performance.DevicePerformanceClass devicePerformanceClass;

	public LightingType lightingType;
}
