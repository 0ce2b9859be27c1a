/// <summary>
/// One move of a lift: from startingFloor to endFloor (indices into the lift's floor heights).
/// </summary>
[System.Serializable]
public class LiftLevelSequence {

	public int startingFloor;
	public int endFloor;
}
