// Stand-in for GarnodorTools.PGS, the game-service sign-in: sign-in always succeeds; scores, events and achievements are kept in memory and printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarnodorTools
{
	public static class PGS
	{
		const string userId = "local-player";

		static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		static readonly Dictionary<string, long> events = new Dictionary<string, long>();
		static readonly List<string> achievements = new List<string>();

		public static bool IsSignedIn { get; private set; }

		public static void SignIn()
		{
			IsSignedIn = true;
			Debug.Log("signed in " + userId);
			GarnodorManager.RaiseAuthenticationSucceeded(userId);
		}

		// Keeps the best score of each leaderboard.
		public static void SubmitScore(string leaderboardId, long score, string tag)
		{
			long best;
			if (!scores.TryGetValue(leaderboardId, out best) || score > best)
				scores[leaderboardId] = score;
			Debug.Log("score " + leaderboardId + " " + score);
		}

		public static void IncrementEvent(string eventId, int steps)
		{
			long total;
			events.TryGetValue(eventId, out total);
			events[eventId] = total + steps;
		}

		public static void UnlockAchievement(string achievementId)
		{
			if (achievements.Contains(achievementId))
				return;
			achievements.Add(achievementId);
			Debug.Log("achievement " + achievementId);
		}

		public static void ShowLeaderboards()
		{
			Debug.Log("leaderboards: " + List(scores.Select(p => p.Key + " " + p.Value)));
		}

		public static void ShowAchievements()
		{
			Debug.Log("achievements: " + List(achievements));
		}

		public static void ShowQuestList()
		{
			Debug.Log("events: " + List(events.Select(p => p.Key + " " + p.Value)));
		}

		static string List(IEnumerable<string> items)
		{
			string s = string.Join(", ", items);
			return s.Length > 0 ? s : "none";
		}
	}
}
