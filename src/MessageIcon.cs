/// <summary>
/// Icon shown with a message; None is the default value.
/// </summary>
public enum MessageIcon
{
    None,
    Warning
}
