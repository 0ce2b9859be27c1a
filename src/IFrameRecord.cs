/// <summary>
/// One recorded frame of an object's state; FrameTime is the recording time it belongs to (-1 when empty).
/// </summary>
public interface IFrameRecord
{
	float FrameTime { get; set; }
}
