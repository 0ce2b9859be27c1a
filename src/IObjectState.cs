/// <summary>
/// The recorded state of one object, kept by its IObjectStateRecorder for rewinding.
/// </summary>
public interface IObjectState
{
}
