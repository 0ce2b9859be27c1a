/// <summary>
/// Names two camera capture kinds with fixed integer values 0 and 1.
/// </summary>
public enum AN_CameraCaptureType
{
	Thumbnail     = 0,
	FullSizePhoto = 1
}
