/*
 * Plays one of two fall animations on collision, picking the clip from the direction of the
 * impact's relative velocity against this object's right axis.
 */
using UnityEngine;

namespace ParkingGame.Levels
{
	public class AnimatedObstacle : Obstacle
	{
		new Animation animation;
		public string animationForward = "fallForward";
		public string animationBackward = "fallBackward";

		protected override void Awake ()
		{
			base.Awake ();

			animation = GetComponent<Animation> ();

		}

		public override void ReactToCollision (Collision collision)
		{

			// Below 90 degrees the relative velocity has a component along transform.right and
			// plays the forward clip; exactly 90 or more plays the backward clip.
			float angle = Vector3.Angle (transform.right, collision.relativeVelocity);
			if (angle < 90) {
				animation.Play (animationForward);
			} else {
				animation.Play (animationBackward);
			}
		}
	}
}
