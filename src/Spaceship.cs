/*
 * Drives a spaceship rigidbody from its child thrusters. Awake collects every Thruster underneath,
 * finds the SpaceshipController and moves the rigidbody's centre of mass. Update reads five
 * inputs, and FixedUpdate applies them with one of three schemes chosen by type. Forward and
 * Brakes thrusters push along their negative forward axis, scaled by throttle or brakes, and
 * Horizontal thrusters yaw by horizontalTurn. Vertical thrusters only store verticalTurn and apply
 * nothing.
 */
using UnityEngine;

public class Spaceship : Vehicle
{
    /// <summary>
    /// AtPosition applies world force at each thruster's position, so off-centre thrusters also
    /// turn the ship. Relative applies force through the centre of mass. Simple writes velocity and
    /// rotation directly.
    /// </summary>
    public enum ThrustersType
    {
        AtPosition,
        Relative,
        Simple
    }

    public ThrustersType type;
    public Transform centerOfMass;

    private Thruster[] thrusters;
    private SpaceshipController controller;

    private float throttle = 0.0f;
    private float brakes = 0.0f;
    private float spinAngle = 0.0f;

    private float horizontalTurn;
    private float verticalTurn;

    private float forceInputMultiplier;

    public Thruster[] Thrusters
    {
        get { return thrusters; }
    }

    private void Awake()
    {
        thrusters = GetComponentsInChildren<Thruster>();
        controller = GetComponent<SpaceshipController>();

        // Takes centerOfMass.localPosition, relative to that transform's parent, as the
        // rigidbody's local centre of mass.
        GetComponent<Rigidbody>().centerOfMass = centerOfMass.localPosition;
    }

    private void Update()
    {
        // Inputs are read per rendered frame and kept in fields, so several physics steps may
        // reuse one reading.
        controller.GetInput(out throttle, out brakes, out spinAngle, out verticalTurn, out horizontalTurn);
    }

    private void FixedUpdate()
    {
        switch (type)
        {
            case ThrustersType.AtPosition:
                HandleThrusters();
                break;

            case ThrustersType.Relative:
                HandleThrustersRelative();
                break;

            case ThrustersType.Simple:
                HandleThrustersSimple();
                break;
        }
    }

    private void HandleThrusters()
    {
        for (int i = 0; i < thrusters.Length; ++i)
        {
            switch (thrusters[i].type)
            {
                case Thruster.ThrusterType.Forward:

                    forceInputMultiplier = throttle;
                    // Zero input skips the call; the input's sign sets the push direction.
                    if (forceInputMultiplier != 0)
                    {
                        GetComponent<Rigidbody>().AddForceAtPosition(-thrusters[i].transform.forward * thrusters[i].maxForce * forceInputMultiplier,
                                                                      thrusters[i].transform.position,
                                                                      ForceMode.Force);
                    }

                    break;

                case Thruster.ThrusterType.Brakes:
                    forceInputMultiplier = brakes;
                    if (forceInputMultiplier != 0)
                    {
                        GetComponent<Rigidbody>().AddForceAtPosition(-thrusters[i].transform.forward * thrusters[i].maxForce * forceInputMultiplier,
                                                                      thrusters[i].transform.position,
                                                                      ForceMode.Force);
                    }
                    break;

                case Thruster.ThrusterType.Horizontal:
                    forceInputMultiplier = horizontalTurn;
                    if (forceInputMultiplier != 0)
                    {
                        // Torque is applied about the thruster's up axis, not at its position, so
                        // placement does not change turning.
                        GetComponent<Rigidbody>().AddTorque(thrusters[i].transform.up * thrusters[i].maxForce * forceInputMultiplier, ForceMode.Force);
                    }

                    break;
                case Thruster.ThrusterType.Vertical:

                    forceInputMultiplier = verticalTurn;
                    break;
            }
        }
    }

    private void HandleThrustersRelative()
    {
        for (int i = 0; i < thrusters.Length; ++i)
        {
            switch (thrusters[i].type)
            {
                case Thruster.ThrusterType.Forward:

                    forceInputMultiplier = throttle;
                    if (forceInputMultiplier != 0)
                    {
                        // Converting the thruster's forward into ship space for AddRelativeForce
                        // gives the same world direction as AddForce. The force acts at the centre
                        // of mass, so it adds no torque.
                        GetComponent<Rigidbody>().AddRelativeForce(-transform.InverseTransformDirection(thrusters[i].transform.forward) * thrusters[i].maxForce * forceInputMultiplier);
                    }

                    break;

                case Thruster.ThrusterType.Brakes:
                    forceInputMultiplier = brakes;
                    if (forceInputMultiplier != 0)
                    {
                        GetComponent<Rigidbody>().AddRelativeForce(-transform.InverseTransformDirection(thrusters[i].transform.forward) * thrusters[i].maxForce * forceInputMultiplier);
                    }
                    break;

                case Thruster.ThrusterType.Horizontal:
                    forceInputMultiplier = horizontalTurn;
                    if (forceInputMultiplier != 0)
                    {
                         GetComponent<Rigidbody>().AddRelativeTorque(transform.InverseTransformDirection(thrusters[i].transform.up) * thrusters[i].maxForce * forceInputMultiplier);
                    }

                    break;
                case Thruster.ThrusterType.Vertical:

                    forceInputMultiplier = verticalTurn;
                    break;
            }
        }

        // Reset here, but the next Update overwrites spinAngle anyway.
        if (spinAngle != 0)
        {
            spinAngle = 0;
        }
    }

    private void HandleThrustersSimple()
    {
        for (int i = 0; i < thrusters.Length; ++i)
        {
            switch (thrusters[i].type)
            {
                case Thruster.ThrusterType.Forward:

                    forceInputMultiplier = throttle;
                    if (forceInputMultiplier != 0)
                    {
                        // Lerp from v to v minus d by Time.deltaTime adds d times deltaTime. With
                        // maxForce 10000, throttle 1 and a 0.02 step, velocity changes by 0.02 per
                        // step along the negative thruster forward.
                        GetComponent<Rigidbody>().velocity = Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity - thrusters[i].transform.forward * thrusters[i].maxForce / 10000.0f * forceInputMultiplier, Time.deltaTime);
                    }

                    break;

                case Thruster.ThrusterType.Brakes:
                    forceInputMultiplier = brakes;
                    if (forceInputMultiplier != 0)
                    {
                        GetComponent<Rigidbody>().velocity = Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity - thrusters[i].transform.forward * thrusters[i].maxForce / 10000.0f * forceInputMultiplier, Time.deltaTime);
                    }
                    break;

                case Thruster.ThrusterType.Horizontal:
                    forceInputMultiplier = horizontalTurn;
                    if (forceInputMultiplier != 0)
                    {
                        // The same lerp on Euler angles adds maxForce/10000 × input × deltaTime
                        // degrees of world yaw. For example, 5000 × 1 at 0.02 gives 0.01 degrees
                        // per step.
                        GetComponent<Rigidbody>().rotation = Quaternion.Euler(Vector3.Lerp(GetComponent<Rigidbody>().rotation.eulerAngles, GetComponent<Rigidbody>().rotation.eulerAngles + Vector3.up * thrusters[i].maxForce / 10000.0f * forceInputMultiplier, Time.deltaTime));
                    }

                    break;
                case Thruster.ThrusterType.Vertical:

                    forceInputMultiplier = verticalTurn;
                    break;
            }
        }
    }
}
