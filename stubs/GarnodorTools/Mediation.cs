// Stand-in for GarnodorTools.Mediation, the ad mediation: a requested rewarded ad is ready at once and completes when shown; interstitials and banners print a line.
using UnityEngine;

namespace GarnodorTools
{
	public static class Mediation
	{
		static bool rewardedReady;

		public static bool IsRewardedReady()
		{
			return rewardedReady;
		}

		public static void RequestRewarded()
		{
			rewardedReady = true;
			Debug.Log("rewarded ad loaded");
			GarnodorManager.RaiseRewardedLoaded();
		}

		// Shows the ready ad (used up), then raises complete with reward "coins" and closed.
		public static void DisplayRewarded()
		{
			if (!rewardedReady) {
				Debug.Log("no rewarded ad ready");
				return;
			}
			rewardedReady = false;
			Debug.Log("rewarded ad shown");
			GarnodorManager.RaiseRewardedComplete("coins");
			GarnodorManager.RaiseRewardedClosed();
		}

		public static void CacheInterstitial()
		{
			Debug.Log("interstitial cached");
		}

		public static void ShowInterstitial()
		{
			Debug.Log("interstitial shown");
		}

		public static void ShowBanner()
		{
			Debug.Log("banner shown");
		}

		public static void HideBanner()
		{
			Debug.Log("banner hidden");
		}
	}
}
