/*
 * Shows an integer count on a Label, optionally through a format string, and animates changes.
 * Setting Count while active starts two coroutines. One briefly scales the label up for an
 * increase or down otherwise, then holds and restores the base scale captured in Awake. The other
 * counts the displayed number toward the new value over baseAnimationtime in real time. When the
 * component is inactive or not animating, the text is set at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DisplayItemCount : MonoBehaviour
{
    public enum AnimationType
    {
        None = -1,
        Lerp = 0,
        Beat = 1
    }

    public Label label;
    public bool animate = true;
    public float baseAnimationtime = 0.5f;
    public float animationDelay = 0.5f;
    public float scaleFactor = 1.25f;
    public string displayFormat = string.Empty;

    private Vector3 baseTextScale;
    private int count;

    public int Count
    {
        get
        {
            return count;
        }
        set
        {
            // Animations only run while the component and its object are active, since coroutines
            // cannot start on inactive objects; otherwise the label is updated directly.
            if (enabled && animate && gameObject.activeInHierarchy)
            {
                if (count < value)
                {
                    // The scale phase lasts 0.15 s and the hold fills the rest of
                    // baseAnimationtime; with the default 0.5 that is a 0.35 s hold.
                    StartCoroutine(AnimateBeatText(baseTextScale, Vector3.Scale(baseTextScale, new Vector3(scaleFactor, scaleFactor, 1.0f)),
                        0.15f, baseAnimationtime - 0.15f));
                }
                else
                {
                    StartCoroutine(AnimateBeatText(baseTextScale, Vector3.Scale(baseTextScale, new Vector3(1.0f / scaleFactor, 1.0f / scaleFactor, 1)),
                        0.15f, baseAnimationtime - 0.15f));
                }

                StartCoroutine(AnimationLerpText(count, value, baseAnimationtime));
            }
            else if (label != null)
            {
                SetLabelText(value.ToString());
            }

            // Assigned last so the counting coroutine above receives the previous count as its
            // starting value.
            count = value;
        }
    }

    private void Awake()
    {
        if (label == null)
        {
            label = GetComponent<Label>();
        }

        // Captured once; every beat animation restores the label to this scale when it ends.
        baseTextScale = label.transform.localScale;
    }

    private IEnumerator AnimationLerpText(int from, int to, float animationTime)
    {
        float startTime = Time.realtimeSinceStartup;

        float elapsedTime = 0.0f;

        int currentValue = from;

        do
        {
            // Lerps from the running value rather than the original, with a growing fraction, so
            // the number eases toward the target. The int cast truncates, so the exact target is
            // written after the loop.
            currentValue = (int)Mathf.Lerp(currentValue, to, elapsedTime / animationTime);
            elapsedTime = Time.realtimeSinceStartup - startTime;
            SetLabelText(currentValue.ToString());
            yield return 0;
        }

        while (elapsedTime < animationTime);

        SetLabelText(to.ToString());
    }

    private void SetLabelText(string value)
    {
        if (string.IsNullOrEmpty(displayFormat))
        {
            label.Text = value;
        }
        else
        {
            // The value is substituted for the {0} placeholder in displayFormat.
            label.Text = string.Format(displayFormat, value);
        }
    }

    private IEnumerator AnimateBeatText(Vector3 from, Vector3 to, float animationTime, float waitTime)
    {
        float startTime = Time.realtimeSinceStartup;

        float elapsedTime = 0.0f;

        do
        {
            label.transform.localScale = Vector3.Lerp(label.transform.localScale, to, elapsedTime / animationTime);
            elapsedTime = Time.realtimeSinceStartup - startTime;
            yield return 0;
        }

        while (elapsedTime < animationTime);

        while (elapsedTime < (animationTime + waitTime))
        {
            elapsedTime = Time.realtimeSinceStartup - startTime;
            yield return 0;
        }

        label.transform.localScale = from;
    }
}
