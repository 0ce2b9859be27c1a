using System;

/// <summary>
/// The lighting type used for one device.
/// </summary>
[Serializable]
public class PerDeviceLighting
{
	public LightingType lightingType;
}
