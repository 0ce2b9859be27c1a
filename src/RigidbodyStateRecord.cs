/*
 * Snapshots a Unity Rigidbody at a given frame time, storing its local position, local rotation,
 * linear velocity and angular velocity as separate float fields. The values are copied in by
 * SetRecordValue, which the two-argument constructor calls after the parameterless one, so the
 * same record can also be refilled later.
 */
using UnityEngine;

public class RigidbodyStateRecord : IFrameRecord
{
    //record the state of the rigidbody
    public float bodyPositionX;
    public float bodyPositionY;
    public float bodyPositionZ;

    public float bodyRotationX;
    public float bodyRotationY;
    public float bodyRotationZ;
    public float bodyRotationW;

    public float velocityX;
    public float velocityY;
    public float velocityZ;

    public float angularVelocityX;
    public float angularVelocityY;
    public float angularVelocityZ;

    //the implements of IFrameRecord 
    //*********************
    public float FrameTime { get; set; }
    //*********************

    public RigidbodyStateRecord()
    {
        // FrameTime stays -1 until SetRecordValue assigns a time.
        FrameTime = -1;
    }

    public RigidbodyStateRecord(float frameTime, Rigidbody rigidbody) : this()
    {
        SetRecordValue(frameTime, rigidbody);
    }

    public void SetRecordValue(float frameTime, Rigidbody rigidbody)
    {
        FrameTime = frameTime;


        // Position and rotation come from the transform relative to its parent, while both
        // velocities come from the Rigidbody itself.
        Transform body = rigidbody.transform;
        bodyPositionX = body.localPosition.x;
        bodyPositionY = body.localPosition.y;
        bodyPositionZ = body.localPosition.z;

        // All four quaternion components are kept, including w.
        bodyRotationX = body.localRotation.x;
        bodyRotationY = body.localRotation.y;
        bodyRotationZ = body.localRotation.z;
        bodyRotationW = body.localRotation.w;

        velocityX = rigidbody.velocity.x;
        velocityY = rigidbody.velocity.y;
        velocityZ = rigidbody.velocity.z;

        angularVelocityX = rigidbody.angularVelocity.x;
        angularVelocityY = rigidbody.angularVelocity.y;
        angularVelocityZ = rigidbody.angularVelocity.z;
    }
}
