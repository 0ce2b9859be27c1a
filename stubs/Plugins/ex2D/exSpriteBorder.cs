// Stand-in for the ex2D sprite plugin: a bordered sprite keeps its size and tint; Commit puts its size into its mesh; draws nothing.
using UnityEngine;

public class exSpriteBorder : exSpriteBase
{
	public void Commit()
	{
		BuildQuad(PlaneMesh(), new Rect(offset.x - width * 0.5f, offset.y - height * 0.5f, width, height));
	}
}
