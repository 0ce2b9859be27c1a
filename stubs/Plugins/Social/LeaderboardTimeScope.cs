// Stand-in for the social leaderboard plugin: the time span a leaderboard shows.
public enum LeaderboardTimeScope
{
}
