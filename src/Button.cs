/*
 * Touch button. HandleColliderTouchDown, HandleColliderTouchUp and HandleColliderTouchCancel each
 * set buttonState, run the matching animation and then raise ButtonDown, ButtonUp or ButtonCancel.
 * With UseGameObjectAnimation, a press plays the GameObjectAnimation forward and a release plays
 * it in reverse. A cancel stops and rewinds it.
 */
using System;
using UnityEngine;

/// <summary>
/// Touch button driven by its ObserverCollider: goes down on touch down and up on touch up, plays its
/// press animation and raises ButtonDown, ButtonUp and ButtonCancel.
/// </summary>
[RequireComponent(typeof(ObserverCollider))]
public class Button : TouchSurface
{
	public enum ButtonAnimationType
	{
		None,
		UseGameObjectAnimation
	}

	public enum ButtonState
	{
		Up,
		Down
	}

	public ButtonAnimationType buttonAnimationType;

	public GameObjectAnimation gameObjectAnimation;

	public ButtonState buttonState;

	public event Action<Button> ButtonUp;

	public event Action<Button> ButtonDown;

	public event Action<Button> ButtonCancel;

	protected override void Awake()
	{
		base.Awake();
		// Looks for a GameObjectAnimation on this object only when animation is enabled and none
		// was assigned.
		if (buttonAnimationType == ButtonAnimationType.UseGameObjectAnimation && gameObjectAnimation == null)
		{
			gameObjectAnimation = GetComponent<GameObjectAnimation>();
		}
	}

	public override void HandleColliderTouchDown(ObserverTouch touch)
	{
		buttonState = ButtonState.Down;
		AnimateDown();
		OnButtonDown();
	}

	public override void HandleColliderTouchUp(ObserverTouch touch)
	{
		buttonState = ButtonState.Up;
		AnimateUp();
		OnButtonUp();
	}

	public override void HandleColliderTouchCancel(ObserverTouch touch)
	{
		// A cancel leaves the button Up just as a release does, but raises ButtonCancel instead of
		// ButtonUp.
		buttonState = ButtonState.Up;
		AnimateCancel();
		OnButtonCancel();
	}

	/// <summary>
	/// Virtual, so subclasses can replace the animation. It does nothing with None or when no
	/// animation is found.
	/// </summary>
	protected virtual void AnimateDown()
	{
		if (buttonAnimationType == ButtonAnimationType.UseGameObjectAnimation && gameObjectAnimation != null)
		{
			gameObjectAnimation.Play();
		}
	}

	protected virtual void AnimateUp()
	{
		if (buttonAnimationType == ButtonAnimationType.UseGameObjectAnimation && gameObjectAnimation != null)
		{
			gameObjectAnimation.PlayReverse();
		}
	}

	protected virtual void AnimateCancel()
	{
		if (buttonAnimationType == ButtonAnimationType.UseGameObjectAnimation && gameObjectAnimation != null)
		{
			// Stops and rewinds the press animation instead of playing it in reverse as a release
			// does.
			gameObjectAnimation.Stop();
			gameObjectAnimation.Rewind();
		}
	}

	protected virtual void OnButtonDown()
	{
		if (ButtonDown != null)
		{
			ButtonDown(this);
		}
	}

	protected virtual void OnButtonUp()
	{
		if (ButtonUp != null)
		{
			ButtonUp(this);
		}
	}

	protected virtual void OnButtonCancel()
	{
		if (ButtonCancel != null)
		{
			ButtonCancel(this);
		}
	}
}
