/*
 * Sizes a bordered sprite to fit a message and plays its slide-in and idle animations. After the
 * given duration plus the slide time, it reverses the slide. The hide methods cancel that pending
 * timer first.
 */
using System.Collections;
using UnityEngine;
using ParkingGame;

public class MessageBubble : MonoBehaviour {
	public exSpriteBorder border;
	public exSpriteFont font;
	public GameObjectAnimation offscreenAnimation;
	public GameObjectAnimation idleAnimation;
	public Vector2 margin;

	public void DisplayMessage(string text, float duration) {
		font.text = text;
		font.Commit();
		// Font bounds are multiplied by 10 and the collider divides by 10 again. For example,
		// width 2.5 and margin.x 4 give border width 29 and collider width 2.9.
		border.width = font.boundingRect.width * 10 + margin.x;
		border.height = font.boundingRect.height * 10 + margin.y;

		// The offscreen animation's collider must be a BoxCollider; otherwise the cast gives null
		// and the next line throws.
		BoxCollider boxCollider = offscreenAnimation.GetComponent<Collider>() as BoxCollider;
		boxCollider.size = new Vector3(border.width / 10, border.height / 10, 0);

		offscreenAnimation.Play();
		idleAnimation.Play();

		StartCoroutine(DisplayBubble(text, duration));
	}
	
	public void HideMessage() {
		// Stopping coroutines cancels a pending DisplayBubble, so it cannot reverse the slide a
		// second time later.
		StopAllCoroutines();
		idleAnimation.Stop();
		offscreenAnimation.PlayReverse();
	}

	public void HideMessageImmediate() {
		StopAllCoroutines();
		idleAnimation.Rewind();
		offscreenAnimation.Rewind();
	}

	private IEnumerator DisplayBubble(string text, float duration) {
		yield return new WaitForSeconds(duration + offscreenAnimation.animationTime);
		
		offscreenAnimation.PlayReverse();
		idleAnimation.Stop();
	}
}
