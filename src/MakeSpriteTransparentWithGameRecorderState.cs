/*
 * Fades sprites by playing a GameObjectAnimation when the GameStateRecorder changes state. It
 * subscribes only if a recorder exists with recording enabled. Entering stateTransparent plays the
 * animation forward and any other state plays it in reverse. While the component is disabled or
 * inactive, it jumps to the matching end frame instead.
 */
using UnityEngine;
using ParkingGame;

public class MakeSpriteTransparentWithGameRecorderState : MonoBehaviour
{
	public GameStateRecorder.RecorderState stateTransparent;
	public GameObjectAnimation gameObjectAnimation;
	public exSprite[] sprites;
	
	// Use this for initialization
	void Start ()
	{
		if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
		{
			InitGameObjectAnimation();
			GameStateRecorder.Instance.StateChanged += new System.Action<GameStateRecorder.RecorderState>(HandleStateChanged);
		}
	}
	
	/// <summary>
	/// Falls back to this object's animation and to all child sprites, inactive ones included, when
	/// none are assigned. It then captures start values, which must happen before the first state
	/// change.
	/// </summary>
	void InitGameObjectAnimation()
	{
		if (gameObjectAnimation == null)
			gameObjectAnimation = gameObject.GetComponent<GameObjectAnimation>();
		
		if (sprites == null || sprites.Length == 0)
			sprites = GetComponentsInChildren<exSprite>(true);
		
		gameObjectAnimation.sprites = sprites;
		gameObjectAnimation.InitStartValues();
	}
	
	void OnDestroy()
	{
		if (GameStateRecorder.Instance != null)
		{
			// An equal delegate on the same method and instance removes the subscription made in
			// Start.
			GameStateRecorder.Instance.StateChanged -= new System.Action<GameStateRecorder.RecorderState>(HandleStateChanged);
		}
	}
	
	void HandleStateChanged (GameStateRecorder.RecorderState state)
	{
		SetState(state);
	}
	
	void SetState()
	{
		if (GameStateRecorder.Instance != null)
			SetState(GameStateRecorder.Instance.State);
	}
	
	void SetState(GameStateRecorder.RecorderState elementState)
	{
		if (elementState == stateTransparent)
		{
			if (enabled && gameObject.activeInHierarchy)
				gameObjectAnimation.Play();
			else
				gameObjectAnimation.SetLastFrame();
		}
		else
		{
			if (enabled && gameObject.activeInHierarchy)
				gameObjectAnimation.PlayReverse();
			else
				gameObjectAnimation.SetLastFrameReversed();
		}
	}
}
