/// <summary>
/// Accepts a warning message and discards it, since the method body is empty.
/// </summary>
public static class EditorWarningsPopup
{
	public static void DisplayWarning(string warningMessage)
	{
	}
}
