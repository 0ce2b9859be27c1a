using UnityEngine;

/// <summary>
/// Element of a menu window whose GameObjectAnimation plays when the window opens or closes.
/// </summary>
public class MenuElement : MonoBehaviour
{
	public GameObjectAnimation gameObjectAnimation;

	public bool IsAnimationPlayable
	{
		get { return gameObjectAnimation != null && gameObjectAnimation.IsDefined; }
	}

	protected virtual void Awake()
	{
		if (gameObjectAnimation == null)
			gameObjectAnimation = GetComponent<GameObjectAnimation>();
	}
}
