/*
 * Maps leaderboard and achievement IDs to platform key strings, and since neither switch has
 * cases, both overloads return an empty string for every id.
 */
#define PRINT_LOGS
#define PRINT_ERRORS
#define PRINT_WARNINGS

using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace PRIRORA.SocialPlatforms
{
    public static class SocialPlatformsData
    {
        public static string ToKey(LeaderboardID id)
        {
            switch (id)
            {
            }

            return string.Empty;
        }

        public static string ToKey(AchievementID id)
        {
            switch (id)
            {
            }

            return string.Empty;
        }
    }
}
