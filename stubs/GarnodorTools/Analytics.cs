// Stand-in for GarnodorTools.Analytics: each screen view or event is printed as one line.
using UnityEngine;

namespace GarnodorTools
{
	public static class Analytics
	{
		public static void LogScreen(string screen)
		{
			Debug.Log("analytics screen " + screen);
		}

		public static void LogEvent(string category, string action, string label)
		{
			Debug.Log("analytics event " + category + " / " + action + " / " + label);
		}
	}
}
