/*
 * Pairs a RigidbodyState, whose records array is exposed through Records and ObjectState, with the
 * Rigidbody found on the same object. InitObject creates that state, so it must run after Awake
 * and before any record is made or applied. Recording is skipped when no Rigidbody was found.
 */
using UnityEngine;
using ParkingGame;

/// <summary>
/// Records a rigidbody's local pose and world velocities at intervals and restores them during
/// rewind; the pose is blended between records, the velocities come from the earlier one.
/// </summary>
public class RigidbodyStateRecorder : IntervalFrameRecorder<RigidbodyStateRecord>
{
    private RigidbodyState rigidbodyState;
    private Rigidbody recordedRigidbody;

    public override IObjectState ObjectState { get { return rigidbodyState; } }
    public override RigidbodyStateRecord[] Records { get { return rigidbodyState.records; } }

    protected override void Awake()
    {
        recordedRigidbody = GetComponent<Rigidbody>();
        base.Awake();
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);
        // One record per interval over the buffer, rounded up: a 10 s buffer at 0.3 s intervals
        // gives ceil(33.3) = 34 records.
        rigidbodyState = new RigidbodyState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
    }

    public override void RecordFrame(float time)
    {
        // Without a Rigidbody nothing is recorded, because SetRecordValue passes the Rigidbody on
        // to the record.
        if (recordedRigidbody != null)
        {
            base.RecordFrame(time);
        }
    }

    protected override void SetObjectState(RigidbodyStateRecord record, RigidbodyStateRecord recordNext, float interpolationProgress)
    {
        Vector3 position = new Vector3(record.bodyPositionX, record.bodyPositionY, record.bodyPositionZ);
        Quaternion rotation = new Quaternion(record.bodyRotationX, record.bodyRotationY, record.bodyRotationZ, record.bodyRotationW);

        // Without a next record, the earlier record's pose is used as is. With one, a progress of
        // 0.25 puts the pose a quarter of the way toward the next record.
        if (recordNext != null)
        {
            position = Vector3.Lerp(position, new Vector3(recordNext.bodyPositionX, recordNext.bodyPositionY, recordNext.bodyPositionZ), interpolationProgress);
            // Quaternion.Lerp normalizes its result, so the blended value is still a unit
            // rotation.
            rotation = Quaternion.Lerp(rotation, new Quaternion(recordNext.bodyRotationX, recordNext.bodyRotationY, recordNext.bodyRotationZ, recordNext.bodyRotationW), interpolationProgress);
        }

        Transform body = recordedRigidbody.transform;
        // Written as local values, so they are relative to the body's parent transform.
        body.localPosition = position;
        body.localRotation = rotation;

        recordedRigidbody.velocity = new Vector3(record.velocityX, record.velocityY, record.velocityZ);
        recordedRigidbody.angularVelocity = new Vector3(record.angularVelocityX, record.angularVelocityY, record.angularVelocityZ);
    }

    protected override void SetRecordValue(float time, ref RigidbodyStateRecord record)
    {
        record.SetRecordValue(time, recordedRigidbody);
    }
}
