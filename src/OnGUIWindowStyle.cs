/*
 * Holds a button size computed once at construction as a fraction of the screen: 0.15 of its width
 * by 0.1 of its height.
 */
using System;
using UnityEngine;

[Serializable]
public class OnGUIWindowStyle
{
    public OnGUIWindowStyle()
    {
        buttonSize = new Vector2(buttonRelativeSize.x * Screen.width, buttonRelativeSize.y * Screen.height); 
    }

    [HideInInspector]
    public Vector2 buttonSize;
    public Vector2 buttonRelativeSize = new Vector2( 0.15f, 0.1f );
}
