// Stand-in for the ex2D sprite plugin: the tint shared by sprites, borders and fonts, kept as set.
using UnityEngine;

public class exSpriteBase : exPlane
{
	public Color color = Color.white;
}
