/*
 * Boots the game once and keeps running across scenes. Start marks the object persistent, requests
 * the Android id and starts the Initialize coroutine, which adds the managers one or two per frame
 * in a fixed order and then starts the notification, purchase and game-center modules. Ad events
 * toggle a flag so that Escape broadcasts GO_BACK only while no ad is showing.
 */
using UnityEngine;
using System.Collections;

public class Initializer : MonoBehaviour
{
	private bool adsActive;

	// Use this for initialization
	void Start ()
	{
		// Keeps this object, and the managers later parented to or added on it, alive when scenes
		// change.
		DontDestroyOnLoad(gameObject);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		AndroidNativeUtility.OnAndroidIdLoaded += OnAndroidIdLoaded;
		// The id arrives through the OnAndroidIdLoaded event subscribed just above, so the
		// subscription has to exist before this request.
		SA_Singleton<AndroidNativeUtility>.instance.LoadAndroidId();
		
		StartCoroutine(Initialize());
		
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		
		GlobalEventManager.AddListener(GlobalEvent.ADS_SHOWEN, OnAdsShown);
		GlobalEventManager.AddListener(GlobalEvent.ADS_CLOSED, OnAdsClosed);
	}
	
	void OnAdsShown()
	{
		adsActive = true;
	}
	
	void OnAdsClosed()
	{
		adsActive = false;
	}
	
	void OnDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.ADS_SHOWEN, OnAdsShown);
		GlobalEventManager.RemoveListener(GlobalEvent.ADS_CLOSED, OnAdsClosed);
	}

	/// <summary>
	/// Each yield return resumes on the next frame, so the managers are created spread over several
	/// frames in this order. A manager added here sees only the components added before it.
	/// </summary>
	private IEnumerator Initialize()
	{
		GameObject soundManagerPrefab = Resources.Load("Prefabs/Managers/SoundManager") as GameObject;
		Instantiate(soundManagerPrefab).transform.parent = transform;
		GameObject fxManagerPrefab = Resources.Load("Prefabs/Managers/FXManager") as GameObject;
		Instantiate(fxManagerPrefab).transform.parent = transform;
		
		gameObject.AddComponent<AttributionManager>();
		
		yield return false;
		
		gameObject.AddComponent<UIManager>();
		yield return false;
		
		gameObject.AddComponent<LevelsManager>();	
		yield return false;
		
		gameObject.AddComponent<LivesManager>();
		gameObject.AddComponent<WOFManager>();	
		yield return false;
		
		gameObject.AddComponent<AdsManager>();
		gameObject.AddComponent<KPIManager>();
		
		yield return false;
		
		gameObject.AddComponent<PowerUpsManager>();
		
		yield return false;

		gameObject.AddComponent<SocialManager>();

		yield return false;

		gameObject.AddComponent<AchievementsManager>();

		yield return false;
		
		gameObject.AddComponent<QualityManager>();
		yield return false;
		
		//Initializing iOS settings
		IOSNativeSettings.Instance.AppleId = (string) GameProperties.GameConfiguration[GameProperties.IOS_APP_ID];
		
		// Initializing Local Notifications module
		SNotificationManager.Init();
		

		//Initializing In App Purchase Module
		SPurchaseManager.Instance.Init();

		yield return true;
		
		//Initializing Game Center
		SGameCenterManager.Instance.Init(gameObject);
		yield return true;
	}
	
	void Update()
	{
		// While an ad is open, Escape is ignored here, so a back press does not also trigger the
		// game's GO_BACK handling.
		if(Input.GetKeyDown(KeyCode.Escape) && !adsActive)
		{
			GlobalEventManager.Broadcast(GlobalEvent.GO_BACK);
		}
		
	}
	
	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
		}
		else
		{
			// Runs again on every resume from pause; nothing is done when pausing.
			SNotificationManager.Init();
		}
		
	}
	
	//--------------------------------------
	//  EVENTS
	//--------------------------------------
	
	private void OnAndroidIdLoaded(string id) {
		Debug.Log("Android ID " + id);
		
		// Unsubscribes after the first id, so a later load event leaves ANDROID_DEVICE_ID
		// unchanged.
		AndroidNativeUtility.OnAndroidIdLoaded -= OnAndroidIdLoaded;
		GameProperties.ANDROID_DEVICE_ID = id;
	}
}
