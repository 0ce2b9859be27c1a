/*
 * Plays two particle systems and a random sound the first time a qualifying vehicle enters this
 * trigger after a level loads. Each LevelLoaded event resets the entry counter and stops and
 * clears both particle systems. The animation root's local position is saved to and restored from
 * the element parameter dictionary under posX, posY and posZ.
 */
using System;
using UnityEngine;
using ParkingGame.Levels;
using ParkingGame.Gameplay;
using Random = UnityEngine.Random;

public class FireworksTrigger : LevelElement
{
    public Transform rootAnim;

    public ParticleSystem fireworksAnim1;
    public ParticleSystem fireworksAnim2;

    private int zoneEntryCount; // Vehicle entries since the level loaded; exits never lower it

    public AudioClip[] fireworksSounds;

    [HideInInspector]
    public int objectCount = 2;

    /// <summary>
    /// GameManager may not exist yet at Awake, so the LevelLoaded subscription is deferred until
    /// InstanceInit fires.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        }
        else
        {
            GameManager.InstanceInit += HandleInstanceInit;

        }
    }

    private void HandleInstanceInit()
    {
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
    }

    /// <summary>
    /// Both handlers are removed, so neither a live GameManager nor the static InstanceInit event
    /// calls into a destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;

        }
        GameManager.InstanceInit -= HandleInstanceInit;
    }

    public override void ResetObjectState()
    {

    }

    void HandleLevelLoaded()
    {
        zoneEntryCount = 0;

        fireworksAnim1.Stop();
        fireworksAnim2.Stop();
        fireworksAnim1.Clear();
        fireworksAnim2.Clear();
    }

    void HandleGameRestart()
    {
        zoneEntryCount = 0;

        fireworksAnim1.Stop();
        fireworksAnim2.Stop();
        fireworksAnim1.Clear();
        fireworksAnim2.Clear();

    }

    private void OnTriggerEnter(Collider otherCollider)
    {
        // Only colliders on the Vehicle layer count, and those whose grandparent is named Trailer
        // are skipped; the collider needs a parent and a grandparent for this check.
        if (otherCollider.gameObject.layer == LayerMask.NameToLayer("Vehicle") && !otherCollider.transform.parent.transform.parent.name.Equals("Trailer"))
        {
            // Only the first counted entry triggers the effects; later entries only increment the
            // counter.
            if (zoneEntryCount == 0)
            {
                fireworksAnim1.Play();
                fireworksAnim2.Play();

                // The integer overload of Random.Range excludes the upper bound, so any index of
                // fireworksSounds can be picked.
                var clipIndex = Random.Range(0, fireworksSounds.Length);
                GetComponent<AudioSource>().clip = fireworksSounds[clipIndex];
                GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);

            }

            zoneEntryCount++;
        }
    }

    private void OnTriggerExit(Collider otherCollider)
    {
        if (otherCollider.gameObject.layer == LayerMask.NameToLayer("Vehicle") && !otherCollider.transform.parent.transform.parent.name.Equals("Trailer"))
        {
            if (zoneEntryCount < 0)
            {
                zoneEntryCount = 0;
            }
        }
    }

    protected override void ElementParametersLoaded()
    {
        base.ElementParametersLoaded();
        if (elementParameters != null)
        {
            // These casts unbox, so each value must be a boxed float, which is what
            // ElementParametersSaving writes.
            rootAnim.localPosition = new Vector3((float)elementParameters["posX"], (float)elementParameters["posY"], (float)elementParameters["posZ"]);
        }
    }

    protected override void ElementParametersSaving()
    {
        base.ElementParametersSaving();
        if (elementParameters == null)
        {
            elementParameters = new System.Collections.Generic.Dictionary<object, object>();
        }
        elementParameters["posX"] = rootAnim.localPosition.x;
        elementParameters["posY"] = rootAnim.localPosition.y;
        elementParameters["posZ"] = rootAnim.localPosition.z;
    }
}
