/// <summary>
/// Two kinds of menu window; NormalWindow is the default value.
/// </summary>
public enum MenuWindowType
{
	NormalWindow,
	PopupWindow
}
