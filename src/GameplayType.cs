/// <summary>
/// Distinguishes single-player play from asynchronous multiplayer and its tournament variant.
/// </summary>
public enum GameplayType
{
    SinglePlayer,
    AsyncMultiplayer,
    AsyncMultiplayerTournament
}
