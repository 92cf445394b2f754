using System.Collections.Generic;

// Achievements earned in a race wait in a queue until they can be sent to the game service.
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

	// Without a sign-in the queue is kept for a later call.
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
