/*
 * Object state holding a fixed-size array of crate animation records, each created in the
 * constructor so that no slot is null.
 */
using UnityEngine;

public class CrateAnimationState : IObjectState
{
    public CrateAnimationRecord[] records;

    public CrateAnimationState(int recordsBufferSize)
    {
        this.records = new CrateAnimationRecord[recordsBufferSize];

        for (int i = 0; i < recordsBufferSize; ++i)
        {
            this.records[i] = new CrateAnimationRecord();
        }
    }
}
