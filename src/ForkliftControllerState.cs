using UnityEngine;

/// <summary>
/// Holds a fixed number of preallocated forklift records so no slot is ever null.
/// </summary>
public class ForkliftControllerState : IObjectState
{
    public ForkliftControllerRecord[] records;

    public ForkliftControllerState(int recordsBufferSize)
    {
        records = new ForkliftControllerRecord[recordsBufferSize];

        for (int i = 0; i < recordsBufferSize; ++i)
        {
            records[i] = new ForkliftControllerRecord();
        }
    }
}
