// Stand-in for the Chartboost ads SDK (ChartboostSDK): caches instantly and "shows" ads by raising their callbacks.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		public readonly string name;

		public CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didCacheInterstitial, didCacheRewardedVideo, didDisplayInterstitial, didDismissInterstitial, didDisplayRewardedVideo, didDismissRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static bool autoCacheAds, shouldPauseClickForConfirmation;
		public static List<string> Shown = new List<string>();
		static HashSet<string> interstitials = new HashSet<string>(), rewardedVideos = new HashSet<string>();

		public static void setAutoCacheAds(bool autoCache)
		{
			autoCacheAds = autoCache;
		}

		public static void setShouldPauseClickForConfirmation(bool pause)
		{
			shouldPauseClickForConfirmation = pause;
		}

		public static void cacheInterstitial(CBLocation location)
		{
			interstitials.Add(location.name);
			didCacheInterstitial?.Invoke(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			rewardedVideos.Add(location.name);
			didCacheRewardedVideo?.Invoke(location);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return rewardedVideos.Contains(location.name);
		}

		public static void showInterstitial(CBLocation location)
		{
			Shown.Add("interstitial:" + location);
			UnityEngine.Debug.Log("Ad shown: interstitial");
			didDisplayInterstitial?.Invoke(location);
			didDismissInterstitial?.Invoke(location);
			interstitials.Remove(location.name);
			if (autoCacheAds)
				cacheInterstitial(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Shown.Add("rewarded:" + location);
			UnityEngine.Debug.Log("Ad shown: rewarded video");
			didDisplayRewardedVideo?.Invoke(location);
			didCompleteRewardedVideo?.Invoke(location, 1);
			didDismissRewardedVideo?.Invoke(location);
			rewardedVideos.Remove(location.name);
			if (autoCacheAds)
				cacheRewardedVideo(location);
		}
	}
}
