/*
 * Trailer body that detects when it sits in a TrailerPlacement trigger and forwards its other
 * triggers and collisions to GameManager's current vehicle. collidersInEndZone counts the
 * placement triggers it overlaps. The entered and exited events fire only on the first entry and
 * the last exit, passing the trigger and this trailer's index. While the trailer is inside,
 * CorrectApproachAngle is rechecked every second against the first zone's forward direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;
using UnityEngine.Networking;

public class Trailer : MonoBehaviour
{
    private int collidersInEndZone = 0;
    private Transform carParkingZoneTransform;
    private readonly string placementTag = "TrailerPlacement";
    private readonly string carPlacementTag = "TruckPlacement";
    private int ignoreCollisionLayer;

    public int index;

    public event Action<Transform, int> EndGameTriggerEntered;
    public event Action<Transform, int> EndGameTriggerExited;

    public bool CorrectApproachAngle { get; private set; }

    void Awake()
    {
        ignoreCollisionLayer = LayerMask.NameToLayer("IgnoreVehicleCollisions");
    }

    /// <summary>
    /// Stopping by name before starting keeps no more than one CheckAgain loop running.
    /// </summary>
    private void CheckIfInParkingZone()
    {
        StopCoroutine("CheckAgain");
        StartCoroutine("CheckAgain");
    }

    private IEnumerator CheckAgain()
    {
        yield return new WaitForSeconds(1);
        // The loop also ends by itself once the count drops to zero, after at most one more wait.
        while (collidersInEndZone > 0)
        {
            yield return new WaitForSeconds(1);
            // Under 100 degrees counts as correct; e.g. a trailer turned 90 degrees from the zone
            // passes, and one facing backwards at 180 fails.
            CorrectApproachAngle = Vector3.Angle(transform.forward, carParkingZoneTransform.forward) < 100;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == placementTag)
        {
            collidersInEndZone++;
            if (collidersInEndZone == 1)
            {
                carParkingZoneTransform = collider.transform;
                CheckIfInParkingZone();
                CorrectApproachAngle = Vector3.Angle(transform.forward, collider.transform.forward) < 100;
                OnEndGameTriggerEntered(collider.transform);
            }
        }
		else if(collider.tag != carPlacementTag && GameManager.Instance.Vehicle != null)
        {
            GameManager.Instance.Vehicle.OnTriggerEnter(collider);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.tag == placementTag)
        {
            collidersInEndZone--;
            if (collidersInEndZone == 0)
            {
                StopCoroutine("CheckAgain");
                OnEndGameTriggerExited(collider.transform);
            }
        }
		else if(collider.tag != carPlacementTag)
        {
            GameManager.Instance.Vehicle.OnTriggerExit(collider);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contacts with objects on the IgnoreVehicleCollisions layer are dropped before they reach
        // the vehicle.
        if (collision.gameObject.layer == ignoreCollisionLayer) return;
        GameManager.Instance.Vehicle.OnCollisionEnter(collision);
    }

    public Rigidbody Rigidbody
    {
        get
        {
            // The Rigidbody is looked up on first access and cached for later calls.
            if (rigidbodyThis == null)
            {
                rigidbodyThis = GetComponent<Rigidbody>();
            }
            return rigidbodyThis;
        }
    }

    private Rigidbody rigidbodyThis;

    private void OnEndGameTriggerEntered(Transform trigger)
    {
        if (EndGameTriggerEntered != null)
        {
            EndGameTriggerEntered(trigger, index);
        }
    }

    private void OnEndGameTriggerExited(Transform trigger)
    {
        if (EndGameTriggerExited != null)
        {
            EndGameTriggerExited(trigger, index);
        }
    }


}
