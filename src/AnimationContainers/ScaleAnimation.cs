/*
 * Scale counterpart of RotationAnimation, with no Euler conversion: localScale is eased by
 * Equations.ChangeVector for a caller-given elapsed time. MoveTo returns whether that time lay
 * inside [0, animationTime].
 */
using UnityEngine;

namespace AnimationContainers
{
    /// <summary>
    /// Animates objects to scale
    /// </summary>
    public class ScaleAnimation : AnimationContainer
    {
        /// <summary>
        /// Differnce between initial and target scale
        /// </summary>
        private Vector3 change;

        private Vector3 scaleFrom;

        /// <summary>
        /// Class constructor.
        /// </summary>    
        public ScaleAnimation(
            Transform transform,
            Vector3 scaleFrom,
            Vector3 scaleTo,
            float animationTime,
            Ease ease) : base(transform, animationTime, ease)
        {     
            // Kept as an offset because ChangeVector takes start and change; scaleFrom + change
            // gives back the target.
            this.change = scaleTo - scaleFrom;
            this.scaleFrom = scaleFrom;
            
        }


        // Override implementation
        public override bool MoveTo(float elapsedTime)
        {
            if (elapsedTime <= animationTime && elapsedTime >= 0) // during animation
            {
                transform.localScale = Equations.ChangeVector(elapsedTime, scaleFrom, change, animationTime, ease);
                return true;
            }

            else if (elapsedTime > animationTime) //overshoot
            {
                // Example: from (1,1,1) to (2,2,2) over 2 seconds, a time of 3 sets (2,2,2) and
                // returns false.
                transform.localScale = scaleFrom + change;
                return false;

            }
            else //undershoot
            {
                // A negative time, such as after seeking before the start, pins the start scale
                // and also returns false.
                transform.localScale = scaleFrom;
                return false;
            }
        }

    }
}
