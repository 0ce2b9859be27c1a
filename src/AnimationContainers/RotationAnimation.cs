/*
 * Rotates a transform for an elapsed time supplied by the caller rather than read from a clock, so
 * playback can seek or run backwards. The constructor stores the start and the offset, and
 * transform, animationTime and ease come from AnimationContainer. MoveTo eases each Euler
 * component through Equations.ChangeVector and reports whether the time was inside the animation.
 */
using UnityEngine;

namespace AnimationContainers
{
    /// <summary>
    /// Animates objects to rotataion
    /// Uses euler angles and lerp between iniial and target rotation.
    /// Can make extreme rotatations backwards.
    /// </summary>
    public class RotationAnimation : AnimationContainer
    {
        private Vector3 change;
        private Vector3 rotateFrom;
        

        public RotationAnimation(
            Transform transform,
            Vector3 rotateFrom,
            Vector3 rotateTo,
            float animationTime,
            Ease ease) : base(transform, animationTime, ease)
        {
            // Euler values are subtracted per component as given, so (0,0,0) to (0,350,0) turns
            // 350 degrees rather than 10 back.
            this.change = rotateTo - rotateFrom;
            this.rotateFrom = rotateFrom;
        }
            

        public override bool MoveTo(float elapsedTime)
        {
            bool animating = true;
            // Both bounds are inclusive, so exactly animationTime still returns true.
            if (elapsedTime <= animationTime && elapsedTime >= 0) // during animation
            {
                transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, rotateFrom, change, animationTime, ease));
            }
            else if (elapsedTime > animationTime) //overshoot
            {
                // Past the end the rotation is pinned to start plus change and false is returned;
                // a negative time below pins it to the start.
                transform.localRotation = Quaternion.Euler(rotateFrom + change);
                animating = false;
            }
            else //undershoot
            {
                transform.localRotation = Quaternion.Euler(rotateFrom);
                animating = false;
            }

            return animating;
        }
    }
}
