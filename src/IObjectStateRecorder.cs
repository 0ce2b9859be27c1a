/// <summary>
/// Records one object's state for ParkingGame.GameStateRecorder and restores it at a chosen time while rewinding.
/// </summary>
public interface IObjectStateRecorder
{
	IObjectState ObjectState { get; }

	float BufferLengthSeconds { get; }

	void InitObject(float bufferLengthSeconds);

	void Reset();

	void RecordFrame(float time);

	void SetFrame(float time);

	void StartRewind(float time);

	void StopRewind(float time);
}
