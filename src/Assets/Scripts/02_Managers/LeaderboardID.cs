/*
 * Enum of leaderboard identifiers; it declares no members.
 */
namespace PRIRORA.SocialPlatforms
{
    public enum LeaderboardID
    {
    }
}
