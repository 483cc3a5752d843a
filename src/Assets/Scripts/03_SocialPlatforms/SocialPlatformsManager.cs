/*
 * Uses Unity's Social API, with Google Play Games activated as its platform, to sign in, show the
 * leaderboard and achievement screens, and report scores and unlocked achievements. Each operation
 * checks the local user's sign-in first. When the user is signed out, it either returns silently
 * or, if tryLoginOnFail allows, authenticates and runs the operation only on success. IDs are
 * turned into platform keys by SocialPlatformsData.ToKey.
 */
#define PRINT_LOGS
#define PRINT_ERRORS
#define PRINT_WARNINGS
#define PRINT_ASSERTS

using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace PRIRORA.SocialPlatforms
{
    public class SocialPlatformsManager : Manager
    {
        private static SocialPlatformsManager s_instance = null;
        public static SocialPlatformsManager Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Calls onAuth(true) at once when already signed in; otherwise it passes on the sign-in
        /// result. The sign-in still runs when no callback is given.
        /// </summary>
        public void Authenticate(Action<bool> onAuth = null)
        {
            if(!Social.localUser.authenticated)
                Social.localUser.Authenticate((success) =>
                {
                    if (onAuth != null)
                        onAuth(success);
                });
            else if (onAuth != null)
                onAuth(true);
        }

        public void ShowLeaderboards(bool tryLoginOnFail = true)
        {
            if (Social.localUser.authenticated)
            {
                Social.ShowLeaderboardUI();
            }
            else
            {
                if (!tryLoginOnFail)
                    return;

                Social.localUser.Authenticate((success) =>
                    {
                        if(success)
                            Social.ShowLeaderboardUI();
                    });
            }
        }
        public void ShowAchievements(bool tryLoginOnFail = true)
        {
            if (Social.localUser.authenticated)
            {
                Social.ShowAchievementsUI();
            }
            else
            {
                if (!tryLoginOnFail)
                    return;

                Social.localUser.Authenticate((success) =>
                    {
                        if(success)
                            Social.ShowAchievementsUI();
                    });
            }
        }

        /// <summary>
        /// By default it does not prompt for sign-in, so a score reported while signed out is
        /// dropped and onReport is never called.
        /// </summary>
        public void ReportScore(LeaderboardID id, long score, Action<bool> onReport = null, bool tryLoginOnFail = false)
        {
            if (!Social.localUser.authenticated)
            {
                if (!tryLoginOnFail)
                    return;

                Social.localUser.Authenticate((success) =>
                    {
                        if(success)
                            Social.ReportScore(score, SocialPlatformsData.ToKey(id), onReport);
                    });
            }
            else
            {
                Social.ReportScore(score, SocialPlatformsData.ToKey(id), onReport);
            }
        }
        /// <summary>
        /// Reports 100 percent progress, which unlocks the achievement in a single step.
        /// </summary>
        public void ReportAchievement(AchievementID id, Action<bool> onReport = null, bool tryLoginOnFail = false)
        {
            if (!Social.localUser.authenticated)
            {
                if (!tryLoginOnFail)
                    return;

                Social.localUser.Authenticate((success) =>
                    {
                        if (success)
                            Social.ReportProgress(SocialPlatformsData.ToKey(id), 100, onReport);
                    });
            }
            else
            {
                Social.ReportProgress(SocialPlatformsData.ToKey(id), 100, onReport);
            }
        }

        /// <summary>
        /// Reports ready immediately, since there is no state to wait for.
        /// </summary>
        protected override bool _HasInitialized()
        {
            return true;
        }
        /// <summary>
        /// Activate must run first so that Unity's Social calls go to Play Games; a sign-in is then
        /// started with no callback.
        /// </summary>
        protected override void _Initialize(params object[] param)
        {
            s_instance = this;

            PlayGamesPlatform.Activate();
            PlayGamesPlatform.Instance.Authenticate(null);
        }
    }


}
