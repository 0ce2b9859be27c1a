/// <summary>
/// Leaderboard data from Google Play Games; fields stay null or zero until filled.
/// </summary>
public class GPGLeaderboardMetadata
{
    /// The title of this leaderboard. This is intended to be reasonably
    /// short, and readable in a small view.
    public string title = null;
    
    /// The ordering of this leaderboard relative to others.
    public double order = 0;

    // The Id of this leaderboard.
    public string leaderboardId = null;

    // The idUrl for the leaderboard icon
    public string iconUrl = null;
}
