/// <summary>
/// Four difficulty settings; Normal is first and therefore the default value.
/// </summary>
public enum GameDifficulty
{
    Normal,
    Kids,
    Fun,
    Baby
}
