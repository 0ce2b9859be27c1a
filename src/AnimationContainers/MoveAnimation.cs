/*
 * Tweens a transform's local position from positionFrom by change over animationTime, eased
 * through Equations.ChangeVector. For times outside that range, MoveTo pins the end or start
 * position and returns false.
 */
using UnityEngine;

namespace AnimationContainers
{
    /// <summary>
    /// Animates objects to a local position
    /// </summary>
    public class MoveAnimation : AnimationContainer
    {
        private Vector3 change;

        private Vector3 positionFrom;

        public MoveAnimation(
            Transform transform,
            Vector3 positionFrom,
            Vector3 positionTo,
            float animationTime,
            Ease ease) : base(transform, animationTime, ease)
        {
            // Stores the offset rather than the target; the end position is rebuilt as
            // positionFrom + change.
            this.change = positionTo - positionFrom;
            this.positionFrom = positionFrom;
        }

        public override bool MoveTo(float elapsedTime)
        {
            // Both bounds are inclusive, so elapsedTime equal to animationTime still applies the
            // eased value and returns true.
            if (elapsedTime <= animationTime && elapsedTime >= 0)
            {
                transform.localPosition = Equations.ChangeVector(elapsedTime, positionFrom, change, animationTime, ease);
                return true;
            }
            else if (elapsedTime > animationTime)
            {
                transform.localPosition = positionFrom + change;
                return false;
            }
            else
            {
                transform.localPosition = positionFrom;
                return false;
            }
        }
    }
}
