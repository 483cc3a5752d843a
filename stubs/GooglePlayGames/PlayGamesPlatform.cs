// Stands in for Google Play Games' PlayGamesPlatform: sign-in succeeds as a local player; reported scores and
// achievements are kept in memory (Scores, Achievements), nothing is sent.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		private static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

		public static PlayGamesPlatform Instance { get { return s_instance; } }

		public static void Activate()
		{
			Social.Active = s_instance;
		}

		// Board (or achievement) key -> last reported value.
		public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

		public ILocalUser localUser { get { return this; } }

		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null)
				callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Scores[board] = score;
			if (callback != null)
				callback(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Achievements[achievementID] = progress;
			if (callback != null)
				callback(true);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Play Games achievements: " + Achievements.Count);
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Play Games leaderboards: " + Scores.Count);
		}
	}
}
