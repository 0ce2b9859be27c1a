using UnityEngine;

namespace AnimationContainers
{
    /// <summary>
    /// One tween of a GameObjectAnimation over animationTime seconds.
    /// </summary>
    public abstract class AnimationContainer
    {
        protected Transform transform;

        protected float animationTime;

        protected Ease ease;

        public AnimationContainer(Transform transform, float animationTime, Ease ease)
        {
            this.transform = transform;
            this.animationTime = animationTime;
            this.ease = ease;
        }

        /// <summary>
        /// Applies the value at elapsedTime; returns true while elapsedTime is inside the animation.
        /// </summary>
        public abstract bool MoveTo(float elapsedTime);
    }
}
