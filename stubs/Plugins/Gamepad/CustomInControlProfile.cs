// Stand-in for the gamepad plugin: a custom controller profile in the input settings; no gamepad is read.
using System;

[Serializable]
public class CustomInControlProfile
{
}
