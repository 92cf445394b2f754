// Stand-in for the GarnodorManager of the maker's service library: the five events, raised by the GarnodorTools stand-ins.
using System;

public static class GarnodorManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> mediationRewardedCompleteEvent;
	public static event Action mediationRewardedClosedEvent;
	public static event Action mediationRewardedLoadedEvent;
	public static event Action<bool> connectivityChangedEvent;

	internal static void RaiseAuthenticationSucceeded(string userId) { authenticationSucceededEvent?.Invoke(userId); }
	internal static void RaiseRewardedComplete(string reward) { mediationRewardedCompleteEvent?.Invoke(reward); }
	internal static void RaiseRewardedClosed() { mediationRewardedClosedEvent?.Invoke(); }
	internal static void RaiseRewardedLoaded() { mediationRewardedLoadedEvent?.Invoke(); }
	internal static void RaiseConnectivityChanged(bool connected) { connectivityChangedEvent?.Invoke(connected); }
}
