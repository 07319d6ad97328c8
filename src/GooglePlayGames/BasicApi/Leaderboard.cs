/*
 * Enums for data source, popup gravity, leaderboard collection, start position and time span;
 * IClientImpl.SetGravityForPopups takes a Gravity value.
 */
namespace GooglePlayGames.BasicApi
{
public enum DataSource
{
    ReadCacheOrNetwork = 0,
    ReadNetworkOnly = 1,
}
public enum Gravity
{
    TOP = 48,
    BOTTOM = 80,
    LEFT = 3,
    RIGHT = 5,
    CENTER_HORIZONTAL = 1,
}
public enum LeaderboardCollection
{
    Public = 1,
    Social = 2,
}
public enum LeaderboardStart
{
    TopScores = 1,
    PlayerCentered = 2,
}
public enum LeaderboardTimeSpan
{
    Daily = 1,
    Weekly = 2,
    AllTime = 3,
}
}
