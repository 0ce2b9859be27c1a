/*
 * Tweens an ex2D sprite font's top and bottom colors over animationTime. Each color is eased
 * separately from its start color by its own change through Equations.ChangeColor. Before the
 * start, MoveTo sets the start colors; after the end, it sets the target colors. It returns false
 * in both of those cases.
 */
using UnityEngine;

namespace AnimationContainers
{
    /// <summary>
    /// Animates the top and bottom colors (and alphas) of an ex2D sprite font
    /// </summary>
    public class exFontColorAnimation : AnimationContainer
    {
        private exSpriteFont spriteFont;

        private Color changeTop;

        private Color changeBot;

        private Color colorFromTop;

        private Color colorFromBot;

        private Color colorToTop;

        private Color colorToBot;

        public exFontColorAnimation(
            exSpriteFont spriteFont,
            Color colorFromTop,
            Color colorFromBot,
            Color colorToTop,
            Color colorToBot,
            float animationTime,
            Ease ease) : base(spriteFont.transform, animationTime, ease)
        {
            this.spriteFont = spriteFont;
            // Per-channel differences, alpha included, which ChangeColor receives together with
            // the start colors.
            this.changeTop = colorToTop - colorFromTop;
            this.changeBot = colorToBot - colorFromBot;
            this.colorFromTop = colorFromTop;
            this.colorFromBot = colorFromBot;
            this.colorToTop = colorToTop;
            this.colorToBot = colorToBot;
        }

        public override bool MoveTo(float elapsedTime)
        {
            // Inclusive range: at elapsedTime 0 and at animationTime the eased colors are applied
            // and true is returned.
            if (elapsedTime <= animationTime && elapsedTime >= 0)
            {
                spriteFont.topColor = Equations.ChangeColor(elapsedTime, colorFromTop, changeTop, animationTime, ease);
                spriteFont.botColor = Equations.ChangeColor(elapsedTime, colorFromBot, changeBot, animationTime, ease);
                return true;
            }
            else if (elapsedTime > animationTime)
            {
                // Past the end, the stored targets are assigned directly rather than rebuilt from
                // the changes, so the final colors are exactly colorToTop and colorToBot.
                spriteFont.topColor = colorToTop;
                spriteFont.botColor = colorToBot;
                return false;
            }
            else
            {
                spriteFont.topColor = colorFromTop;
                spriteFont.botColor = colorFromBot;
                return false;
            }
        }
    }
}
