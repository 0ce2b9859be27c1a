/*
 * Tweens an ex2D sprite's color, alpha included, from colorFrom to colorTo over animationTime via
 * Equations.ChangeColor. Outside that range, MoveTo pins the start or end color and returns false.
 */
using UnityEngine;

namespace AnimationContainers
{
    /// <summary>
    /// Animates the color (and alpha) of an ex2D sprite
    /// </summary>
    public class exSpriteColorAnimation : AnimationContainer
    {
        private exSprite sprite;

        private Color change;

        private Color colorFrom;

        private Color colorTo;

        public exSpriteColorAnimation(
            exSprite sprite,
            Color colorFrom,
            Color colorTo,
            float animationTime,
            Ease ease) : base(sprite.transform, animationTime, ease)
        {
            this.sprite = sprite;
            // Subtraction is per channel; for example, fading alpha from 1 to 0 gives an alpha
            // change of -1.
            this.change = colorTo - colorFrom;
            this.colorFrom = colorFrom;
            this.colorTo = colorTo;
        }

        public override bool MoveTo(float elapsedTime)
        {
            if (elapsedTime <= animationTime && elapsedTime >= 0)
            {
                sprite.color = Equations.ChangeColor(elapsedTime, colorFrom, change, animationTime, ease);
                return true;
            }
            else if (elapsedTime > animationTime)
            {
                // Past the end, colorTo is set exactly, so the last frame lands on the target.
                sprite.color = colorTo;
                return false;
            }
            else
            {
                sprite.color = colorFrom;
                return false;
            }
        }
    }
}
