/// <summary>
/// Names one lift of a level, so that LiftLevelManager can hand it its configuration.
/// </summary>
[System.Serializable]
public class LiftIdentifier {

	public string liftName;

	public override bool Equals(object obj)
	{
		LiftIdentifier other = obj as LiftIdentifier;
		return other != null && other.liftName == liftName;
	}

	public override int GetHashCode()
	{
		return liftName == null ? 0 : liftName.GetHashCode();
	}
}
