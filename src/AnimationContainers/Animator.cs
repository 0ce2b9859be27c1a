/*
 * Coroutines that tween a Transform's local position, scale or rotation, or a sprite's or mesh's
 * color, toward a target over a duration. Each one is an iterator meant for a MonoBehaviour's
 * StartCoroutine. Every frame it writes one interpolated value and yields, and after the loop it
 * snaps to the exact target. Variants differ in three ways: the clock (Time.time, which follows
 * Time.timeScale, or Time.realtimeSinceStartup, which does not), whether the start comes from the
 * object or from a parameter, and linear Lerp versus Equations.ChangeVector or ChangeColor with an
 * Ease. PingPongAnimation chains delegate-shaped tweens back and forth, and each coroutine keeps
 * only its own locals.
 */
using UnityEngine;
using System.Collections;
using ParkingGame;

namespace AnimationContainers
{
    /// <summary>
    /// Inside the AnimationContainers namespace the bare name Animator binds to this class, not to
    /// UnityEngine.Animator, because a namespace's own types take precedence over types brought in
    /// by using directives.
    /// </summary>
    public static class Animator
    {
        /// <summary>
        /// Matches the four-argument overloads of MoveTo, ScaleTo and RotateTo that take explicit
        /// from and to values, so any of those can be handed to PingPongAnimation; the overloads
        /// with an Ease parameter have a fifth argument and do not fit.
        /// </summary>
        public delegate IEnumerator AnimationDelegate(Transform transform, Vector3 valueFrom, Vector3 valueTo, float time);

        /// <summary>
        /// Linear move from wherever the object is when the coroutine first runs: the start time
        /// and position are read on the first MoveNext, which StartCoroutine performs at once, not
        /// when this method is called.
        /// </summary>
        public static IEnumerator MoveTo(Transform transform, Vector3 position, float animationTime)
        {
            float startTime = Time.time;
            // Zero here, since Time.time holds one value for the whole frame.
            float elapsedTime = Time.time - startTime;
            var startPosition = transform.localPosition;

            // The body runs at least once, so the first frame applies the start value even when
            // the duration is already over. Progress comes from time taken before the previous
            // yield, so each frame shows the previous frame's time. With animationTime 2 and 0.5 s
            // gone, Lerp gets 0.25 and the object is a quarter of the way.
            do
            {
                transform.localPosition = Vector3.Lerp(startPosition, position, elapsedTime / animationTime);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            // The last Lerp used a time short of the end, so this assignment makes the object land
            // exactly on the target.
            transform.localPosition = position;
        }

        /// <summary>
        /// Same as above but from a given start; the first frame's Lerp at fraction 0 places the
        /// object on startPosition, so it jumps there if it was elsewhere.
        /// </summary>
        public static IEnumerator MoveTo(Transform transform, Vector3 startPosition, Vector3 position, float animationTime)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            
            do
            {
                transform.localPosition = Vector3.Lerp(startPosition, position, elapsedTime / animationTime);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localPosition = position;
        }

        /// <summary>
        /// Eased move: Equations.ChangeVector gets elapsed time, start, change, duration and the
        /// ease, rather than a 0..1 fraction, and no clamping is applied here. For a start of
        /// (0,0,0) and a target of (4,0,0) the change is (4,0,0).
        /// </summary>
        public static IEnumerator MoveTo(Transform transform, Vector3 position, float animationTime, Ease ease)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            var startPosition = transform.localPosition;
            var change = position - startPosition;

            do
            {
                transform.localPosition = Equations.ChangeVector(elapsedTime, startPosition, change, animationTime, ease);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localPosition = position;
        }

        /// <summary>
        /// Eased move between given endpoints; the transform's current position is never read, so
        /// it has no effect on the path.
        /// </summary>
        public static IEnumerator MoveTo(Transform transform, Vector3 startPosition, Vector3 position, float animationTime, Ease ease)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            var change = position - startPosition;

            do
            {
                transform.localPosition = Equations.ChangeVector(elapsedTime, startPosition, change, animationTime, ease);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localPosition = position;
        }

        /// <summary>
        /// Real-time variants time themselves with realtimeSinceStartup, so they keep running at
        /// normal speed when Time.timeScale is 0 or lowered, and animationTime counts wall-clock
        /// seconds.
        /// </summary>
        public static IEnumerator MoveToRealTime(Transform transform, Vector3 destinationPosition, float animationTime)
        {
            // Starts at zero, so the first frame's Lerp writes exactly the start position.
            float elapsedTime = 0f;
            var startTime = Time.realtimeSinceStartup;
            var startPosition = transform.localPosition;

            do
            {
                transform.localPosition = Vector3.Lerp(startPosition, destinationPosition, elapsedTime / animationTime);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localPosition = destinationPosition;
        }

        public static IEnumerator MoveToRealTime(Transform transform, Vector3 destinationPosition, float animationTime, Ease ease)
        {
            float elapsedTime = 0f;
            var startTime = Time.realtimeSinceStartup;
            var startPosition = transform.localPosition;
            var change = destinationPosition - startPosition;

            do
            {
                transform.localPosition = Equations.ChangeVector(elapsedTime, startPosition, change, animationTime, ease);                
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localPosition = destinationPosition;
        }

        /// <summary>
        /// Both endpoints are given, so the current position is ignored; change is moveTo minus
        /// moveFrom, e.g. (1,0,0) to (1,3,0) gives (0,3,0).
        /// </summary>
        public static IEnumerator MoveRealTime(Transform transform, Vector3 moveFrom, Vector3 moveTo, float animationTime, Ease ease)
        {
            float elapsedTime = 0f;
            var startTime = Time.realtimeSinceStartup;            
            var change = moveTo - moveFrom;

            do
            {
                transform.localPosition = Equations.ChangeVector(elapsedTime, moveFrom, change, animationTime, ease);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localPosition = moveTo;
        }


        /// <summary>
        /// The scale overloads mirror the MoveTo ones on localScale, with the same clock choice,
        /// the same first-frame write and the same final snap.
        /// </summary>
        public static IEnumerator ScaleTo(Transform transform, Vector3 scale, float animationTime)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            var startScale = transform.localScale;

            do
            {
                transform.localScale = Vector3.Lerp(startScale, scale, elapsedTime / animationTime);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localScale = scale;
        }

        public static IEnumerator ScaleTo(Transform transform, Vector3 startScale, Vector3 scale, float animationTime)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;            

            do
            {
                transform.localScale = Vector3.Lerp(startScale, scale, elapsedTime / animationTime);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localScale = scale;
        }

        public static IEnumerator ScaleTo(Transform transform, Vector3 scale, float animationTime, Ease ease)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            var startScale = transform.localScale;
            var change = scale - startScale;

            do
            {
                transform.localScale = Equations.ChangeVector(elapsedTime, startScale, change, animationTime, ease);                
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localScale = scale;
        }

        public static IEnumerator ScaleToRealTime(Transform transform, Vector3 scale, float animationTime)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;
            var startScale = transform.localScale;

            do
            {
                transform.localScale = Vector3.Lerp(startScale, scale, elapsedTime / animationTime);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localScale = scale;
        }

        public static IEnumerator ScaleToRealTime(Transform transform, Vector3 scale, float animationTime, Ease ease)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;
            var startScale = transform.localScale;
            var change = scale - startScale;
            

            do
            {
                transform.localScale = Equations.ChangeVector(elapsedTime, startScale, change, animationTime, ease);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localScale = scale;
        }

        public static IEnumerator ScaleRealTime(Transform transform, Vector3 scaleFrom, Vector3 scaleTo, float animationTime, Ease ease)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;            
            var change = scaleTo - scaleFrom;


            do
            {
                transform.localScale = Equations.ChangeVector(elapsedTime, scaleFrom, change, animationTime, ease);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localScale = scaleTo;
        }

        /// <summary>
        /// The target is given in Euler degrees and converted once; here the linear blend runs on
        /// quaternions, while the eased overloads below blend Euler components.
        /// </summary>
        public static IEnumerator RotateTo(Transform transform, Vector3 rotation, float animationTime)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            Quaternion targetRotation = Quaternion.Euler(rotation);
            var startRotation = transform.localRotation;           

            do
            {
                transform.localRotation = Quaternion.Lerp(startRotation, targetRotation, elapsedTime / animationTime);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localRotation = targetRotation;
        }

        public static IEnumerator RotateTo(Transform transform, Vector3 startRotation, Vector3 rotation, float animationTime)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            Quaternion targetRotation = Quaternion.Euler(rotation);
            // Chained assignment: puts the object on the start rotation right away and keeps that
            // same quaternion as the Lerp origin.
            Quaternion startRotationQuaternion = transform.localRotation = Quaternion.Euler(startRotation);

            do
            {
                transform.localRotation = Quaternion.Lerp(startRotationQuaternion, targetRotation, elapsedTime / animationTime);
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localRotation = targetRotation;
        }

        /// <summary>
        /// Eased rotation works per Euler component. The start comes from eulerAngles, which Unity
        /// reports in 0..360, so change can take the long way: a start yaw of 350 and a target of
        /// 10 give a change of -340, and the object turns 340 degrees backwards instead of 20
        /// forwards.
        /// </summary>
        public static IEnumerator RotateTo(Transform transform, Vector3 rotation, float animationTime, Ease ease)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            var startRotation = transform.localRotation.eulerAngles;
            var change = rotation - startRotation;

            do
            {
                transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, startRotation, change, animationTime, ease)); // Quaternion itp. neveikia su mūsų kreivėm
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localRotation = Quaternion.Euler(rotation);
        }

        /// <summary>
        /// Here the start is used exactly as given, without wrapping, so passing 0 and 360 for one
        /// component makes a full turn.
        /// </summary>
        public static IEnumerator RotateTo(Transform transform, Vector3 startRotation, Vector3 rotation, float animationTime, Ease ease)
        {
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;
            var change = rotation - startRotation;
            // Writes the start orientation before the first yield so the object is in place at
            // once.
            transform.localRotation =  Quaternion.Euler(startRotation);            

            do
            {
                transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, startRotation, change, animationTime, ease));
                elapsedTime = Time.time - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localRotation = Quaternion.Euler(rotation);
        }

        /// <summary>
        /// Real-time version of the eased rotation with explicit endpoints; it also writes
        /// rotateFrom to the transform before looping.
        /// </summary>
        public static IEnumerator RotateRealTime(Transform transform, Vector3 rotateFrom, Vector3 rotateTo, float animationTime, Ease ease)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = Time.realtimeSinceStartup - startTime;
            var change = rotateTo - rotateFrom;
            transform.localRotation = Quaternion.Euler(rotateFrom);

            do
            {
                transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, rotateFrom, change, animationTime, ease));
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            transform.localRotation = Quaternion.Euler(rotateTo);
        }

        /// <summary>
        /// Blends from the sprite's current color every frame, not from a fixed start, so each step
        /// covers a fraction of the remaining gap. For a channel going 0 to 1, fraction 0.25 gives
        /// 0.25 and then fraction 0.5 gives 0.25 + 0.5 × 0.75 = 0.625, ahead of a straight line;
        /// the final assignment sets the exact color.
        /// </summary>
        public static IEnumerator LerpExSpriteToColor(exSprite sprite, Color color, float animationTime)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;

            do
            {
                sprite.color = Color.Lerp(sprite.color, color, elapsedTime/animationTime);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            sprite.color = color;
        }

        /// <summary>
        /// Same approach for a SpriteRenderer: each frame's blend starts from the renderer's
        /// present color.
        /// </summary>
        public static IEnumerator LerpMeshColorRealTime(SpriteRenderer sprite, Color color, float animationTime)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;

            do
            {
                sprite.color = Color.Lerp(sprite.color, color, elapsedTime / animationTime);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            sprite.color = color;
        }

        /// <summary>
        /// Fixed endpoints, so progress is linear in real time and the sprite's prior color is
        /// ignored.
        /// </summary>
        public static IEnumerator LerpExSpriteColorRealTime(exSprite sprite, Color colorFrom, Color colorTo, float animationTime)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;

            do
            {
                sprite.color = Color.Lerp(colorFrom, colorTo, elapsedTime / animationTime);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            sprite.color = colorTo;
        }

        public static IEnumerator LerpExSpriteColorRealTime(exSprite sprite, Color colorFrom, Color colorTo, float animationTime, Ease ease)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;
            // Color subtraction is per channel with alpha included, so the ease also shapes any
            // fade.
            var change = colorTo - colorFrom;

            do
            {
                sprite.color = Equations.ChangeColor(elapsedTime, colorFrom, change, animationTime, ease);
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            sprite.color = colorTo;
        }

        /// <summary>
        /// Works through Util.SetMeshColors, handing it one blended color per frame and colorTo at
        /// the end.
        /// </summary>
        public static IEnumerator LerpMeshColorRealTime(Mesh mesh, Color colorFrom, Color colorTo, float animationTime)
        {
            float startTime = Time.realtimeSinceStartup;
            float elapsedTime = 0f;
            

            do
            {
                Color color = Color.Lerp(colorFrom, colorTo, elapsedTime / animationTime);
                Util.SetMeshColors(mesh, color);                
                
                elapsedTime = Time.realtimeSinceStartup - startTime;
                yield return 0;
            } while (elapsedTime < animationTime);

            Util.SetMeshColors(mesh, colorTo);
        }

        /// <summary>
        /// Starts a forever animation going from initial value to target and back to initial
        /// </summary>
        public static IEnumerator PingPongAnimation(AnimationDelegate animation, Transform transform, Vector3 targetValue1, Vector3 targetValue2, float time, MonoBehaviour caller)
        {
            // The first leg runs from targetValue2 to targetValue1 because valueFrom starts at
            // targetValue2; after that the legs alternate.
            var valueTo = targetValue1;
            var valueFrom = targetValue2;

            // Never ends by itself; whoever starts it has to stop it.
            while (true)
            {
                // Yielding the Coroutine returned by StartCoroutine makes this loop wait until
                // that leg finishes. The leg runs on caller, whose GameObject has to be active for
                // the start to succeed.
                yield return caller.StartCoroutine(animation(transform, valueFrom, valueTo, time));

                // Vector3 == is Unity's approximate comparison; it checks which end the last leg
                // aimed at and swaps. If both targets are equal, this branch is taken every time
                // and the object stays put.
                if (valueTo == targetValue1)
                {
                    valueTo = targetValue2;
                    valueFrom = targetValue1;
                }
                else
                {
                    valueTo = targetValue1;
                    valueFrom = targetValue2;
                }
            }
        }

        
    }
}
