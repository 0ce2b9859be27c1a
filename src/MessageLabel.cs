/*
 * StartAnimation stores the message, places the label and runs Animate, which grows the label from
 * zero to its shown scale, holds it for the duration and shrinks it back, all on real time, before
 * Finish raises AnimationFinished. StopAnimation can cut that run short at any point. Finish
 * clears the stored message, so each message is reported once, whichever path ends it.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One pooled label of MessageDisplayManager: pops a message in at its position, keeps it for the
/// duration, pops it out and reports the message finished.
/// </summary>
public class MessageLabel : MonoBehaviour
{
    public event Action<MessageDisplayManager.Message> AnimationFinished;

    public exSpriteFont font;

    /// <summary>
    /// Shown when the style asks for an outline.
    /// </summary>
    public GameObject outline;

    /// <summary>
    /// Icon objects indexed by MessageIcon; the None slot may stay empty.
    /// </summary>
    public GameObject[] icons;

    private MessageDisplayManager.Message message;

    private Vector3 shownScale = Vector3.one;

    void Awake()
    {
        if (font == null)
        {
            font = GetComponentInChildren<exSpriteFont>();
        }
        // A label authored at zero scale keeps Vector3.one as its shown size, so it still grows
        // visibly.
        if (transform.localScale != Vector3.zero)
        {
            shownScale = transform.localScale;
        }
        // Starts hidden until a message is animated in.
        transform.localScale = Vector3.zero;
    }

    public void ApplyStyle(MessageStyle style)
    {
        if (font != null)
        {
            font.topColor = style.color;
            font.botColor = style.color;
        }
        if (outline != null)
        {
            outline.SetActive(style.outline);
        }
        // Clearing first leaves at most the new style's icon showing.
        HideAllIcons();
        int iconIndex = (int)style.icon;
        // The enum value indexes icons; a value past the array's end or an empty slot shows no
        // icon.
        if (style.icon != MessageIcon.None && icons != null && iconIndex < icons.Length && icons[iconIndex] != null)
        {
            icons[iconIndex].SetActive(true);
        }
    }

    public void HideAllIcons()
    {
        if (icons == null)
        {
            return;
        }
        foreach (GameObject icon in icons)
        {
            if (icon != null)
            {
                icon.SetActive(false);
            }
        }
    }

    public void StartAnimation(float duration, float textAnimationTime, MessageDisplayManager.Message message)
    {
        this.message = message;
        if (font != null)
        {
            font.text = message.text;
            font.Commit();
        }
        transform.position = message.position;
        StartCoroutine(Animate(duration, textAnimationTime));
    }

    /// <summary>
    /// Hides the label at once; a message still showing is reported finished.
    /// </summary>
    public void StopAnimation()
    {
        // Animate and its nested scaling runs were all started on this component, so all stop
        // here.
        StopAllCoroutines();
        transform.localScale = Vector3.zero;
        Finish();
    }

    private IEnumerator Animate(float duration, float textAnimationTime)
    {
        yield return StartCoroutine(ScaleRealTime(Vector3.zero, shownScale, textAnimationTime));
        yield return new WaitForSecondsRealtime(duration);
        yield return StartCoroutine(ScaleRealTime(shownScale, Vector3.zero, textAnimationTime));
        Finish();
    }

    private IEnumerator ScaleRealTime(Vector3 from, Vector3 to, float time)
    {
        float startTime = Time.realtimeSinceStartup;
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            // With time 0.2 and 0.05 seconds elapsed the scale is a quarter of the way; a time of
            // zero or less skips the loop.
            transform.localScale = Vector3.Lerp(from, to, elapsedTime / time);
            yield return null;
            elapsedTime = Time.realtimeSinceStartup - startTime;
        }
        // The loop exits before reaching the target, so the end scale is set exactly.
        transform.localScale = to;
    }

    private void Finish()
    {
        if (message == null)
        {
            return;
        }
        MessageDisplayManager.Message finished = message;
        // Cleared before the event so that a handler starting a new message on this label keeps
        // it.
        message = null;
        if (AnimationFinished != null)
        {
            AnimationFinished(finished);
        }
    }
}
