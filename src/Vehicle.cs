/*
 * Tracks the vehicle's speed and driving direction from its rigidbody every physics step, and
 * raises events for collisions, parking-zone triggers and checkpoint triggers. Tagged trigger
 * entries and exits are counted per zone kind, so only the first entry and the last exit act,
 * which covers several of the vehicle's colliders overlapping one zone. While the vehicle is
 * inside a zone, a coroutine re-checks every second whether it faces within 100 degrees of the
 * zone's forward, and exposes the result as CorrectApproachAngle. StopEngine and StartEngine
 * toggle kinematic on this body and on any trailers the game manager lists.
 */
using ParkingGame;
using ParkingGame.Gameplay;
using System;
using System.Collections;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
    public event Action<Transform> CheckpointTriggerEntered;
    public event Action<Transform> EndGameTriggerEntered;
    public event Action<Transform> EndGameTriggerExited;
    public event Action<Collision> VehicleCollision;

    private readonly string placementTag = "TruckPlacement";

    private CarProximitySensor[] sensors;

	// Handles whether driving is ennabled
	protected bool canDrive = true;

	// return canDrive status
	public virtual bool CanDrive
	{
		get { return canDrive; }
		set { canDrive = value; }
	}

    /// <summary>
    /// Counts of overlapping trigger contacts per zone kind; they rise on enter and fall on exit,
    /// so a zone counts as left only at zero.
    /// </summary>
    private int collidersInEndZone = 0;
    private int collidersInCheckpoint = 0;

	//Handles manual reverse
	private bool manualReverse = false;

	//Handles manual reverse
	public virtual bool ManualReverse
	{
		get { return manualReverse; }
		set { manualReverse = value; }
	}

	private int ignoreCollisionLayer;

	public CarProximitySensor[] Sensors
	{
		get
		{
			if (sensors == null)
			{
				// The true argument includes inactive children, and the array is cached after the
				// first read.
				sensors = GetComponentsInChildren<CarProximitySensor>(true);
			}

			return sensors;
		}
	}

	private float steeringSensitivity;

	public virtual float SteeringSensitivity
	{
		get { return steeringSensitivity; }
		set { steeringSensitivity = value; }
	}

	public float DrivingDirection { get; private set; }

	public bool CorrectApproachAngle { get; private set; }
	public float Velocity { get; set; }

	private Rigidbody rigidbodyThis;

	public Rigidbody Rigidbody
	{
		get
		{
			if (rigidbodyThis == null)
			{
				rigidbodyThis = GetComponent<Rigidbody>();
			}
			return rigidbodyThis;
		}
	}

	private Transform carParkingZoneTransform;

	private void Awake()
	{
		ignoreCollisionLayer = LayerMask.NameToLayer("IgnoreVehicleCollisions");

	}

	void Start()
	{

	}

	void FixedUpdate ()
	{
		Velocity = Rigidbody.velocity.magnitude;
		// Dot product of forward and velocity: positive when moving forward and negative in
		// reverse, so 5 m/s straight backward gives -5.
		DrivingDirection = Vector3.Dot(transform.forward, Rigidbody.velocity);
	}

    void CheckIfInParkingZone()
    {
        // Stopping by name before restarting keeps a single checker running; name-based
        // StopCoroutine only stops coroutines that were started by name.
        StopCoroutine("CheckAgain");
        StartCoroutine("CheckAgain");
    }

    void CheckIfInCheckpoint()
    {
        StopCoroutine("CheckpointAgain");
        StartCoroutine("CheckpointAgain");
    }

    IEnumerator CheckpointAgain()
    {
        yield return new WaitForSeconds(1);

        while (collidersInCheckpoint > 0)
        {
            yield return new WaitForSeconds(1);
            // Reads the zone transform stored on the most recent first entry, a field shared by
            // checkpoints and end zones.
            CorrectApproachAngle = Vector3.Angle(transform.forward, carParkingZoneTransform.forward) < 100;
        }
    }

    IEnumerator CheckAgain()
    {
        yield return new WaitForSeconds(1);

        while (collidersInEndZone > 0)
        {
            yield return new WaitForSeconds(1);
            CorrectApproachAngle = Vector3.Angle(transform.forward, carParkingZoneTransform.forward) < 100;
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == placementTag)
        {
            collidersInEndZone++;
            // Only the first overlapping collider stores the zone, starts the checker and raises
            // the event; two colliders entering give counts of 1 then 2, so only one event.
            if (collidersInEndZone == 1)
            {
                carParkingZoneTransform = collider.transform;
                CheckIfInParkingZone();
                // An angle under 100 degrees counts as a correct approach: facing the same way
                // gives 0 and facing the opposite way gives 180.
                CorrectApproachAngle = Vector3.Angle(transform.forward, collider.transform.forward) < 100;
                OnEndGameTriggerEntered(collider.transform);
            }
        }
        else if (collider.tag == "Checkpoint")
        {
            collidersInCheckpoint++;
            if (collidersInCheckpoint == 1)
            {
                carParkingZoneTransform = collider.transform;
                CheckIfInCheckpoint();
                CorrectApproachAngle = Vector3.Angle(transform.forward, collider.transform.forward) < 100;
                OnCheckpointTriggerEntered(collider.transform);
            }
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        if (collider.tag == placementTag)
        {
            collidersInEndZone--;
            // Only the last collider leaving clears the flag and stops the checker; leaving a
            // checkpoint raises no event.
            if (collidersInEndZone == 0)
            {
                CorrectApproachAngle = false;
                StopCoroutine("CheckAgain");
                OnEndGameTriggerExited(collider.transform);
            }
        }
        else if(collider.tag == "Checkpoint")  {
            collidersInCheckpoint--;
            if (collidersInCheckpoint == 0)
            {
                CorrectApproachAngle = false;
                StopCoroutine("CheckpointAgain");
            }
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
	{
		HandleObstacleCollision(collision);
	}

	// stop engine
	public virtual void StopEngine()
	{
		Rigidbody.isKinematic = true;

        // Trailers take the same kinematic state, so they freeze and resume together with the
        // vehicle.
        if (GameManager.Instance.Trailers != null)
        {
            for (int i = 0; i < GameManager.Instance.Trailers.Length; i++)
            {
                GameManager.Instance.Trailers[i].Rigidbody.isKinematic = true;
            }
        }
    }

	// start engine
	public virtual void StartEngine()
	{
		Rigidbody.isKinematic = false;

        if (GameManager.Instance.Trailers != null)
        {
            for (int i = 0; i < GameManager.Instance.Trailers.Length; i++)
            {
                GameManager.Instance.Trailers[i].Rigidbody.isKinematic = false;
            }
        }
    }

	private void HandleObstacleCollision(Collision collision)
	{
		// Collisions with objects on the IgnoreVehicleCollisions layer raise no event.
		if (collision.gameObject.layer != ignoreCollisionLayer)
		{
			this.OnVehicleCollision(collision);
		}
	}

    public void OnCheckpointTriggerEntered(Transform trigger)
    {
        if (CheckpointTriggerEntered != null)
        {
            CheckpointTriggerEntered(trigger);
        }
    }

    public void OnEndGameTriggerEntered(Transform trigger)
    {
        if(EndGameTriggerEntered!=null)
        {
            EndGameTriggerEntered(trigger);
        }
    }

    public void OnEndGameTriggerExited(Transform trigger)
    {
        if (EndGameTriggerExited != null)
        {
            EndGameTriggerExited(trigger);
        }
    }

    public virtual void OnVehicleCollision(Collision collision)
    {
        if (this.VehicleCollision != null)
        {
            this.VehicleCollision.Invoke(collision);
        }
    }
}
