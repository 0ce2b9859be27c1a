/*
 * Plays its assigned Sound through the shared AudioManager, and Play can be overridden.
 */
using UnityEngine;

public class ObjectSound : MonoBehaviour
{
    public Sound sound;

    public virtual void Play()
    {
        AudioManager.Instance.Play(sound);
    }
}
