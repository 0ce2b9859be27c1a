// Stand-in for the gamepad plugin: alternative device profiles in the input settings; no gamepad is read.
using System;

[Serializable]
public class AlternativeDeviceProfiles
{
}
