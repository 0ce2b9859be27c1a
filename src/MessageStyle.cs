/*
 * Colour, outline flag and icon for a message. The shared Default is white, outlined and has no
 * icon; Warning is yellow, outlined and has the warning icon. Both are mutable public instances.
 */
using UnityEngine;

public class MessageStyle
{
    public bool outline;
    public Color color;
    public MessageIcon icon;

    public static MessageStyle Warning = new MessageStyle(Color.yellow, true, MessageIcon.Warning);
    public static MessageStyle Default = new MessageStyle();

    public MessageStyle()
    {
        color = Color.white;
        outline = true;
        icon = MessageIcon.None;
    }

    public MessageStyle(Color color, bool outline, MessageIcon icon)
    {
        this.color = color;
        this.outline = outline;
        this.icon = icon;
    }
}
