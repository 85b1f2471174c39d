/*
 * Controls when Chartboost interstitials and rewarded videos are shown, and reports their results
 * as global events. adsStatus starts as true unless a persisted purchase flag is set, and it turns
 * false when REMOVEADS_PURCHASED arrives. Interstitials also need more than 10 levels played.
 * Closing the level-finished popup increments a persisted counter until it exceeds
 * GameProperties.ADS_RECURRENCE, and an interstitial display resets that counter to 0. A
 * rewarded-video request stores the prize type, which is broadcast again when the video completes.
 */
using UnityEngine;
using ChartboostSDK;
public class AdsManager : MonoBehaviour
{
    PrizesEnum rewardVideoType;
    /// <summary>
    /// True means ads may show, and the value is broadcast as ADS_STATUS.
    /// </summary>
    bool adsStatus = true;

    public AdsManager()
	{
	}

	void Awake()
	{
        Chartboost.setShouldPauseClickForConfirmation (false);
        Chartboost.setAutoCacheAds (true);

		GlobalEventManager.AddListener <bool> (GlobalEvent.REMOVEADS_PURCHASED, AdsPurchased);
        int adsPurchased = SPersistanceManager.Instance.GetPersistedIntValue (PersistanceConstants.ADS_PURCHASED, 0);
		// A persisted ADS_PURCHASED of 0, or no value at all, means ads stay enabled.
		adsStatus = adsPurchased == 0;

		GlobalEventManager.AddListener (GlobalEvent.UI_FINISHED_LEVEL_POPUP_CLOSED, ShowAds);
		GlobalEventManager.AddListener (GlobalEvent.REQUEST_SHOW_ADS, ShowAdsInternal);
        GlobalEventManager.AddListener<PrizesEnum> (GlobalEvent.REQUEST_SHOW_REWARD_VIDEO, ShowRewardVideo);
		GlobalEventManager.AddListener (GlobalEvent.ASK_REWARD_VIDEO_AVALIABLE, AskRewardVideoAvaliable);

        InitOsSDK ();

		// Broadcast after all listeners are registered, so other components learn the starting
		// state.
		GlobalEventManager.Broadcast<bool> (GlobalEvent.ADS_STATUS, adsStatus);
	}

    /// <summary>
    /// Reads the levels-played count from persistence on every call, so a count of 10 blocks
    /// interstitials and 11 allows them.
    /// </summary>
    bool GetAdsStatus() {
        int levelsPlayedCount = SPersistanceManager.Instance.GetPersistedIntValue (PersistanceConstants.LEVELS_PLAYED_COUNT, 0);
        return adsStatus && levelsPlayedCount > 10;
    }

	/// <summary>
	/// isNew is not used. Persisting 1 makes the next Awake start with adsStatus false.
	/// </summary>
	void AdsPurchased(bool isNew) {
        SPersistanceManager.Instance.Persist (PersistanceConstants.ADS_PURCHASED, 1);
		adsStatus = false;
		GlobalEventManager.Broadcast<bool> (GlobalEvent.ADS_STATUS, adsStatus);
	}

	/// <summary>
	/// If ADS_RECURRENCE were 3, the counter would climb from 0 to 4 over four popup closes, and
	/// the fifth close would request an interstitial. The counter stays above the limit until
	/// DidDisplayInterstitial resets it, so each close asks again while display is blocked.
	/// </summary>
	private void ShowAds(){
		int showenCount = SPersistanceManager.Instance.GetPersistedIntValue (PersistanceConstants.ADS_SHOWEN_NUMBER, 0);
        if (showenCount > GameProperties.ADS_RECURRENCE) {
            ShowAdsInternal ();
        } else {
            SPersistanceManager.Instance.Persist (PersistanceConstants.ADS_SHOWEN_NUMBER, showenCount + 1);
        }
	}

	/// <summary>
	/// REQUEST_SHOW_ADS skips the counter in ShowAds but still passes the purchase and
	/// levels-played check.
	/// </summary>
	void ShowAdsInternal(){
        if (GetAdsStatus()) {
			Chartboost.showInterstitial (CBLocation.Default);
		}
	}

    void ShowRewardVideo(PrizesEnum type) {
        // The type must be stored before showing, because DidCompleteRewardedVideo reads it. A
        // second request before completion overwrites it.
        this.rewardVideoType = type;
        Chartboost.showRewardedVideo (CBLocation.Default);
    }

    bool ShouldShowAds(){
        return !adsStatus;
    }

    void InitOsSDK()
    {
        InstallListeners ();
    }

    void InstallListeners()
    {

        // Each handler added here is removed in UninstallListeners, which OnDestroy calls.
        Chartboost.didCacheInterstitial += DidCacheInterstitial;
        Chartboost.didCacheRewardedVideo += DidCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo += DidCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += DidDisplayRewardedVideo;
        Chartboost.didDisplayInterstitial += DidDisplayInterstitial;
        Chartboost.didDismissInterstitial += DidDismissInterstitial;
        Chartboost.didDismissRewardedVideo += DidDismissRewardedVideo;

        // Caching starts only after the handlers are attached.
        Chartboost.cacheRewardedVideo(CBLocation.Default);
        Chartboost.cacheInterstitial(CBLocation.Default);
    }

    void UninstallListeners()
    {
        Chartboost.didCacheInterstitial -= DidCacheInterstitial;
        Chartboost.didCacheRewardedVideo -= DidCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= DidCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo -= DidDisplayRewardedVideo;
        Chartboost.didDisplayInterstitial -= DidDisplayInterstitial;
        Chartboost.didDismissInterstitial -= DidDismissInterstitial;
        Chartboost.didDismissRewardedVideo -= DidDismissRewardedVideo;
    }

    // ChartboostDelegate Listeners

    void DidCacheInterstitial(CBLocation location)
    {
        PPLogger.d ("didCacheInterstitial ");
    }

    void OnDestroy()
    {
		GlobalEventManager.RemoveListener <bool> (GlobalEvent.REMOVEADS_PURCHASED, AdsPurchased);
		GlobalEventManager.RemoveListener (GlobalEvent.UI_FINISHED_LEVEL_POPUP_CLOSED, ShowAds);
		GlobalEventManager.RemoveListener (GlobalEvent.REQUEST_SHOW_ADS, ShowAdsInternal);
        GlobalEventManager.RemoveListener<PrizesEnum> (GlobalEvent.REQUEST_SHOW_REWARD_VIDEO, ShowRewardVideo);
		GlobalEventManager.RemoveListener (GlobalEvent.ASK_REWARD_VIDEO_AVALIABLE, AskRewardVideoAvaliable);
        UninstallListeners ();
    }

	void AskRewardVideoAvaliable() {
        // The answer comes back on a separate event, REWARD_VIDEO_AVALIABLE, rather than as a
        // return value.
        GlobalEventManager.Broadcast<bool> (GlobalEvent.REWARD_VIDEO_AVALIABLE, Chartboost.hasRewardedVideo (CBLocation.Default));
    }

    void DidCacheRewardedVideo(CBLocation location)
    {
        PPLogger.d ("RewardedVideo avaliable");
    }

    void DidDisplayRewardedVideo(CBLocation location)
    {
        GlobalEventManager.Broadcast (GlobalEvent.ADS_SHOWEN);
    }

    void DidDisplayInterstitial(CBLocation location)
    {
        // Resetting here starts a new round of popup closes before ShowAds requests the next
        // interstitial.
        SPersistanceManager.Instance.Persist (PersistanceConstants.ADS_SHOWEN_NUMBER, 0);
        GlobalEventManager.Broadcast (GlobalEvent.ADS_SHOWEN);
    }

    void DidDismissInterstitial(CBLocation location)
    {
        GlobalEventManager.Broadcast (GlobalEvent.ADS_CLOSED);
    }

    void DidDismissRewardedVideo(CBLocation location)
    {
        GlobalEventManager.Broadcast (GlobalEvent.ADS_CLOSED);
    }

    void DidCompleteRewardedVideo(CBLocation location, int reward)
    {
        // The reward amount from Chartboost is ignored, and the prize type stored by
        // ShowRewardVideo is broadcast instead.
        GlobalEventManager.Broadcast<PrizesEnum> (GlobalEvent.COLLECT_SPIN_PRIZE, rewardVideoType);
    }
}
