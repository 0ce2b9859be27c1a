/*
 * Drives a test car toward a target speed and measures its braking distance. Each frame it reads
 * the rigidbody speed and applies motor torque to the first two wheel colliders while below velo.
 * Once startbreak is set, it applies brake torque to all four wheels and adds up the distance
 * travelled.
 */
using UnityEngine;
using System.Collections.Generic;



public class CarTest: MonoBehaviour {

   

    public List<WheelCollider> wheelColliders;
    public Rigidbody body;
    public float velo = 15f;
    public float currentVelo = 15f;
    public float motor = 400f;
    public bool startbreak;
    public float brake = 4000f;
    public float distance;
    Vector3 lastPos;

    // Update is called once per frame
    public void Update()
    {
        currentVelo = body.velocity.magnitude;

        // Motor torque is cut as soon as speed reaches velo or braking starts; e.g. with velo 15,
        // a speed of 14.9 gives 400 and 15.0 gives 0.
        wheelColliders[0].motorTorque = wheelColliders[1].motorTorque = (currentVelo < velo && !startbreak) ? motor : 0;
        wheelColliders[3].brakeTorque = wheelColliders[2].brakeTorque = wheelColliders[1].brakeTorque = wheelColliders[0].brakeTorque = startbreak ? brake : 0;

        if (startbreak)
        {
            // lastPos is updated every frame, even while not braking, so the first braking frame
            // adds only the movement since the previous frame.
            distance += Vector3.Distance(lastPos, transform.position);
        }
        else
        {
            distance = 0;
        }
        lastPos = transform.position;
        
    }
}
