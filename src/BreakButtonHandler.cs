/// <summary>
/// Callback with no parameters and no result, named for the break button.
/// </summary>
public delegate void BreakButtonHandler();
