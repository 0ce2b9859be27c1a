// Stand-in for the ex2D sprite plugin: a sprite animation clip, known by its name.
using System;

[Serializable]
public class exSpriteAnimClip
{
	public string name = "";
}
