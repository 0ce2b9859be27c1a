/// <summary>
/// Three values in order: Menu is 0, Garage 1, Game 2.
/// </summary>
public enum SceneType
{
    Menu,
    Garage,
    Game
}
