using UnityEngine;

/// <summary>
/// Holds a fixed number of preallocated lift records so no slot is ever null.
/// </summary>
public class InGameLiftState : IObjectState
{
    public InGameLiftRecord[] records;

    public InGameLiftState(int recordsBufferSize)
    {
        records = new InGameLiftRecord[recordsBufferSize];

        for (int i = 0; i < recordsBufferSize; ++i)
        {
            records[i] = new InGameLiftRecord();
        }
    }
}
