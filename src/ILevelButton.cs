/// <summary>
/// A level list button that can start its level.
/// </summary>
public interface ILevelButton
{
	void LoadLevel();
}
