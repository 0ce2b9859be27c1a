/*
 * Snapshot of a forklift's lifted and animating flags at a frame time, for frame-based recording.
 * The default constructor leaves FrameTime at -1 until SetRecordValue fills the record.
 */
using UnityEngine;

public class ForkliftControllerRecord : IFrameRecord
{
	#region properties
	public float FrameTime { get; set;}
	public bool isLifted;
	public bool isAnimating;
	#endregion

	#region constructors
	public ForkliftControllerRecord()
	{
	    FrameTime = -1;
	}

	public ForkliftControllerRecord(float frameTime, PortCustoms.ForkliftController forklift) : this()
	{
	    SetRecordValue(frameTime, forklift);
	}
	#endregion

	#region public methods

	public void SetRecordValue(float frameTime, PortCustoms.ForkliftController forklift)
	{
		FrameTime = frameTime;
		isLifted = forklift.isLifted;
		isAnimating = forklift.isAnimating;
	}
	#endregion
}
