/*
 * Serializable table of ghost records with a count and total run time. The three-argument
 * constructor copies the first count entries, so Data is exactly Count long and _data must hold at
 * least that many; the two-argument form stores a time of 0.
 */
using System;

namespace CyroRex
{
    [Serializable]
    public class GhostRecordsTable
    {
	    public GhostRecord[] Data { get; set; }

	    public int Count { get; set; }
	    public float Time { get; set; }

        public GhostRecordsTable() { }

        public GhostRecordsTable(int _count, GhostRecord[] _data) : this(_count, _data, 0) { }

        public GhostRecordsTable(int _count, GhostRecord[] _data, float _time)
        {
            Count = _count;
            Data = new GhostRecord[Count];
            for (int i = 0; i < Count; i++)
            {
                Data[i] = _data[i];
            }
            Time = _time;
        }
    }
}
