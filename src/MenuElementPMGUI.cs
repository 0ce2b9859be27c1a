/*
 * Menu element that falls back to its own animation and bounds components when none are assigned,
 * and reports whether its animation can play.
 */
using UnityEngine;
using BoundsObjectPMGUI = BoundsObject;

public class MenuElementPMGUI : MonoBehaviour
{
	public GameObjectAnimationPMGUI gameObjectAnimation;
	public BoundsObjectPMGUI boundsObject;

	public bool IsAnimationPlayable
	{
		get { return gameObjectAnimation != null && gameObjectAnimation.IsDefined; }
	}

	/// <summary>
	/// Subclasses overriding Awake need to call this to keep the fallbacks.
	/// </summary>
	protected virtual void Awake()
	{
		if(gameObjectAnimation == null)
			gameObjectAnimation = GetComponent<GameObjectAnimationPMGUI>();
		
		if(boundsObject == null)
			boundsObject = GetComponent<BoundsObjectPMGUI>();		
	}	
}
