using System.Collections.Generic;

/// <summary>
/// Achievements earned in a race wait in a queue until they can be sent to the game service.
/// </summary>
public static class Achievements
{
	static readonly List<string> pending = new List<string>();

	public static void prepareAchievementForUnlock(string id)
	{
		if (!pending.Contains(id))
		{
			pending.Add(id);
		}
	}

	/// <summary>
	/// Unlocks the queued achievements when signed in; otherwise they stay queued for a later call.
	/// </summary>
	public static void unlockPendingAchievements()
	{
		if (!GarnodorTools.PGS.IsSignedIn)
		{
			return;
		}
		foreach (string id in pending)
		{
			GarnodorTools.PGS.UnlockAchievement(id);
		}
		pending.Clear();
	}
}
