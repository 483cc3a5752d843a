/*
 * Enum of achievement identifiers; it declares no members.
 */
namespace PRIRORA.SocialPlatforms
{
    public enum AchievementID
    {
    }
}
