namespace TriangleChecker
{
	/// <summary>
	/// Kind of obstacle; saved with the level as its int value.
	/// </summary>
	public enum TypeOfObject
	{
	}
}
