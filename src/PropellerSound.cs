/*
 * Serializable settings pairing an audio source with a pitch range and a pitch multiplier.
 */
using System;
using UnityEngine;

[Serializable]
public class PropellerSound
{
	public AudioSource sound;
	public float pitchMin = 0.5f;
	public float pitchMax = 2;
	public float pitchMultiplier = 0.8f;
}
