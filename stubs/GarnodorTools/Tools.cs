// Stand-in for GarnodorTools.Tools: connected while the game's server (the first host of the engine's host map) answers a ping; a hidden monitor re-checks every 2 s.
using System.Collections.Generic;
using UnityEngine;

namespace GarnodorTools
{
	public static class Tools
	{
		static bool connected;
		static ConnectionMonitor monitor;

		// The first read (and the first after disableConnectionMonitor) pings at once and starts
		// the monitor; later reads give the last known state.
		public static bool isConnected {
			get {
				if (monitor == null) {
					connected = Ping();
					GameObject go = new GameObject("ConnectionMonitor");
					Object.DontDestroyOnLoad(go);
					monitor = go.AddComponent<ConnectionMonitor>();
					monitor.nextCheck = Time.realtimeSinceStartup + 2f;
				}
				return connected;
			}
		}

		public static void disableConnectionMonitor()
		{
			if (monitor == null)
				return;
			monitor.enabled = false;
			Object.Destroy(monitor.gameObject);
			monitor = null;
		}

		// A GET of http://<first mapped host>/cmd/ping; the engine's WWW completes it within the frame.
		internal static bool Ping()
		{
			foreach (KeyValuePair<string, string> host in WWW.MappedHosts)
				return new WWW("http://" + host.Key + "/cmd/ping").error == null;
			return false;
		}

		internal static void Set(bool nowConnected)
		{
			if (nowConnected == connected)
				return;
			connected = nowConnected;
			Debug.Log(nowConnected ? "connected" : "disconnected");
			GarnodorManager.RaiseConnectivityChanged(nowConnected);
		}
	}

	// Re-checks every 2 s of unscaled time and raises connectivityChangedEvent on a change.
	internal class ConnectionMonitor : MonoBehaviour
	{
		internal float nextCheck;

		void Update()
		{
			if (Time.realtimeSinceStartup < nextCheck)
				return;
			nextCheck = Time.realtimeSinceStartup + 2f;
			Tools.Set(Tools.Ping());
		}
	}
}
