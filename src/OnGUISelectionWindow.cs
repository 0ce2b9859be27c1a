/// <summary>
/// Adds nothing to OnGUIWindow; it serves as a separate type.
/// </summary>
public class OnGUISelectionWindow : OnGUIWindow
{

}
