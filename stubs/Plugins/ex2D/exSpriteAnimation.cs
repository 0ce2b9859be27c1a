// Stand-in for the ex2D sprite plugin: a sprite animation keeps the clip and frame it is set to; no frames are drawn or advanced.
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
	public exSpriteAnimClip defaultAnimation = new exSpriteAnimClip();

	string currentClip;
	int currentFrame;

	/// <summary>
	/// Shows one frame of the named clip.
	/// </summary>
	public void SetFrame(string clipName, int frame)
	{
		currentClip = clipName;
		currentFrame = frame;
	}

	public void PlayDefault()
	{
		currentClip = defaultAnimation != null ? defaultAnimation.name : null;
		currentFrame = 0;
	}
}
