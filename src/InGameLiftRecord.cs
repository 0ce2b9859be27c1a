/*
 * One recorded lift frame: its time, and the lift's local Y position, floor, sequence number and
 * triggered flag.
 */
using UnityEngine;
using PortCustoms;

public class InGameLiftRecord : IFrameRecord
{
    public float FrameTime { get; set; }
    //record needed values

    public float currentY;
    public int currentFloor;
    public int currentSequenceNumber;
    public bool currentTriggered;

    public InGameLiftRecord()
    {
        // A record that has not been filled reports FrameTime -1.
        FrameTime = -1;
    }

    public InGameLiftRecord(float frameTime, InGameLift lift) : this()
    {
        SetRecordValue(frameTime, lift);
    }

    public void SetRecordValue(float frameTime, InGameLift lift)
    {
        FrameTime = frameTime;
        //record needed values
        currentY = lift.myTransform.localPosition.y;
        currentFloor = lift.currentFloor;
        currentSequenceNumber = lift.currentSequenceNumber;
        currentTriggered = lift.triggered;
    }
}
