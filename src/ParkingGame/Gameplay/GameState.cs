/*
 * Game flow states; StatisticsManager adds driven distance only while Playing.
 */
namespace ParkingGame.Gameplay
{
    public enum GameState
    {
        None,
        LoadingLevel,
        WaitingForPlayer,
        Playing,
        CheckingContinue,
        EndGameAnimation,
        EndGameStory,
        EndGameScreen,
        RestartingLevel
    }
}
