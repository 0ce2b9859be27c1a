/*
 * Serializable lift identifier paired with a fixed-length array of lift level sequences.
 */
using UnityEngine;

[System.Serializable]
public class LiftLevelConfig{

	public LiftIdentifier liftIdentifier;
	public LiftLevelSequence[] sequenceOfLift;

	public LiftLevelConfig(int numberOfSequences)
	{
		sequenceOfLift = new LiftLevelSequence[numberOfSequences];
	}
}
