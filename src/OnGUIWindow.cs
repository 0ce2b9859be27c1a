/*
 * Abstract base component that holds a window's screen rectangle, style, title, id and default
 * flag.
 */
using UnityEngine;

public abstract class OnGUIWindow : MonoBehaviour
{
    [HideInInspector]
    public int id = -1;

    public Rect screenRect;

    public bool isDefault;

    public OnGUIWindowStyle style;

    public string title = "Window title";
}
