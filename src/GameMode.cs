/// <summary>
/// Game modes; Template is the only member and so the default.
/// </summary>
public enum GameMode
{
    Template
}
