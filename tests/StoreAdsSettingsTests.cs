// Jobs 12, 13, 20, 21: purchases, ads, local notifications, settings/pause/credits/back key; then their rules.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static GameProperties;
using static PersistanceConstants;

public class StoreAdsSettingsTests
{
	// A returning player on the map; levels before the given count are finished (15: the next package waits for keys).
	static void Home(string data = null, int finished = 0, Action prefs = null)
	{
		Launch.Game(dataPath: data, beforeLoad: () =>
		{
			PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 1);
			JSONClass packages = new JSONClass();
			for (int id = 0; id < finished; id++)
			{
				packages["0"][id.ToString()]["status"].AsBool = true;
				packages["0"][id.ToString()]["score"].AsInt = 5000;
			}
			SPersistanceManager.Instance.Persist(LEVELS_PACKAGES, (JSONNode)packages);
			prefs?.Invoke();
		});
	}

	static string NewData()
	{
		return Path.Combine(Path.GetTempPath(), "billiards-test-" + Guid.NewGuid().ToString("N"));
	}

	static T Popup<T>(string name = null) where T : Component
	{
		return Launch.Find("Canvas").transform.Find(name ?? typeof(T).Name).GetComponent<T>();
	}

	static int Pref(string key)
	{
		return PlayerPrefs.GetInt(key, -1);
	}

	static void StartLevel(int id)
	{
		UnityEngine.Object.FindObjectsOfType<MapPoint>().First(p => p.LevelToPlay.Id == id).ButtonClicked();
		Launch.One<StartLevelPopup>().StartLevelClicked();
		Engine.RunSeconds(4);
	}

	static void PressBack()
	{
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
	}

	// Frames until the validator's answers (logged by AndroidValidator before it acts) are in: real HTTP, real time bound.
	static void Answers(int count)
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		while ((Debug.Lines.Count(l => l.Contains("\"Valid\":")) + AndroidMessage.Shown.Count(m => m.title != "Error")) < count && watch.ElapsedMilliseconds < 5000)
		{
			Engine.Step();
			Thread.Sleep(1);
		}
	}

	static void CloseFinishedPopups(int count)
	{
		for (int i = 0; i < count; i++)
			GlobalEventManager.Broadcast(GlobalEvent.UI_FINISHED_LEVEL_POPUP_CLOSED);
	}

	static int Shown(string ad)
	{
		return ChartboostSDK.Chartboost.Shown.Count(s => s.StartsWith(ad));
	}

	static int Delay(string title)
	{
		return SA_Singleton<AndroidNotificationManager>.instance.Pending.Single(n => n.title == title).delaySeconds;
	}

	// The receipt validator, on this machine: reads the receipt as AndroidValidator sends it and answers as it expects.
	sealed class Validator : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public string Url;
		public bool Valid = true;

		public Validator()
		{
			for (int port = 49200; Url == null; port++)
			{
				try
				{
					listener.Prefixes.Clear();
					listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
					listener.Start();
					Url = "http://127.0.0.1:" + port + "/validate";
				}
				catch (HttpListenerException)
				{
				}
			}
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = listener.GetContext();
					JSONNode receipt = JSONNode.Parse(new StreamReader(context.Request.InputStream, Encoding.Unicode).ReadToEnd());
					byte[] answer = Encoding.UTF8.GetBytes("{\"Valid\":" + (Valid && receipt["orderId"].Value != "" ? "true" : "false") + ",\"SKU\":\"" + receipt["productId"].Value + "\"}");
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}

	[Fact]
	public void BuyButtonsReachTheStoreUnpaidAndAPaidStoreGrantsEachItem()
	{
		using (Validator validator = new Validator())
		{
			Home(finished: 15, prefs: () =>
			{
				PlayerPrefs.SetInt(LIVES_NUMBER_KEY, 2);
				PlayerPrefs.SetInt(SPINS_NUMBER_KEY, 1);
				PlayerPrefs.SetInt(IN_GAME_P1_ID, 0);
			});
			Launch.One<AndroidValidator>().VALIDATION_URL = validator.Url;
			int unlocked = 0;
			GlobalEventManager.AddListener<Package>(GlobalEvent.PACKAGE_UNLOCKED, p => unlocked++);
			Action buyAll = () =>
			{
				Launch.One<UIMapActions>().AddLife();
				GlobalEventManager.Broadcast(GlobalEvent.NEED_LIVES);
				Popup<NeedMoreLivesPopup>().buyButton.onClick.Invoke();
				GlobalEventManager.Broadcast(GlobalEvent.NEED_SPINS);
				Popup<NeedMoreSpinsPopup>().buyButton.onClick.Invoke();
				Popup<NeedKeysPopup>().Buy();
				Launch.Find("Canvas/LevelHud/SidePanel/Container/PowerUpIP1").GetComponent<PowerUp>().OnClick();
				Launch.One<UIMapActions>().RemoveAds();
			};
			buyAll();
			Launch.One<UIMapActions>().RestorePurchases();
			Popup<SettingsPopup>().RestorePurchases();
			Engine.Step(5);
			Assert.Equal(new[] { "livespack", "livespack", "spinspack", "keyspack", IN_GAME_P1_ID, "removeads", "removeads", "removeads" }, Billing.Store.Requested);
			Assert.Equal(new[] { 2, 1, 0, -1, 0 }, new[] { Pref(LIVES_NUMBER_KEY), Pref(SPINS_NUMBER_KEY), Pref(IN_GAME_P1_ID), Pref(ADS_PURCHASED), unlocked });

			Billing.Store.Paid = true;
			buyAll();
			Answers(6);
			Assert.Equal(new[] { MAX_LIVES, MAX_SPINS, POWERUP_PACK_SIZE, 1, 1 }, new[] { Pref(LIVES_NUMBER_KEY), Pref(SPINS_NUMBER_KEY), Pref(IN_GAME_P1_ID), Pref(ADS_PURCHASED), unlocked });
			Assert.False(Popup<Transform>("SmallLoadingHud").gameObject.activeSelf);
			Launch.NoErrors();
		}
	}

	[Fact]
	public void InvalidOrUncheckedReceiptGrantsNothing()
	{
		using (Validator validator = new Validator())
		{
			Home(prefs: () => PlayerPrefs.SetInt(LIVES_NUMBER_KEY, 2));
			AndroidValidator check = Launch.One<AndroidValidator>();
			check.VALIDATION_URL = validator.Url;
			Billing.Store.Paid = true;
			validator.Valid = false;
			Launch.One<UIMapActions>().AddLife();
			Answers(1);
			check.VALIDATION_URL = "http://127.0.0.1:1/validate";
			Launch.One<UIMapActions>().AddLife();
			Answers(2);
			Assert.Equal(new[] { "Invalid Purchase", "Purchase Validation Error" }, AndroidMessage.Shown.Select(m => m.title == "Error" ? m.message : m.title));
			Assert.Equal(2, Pref(LIVES_NUMBER_KEY));
		}
	}

	[Fact]
	public void InterstitialAfterALevelAndRewardedVideosGrantTheirPrize()
	{
		Home(finished: 4, prefs: () =>
		{
			PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 11);
			PlayerPrefs.SetInt(ADS_SHOWEN_NUMBER, (int)ADS_RECURRENCE + 1);
			PlayerPrefs.SetInt(SPINS_NUMBER_KEY, 1);
		});
		StartLevel(4);
		PowerController stick = Launch.One<PowerController>();
		Input.SetMouse(new Vector3(600, 1000, 0));
		stick.OnStartDrag();
		Input.SetMouse(new Vector3(600, 700, 0));
		stick.OnDrag();
		stick.OnRelease();
		Launch.One<LevelHudBehavior>().PauseClicked();
		Launch.One<PausedPopup>().CloseRemotely(true);
		Engine.RunSeconds(1);
		Assert.Equal(0, Shown("interstitial"));
		Launch.One<LevelFailedPopup>().Close(true);
		Engine.RunSeconds(2);
		Assert.Equal(1, Shown("interstitial"));
		Assert.Equal(0, Pref(ADS_SHOWEN_NUMBER));

		GlobalEventManager.Broadcast(GlobalEvent.NEED_LIVES);
		Popup<NeedMoreLivesPopup>().freeChalkButton.onClick.Invoke();
		GlobalEventManager.Broadcast(GlobalEvent.NEED_SPINS);
		Popup<NeedMoreSpinsPopup>().freeSpinButton.onClick.Invoke();
		Assert.Equal(MAX_LIVES, Pref(LIVES_NUMBER_KEY));
		Assert.Equal(2, Pref(SPINS_NUMBER_KEY));
		Assert.Equal(2, Shown("rewarded"));
		Launch.NoErrors();
	}

	[Fact]
	public void InterstitialEveryFewLevelsOnlyPastTenLevelsPlayed()
	{
		Home(prefs: () => PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 10));
		CloseFinishedPopups(10);
		Assert.Equal(0, Shown("interstitial"));

		Home(prefs: () => PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 11));
		CloseFinishedPopups((int)ADS_RECURRENCE + 1);
		Assert.Equal(0, Shown("interstitial"));
		CloseFinishedPopups(1);
		Assert.Equal(1, Shown("interstitial"));
		CloseFinishedPopups((int)ADS_RECURRENCE + 1);
		Assert.Equal(1, Shown("interstitial"));
	}

	[Fact]
	public void RemovedAdsStayRemoved()
	{
		string data = NewData();
		Home(data, prefs: () => PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 20));
		Billing.Store.Paid = true;
		Launch.One<UIMapActions>().ShowSettingsPanel();
		Popup<SettingsPopup>().RestorePurchases();
		Launch.Game(dataPath: data);
		CloseFinishedPopups(10);
		Assert.Equal(0, Shown("interstitial"));
	}

	[Fact]
	public void BackKeyDoesNothingWhileAnAdIsOpen()
	{
		Home(prefs: () => PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 11));
		Launch.One<UILandingView>().ShowCreditsPopup();
		BasePopup openDuringAd = null;
		// The player presses back while the ad is up, between its display and dismiss.
		ChartboostSDK.Chartboost.didDisplayInterstitial += location =>
		{
			PressBack();
			openDuringAd = BasePopup.OpenedPopup;
		};
		GlobalEventManager.Broadcast(GlobalEvent.REQUEST_SHOW_ADS);
		Assert.IsType<CreditsPopup>(openDuringAd);
		PressBack();
		Assert.Null(BasePopup.OpenedPopup);
	}

	[Fact]
	public void PauseSchedulesTheRemindersAndResumeClearsThem()
	{
		Home(finished: 15, prefs: () =>
		{
			PlayerPrefs.SetInt(LIVES_NUMBER_KEY, MAX_LIVES - 2);
			PlayerPrefs.SetString(LIVES_TIMER, DateTime.Now.AddSeconds(100).ToString());
			PlayerPrefs.SetInt(SPINS_NUMBER_KEY, MAX_SPINS - 1);
			PlayerPrefs.SetString(SPINS_TIMER, DateTime.Now.AddSeconds(200).ToString());
		});
		Engine.Pause(true);
		Assert.Equal(3, SA_Singleton<AndroidNotificationManager>.instance.Pending.Count);
		Assert.InRange(Delay(LIVES_FULL_TITLE), LIVES_UPDATE_TIME + 95, LIVES_UPDATE_TIME + 100);
		Assert.InRange(Delay(SPINS_FULL_TITLE), 195, 200);
		Assert.InRange(Delay(PACKAGE_UNLOCKED_TITLE), 86395, 86400);
		Engine.Pause(false);
		Assert.Empty(SA_Singleton<AndroidNotificationManager>.instance.Pending);
		Launch.NoErrors();
	}

	[Fact]
	public void RemindersAreNeverSoonerThanTheThreshold()
	{
		Home(prefs: () =>
		{
			PlayerPrefs.SetInt(LIVES_NUMBER_KEY, MAX_LIVES - 1);
			PlayerPrefs.SetString(LIVES_TIMER, DateTime.Now.AddSeconds(6).ToString());
			PlayerPrefs.SetInt(SPINS_NUMBER_KEY, MAX_SPINS - 1);
			PlayerPrefs.SetString(SPINS_TIMER, DateTime.Now.AddSeconds(6).ToString());
		});
		Engine.Pause(true);
		int threshold = (int)GameConfiguration[NOTIFICATION_TIME_THRESHOLD];
		Assert.Equal(threshold, Delay(LIVES_FULL_TITLE));
		Assert.Equal(threshold, Delay(SPINS_FULL_TITLE));
	}

	[Fact]
	public void SettingsPauseCreditsAndBackKey()
	{
		string data = NewData();
		Home(data, 4);
		SoundManager sound = Launch.One<SoundManager>();
		Func<AudioClip, bool> playing = clip => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.clip == clip && a.isPlaying);
		Assert.True(playing(sound.mx_amb_mainmenu));
		Launch.One<UIMapActions>().ShowSettingsPanel();
		SettingsPopup settings = Popup<SettingsPopup>();
		settings.ChangeSoundSettings();
		settings.ChangeMusicSettings();
		GlobalEventManager.Broadcast(GlobalEvent.TRANSFORM_CLICKED);
		Assert.False(playing(sound.mx_amb_mainmenu) || playing(sound.sx_ui_select_01));
		settings.ConnectToSocial();
		Engine.RunSeconds(2);
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Launch.One<UIMapActions>().ShowSettingsPanel();
		settings.DisconnectFromSocial();
		Engine.RunSeconds(2);
		Assert.False(Facebook.Unity.FB.IsLoggedIn);

		Launch.Game(dataPath: data);
		sound = Launch.One<SoundManager>();
		Assert.False(playing(sound.mx_amb_mainmenu));
		Launch.One<UILandingView>().ShowCreditsPopup();
		Assert.IsType<CreditsPopup>(BasePopup.OpenedPopup);
		PressBack();
		Assert.Null(BasePopup.OpenedPopup);
		StartLevel(4);
		PressBack();
		PausedPopup paused = Launch.One<PausedPopup>();
		Assert.Same(paused, BasePopup.OpenedPopup);
		paused.ChangeMusicSettings();
		Assert.True(playing(sound.ambient_music));
		PressBack();
		Engine.RunSeconds(2);
		Assert.Equal(GameSetup.HomeScene, Application.loadedLevelName);
		Assert.Equal(new[] { 0, 1 }, new[] { Pref(SOUND_ON_OFF_KEY), Pref(MUSICS_ON_OFF_KEY) });
		PressBack();
		Assert.True(Engine.QuitRequested);
		Launch.NoErrors();
	}
}
