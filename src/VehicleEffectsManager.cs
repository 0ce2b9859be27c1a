/*
 * Plays particle effects at a vehicle's collision points, reusing a fixed pool of ParticleSystems
 * in turn. A collision is dropped when a played one was within minDistance and less than minTime
 * ago. Accepted collisions play one frame later through a coroutine and are logged for later
 * checks. Log entries minTime old or older are pruned during each check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VehicleEffectsManager : MonoBehaviour {
    //------------------------------------------------------------------------------
    // Param 
    //------------------------------------------------------------------------------
    public ParticleSystem[] collisionEffect;
    /// <summary>
    /// Index of the next pool entry to use. It wraps to 0 after the last one.
    /// </summary>
    int currentFree;
    public Vehicle vehicle;

    //------------------------------------------------------------------------------
    // class CollisionLog 
    //------------------------------------------------------------------------------
    class CollisionLog
    {
        public float time;
        public Vector3 position;
    }
     List<CollisionLog> collisions = new List<CollisionLog>();
    float minDistance = 0.4f;
    float minTime = 0.2f;

    //------------------------------------------------------------------------------
    // Unity  
    //------------------------------------------------------------------------------
    private void Awake()
    {
        // vehicle must be assigned before Awake; otherwise no collisions are received.
        if (vehicle != null)
        {
            vehicle.VehicleCollision += HandleVehicleCollision;
        }
    }

    private void OnDestroy()
    {
        if (vehicle != null)
        {
            vehicle.VehicleCollision -= HandleVehicleCollision;
        }
    }

    private void HandleVehicleCollision(Collision collision)
    {
        if (IsCollisionValid(collision))
        {
            // The log entry is written only after the frame delay. Two collisions in the same
            // frame therefore both pass the check.
            StartCoroutine(WaitAndPlay(collision));
        }
    }

    public void StopAllEffects()
    {
        if (collisionEffect.Length > 0)
        {
            for (int i = 0; i < collisionEffect.Length; i++)
            {
                collisionEffect[i].Stop();
            }
        }
    }

    private IEnumerator WaitAndPlay(Collision collision)
    {
        yield return null;
        PlayCollision(collision);
    }

    private void PlayCollision(Collision collision)
    {
        if (collisionEffect.Length > 0)
        {
            ParticleSystem current = collisionEffect[currentFree];
            // Example: with 3 effects, the order is 0, 1, 2, 0 and so on.
            currentFree = (currentFree + 1) % collisionEffect.Length;
            // The effect is placed one unit above the first contact point.
            current.transform.position = collision.contacts[0].point + Vector3.up;
            current.Play();

            // The log keeps the contact point without the offset; IsCollisionValid compares
            // against this point.
            collisions.Add(new CollisionLog() { time = Time.time, position = collision.contacts[0].point });
        }
    }

    //------------------------------------------------------------------------------
    // Help 
    //------------------------------------------------------------------------------
    private bool IsCollisionValid(Collision collision)
    {
        // Walking backwards lets RemoveAt delete entries without skipping any.
        for (int i = collisions.Count - 1; i >= 0; i--)
        {
            if (Time.time - collisions[i].time < minTime)
            {
                // Example: a collision played at t = 1.0. A new one 0.3 away at t = 1.1 is
                // dropped. At t = 1.25 the entry is 0.25 old, so it is removed and the new one is
                // accepted.
                if (Vector3.Distance(collisions[i].position, collision.contacts[0].point) < minDistance)
                {
                    return false;
                }
            }
            else
            {
                 collisions.RemoveAt(i);
            }
        }
        return true;
    }
}
