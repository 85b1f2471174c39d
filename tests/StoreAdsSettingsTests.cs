// Purchases, ads, local notifications, settings/pause/credits/back key; then their rules.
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
		// Launch.Finished runs before prefs, so a test's prefs can overwrite what it saves.
		Launch.Game(dataPath: data, beforeLoad: () =>
		{
			PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 1);
			Launch.Finished(finished, 5000);
			prefs?.Invoke();
		});
	}

	static string NewData()
	{
		// Passing one path to two launches makes the second a restart of the same device.
		return Path.Combine(Path.GetTempPath(), "billiards-test-" + Guid.NewGuid().ToString("N"));
	}

	static T Popup<T>(string name = null) where T : Component
	{
		// transform.Find also finds inactive children, which the loading-HUD check needs.
		return Launch.Find("Canvas").transform.Find(name ?? typeof(T).Name).GetComponent<T>();
	}

	static int Pref(string key)
	{
		// -1 tells an absent key from a saved 0, for example ADS_PURCHASED before any paid
		// purchase.
		return PlayerPrefs.GetInt(key, -1);
	}

	static void StartLevel(int id)
	{
		Launch.StartLevel(id);
		Engine.RunSeconds(4);
	}

	// Plays a level's first hit and leaves it, which fails it: the failed popup is open.
	static void FailLevel(int id)
	{
		StartLevel(id);
		Launch.Shoot(0.6f);
		// After the shot, the first back opens the pause popup and the second leaves the level,
		// which fails it.
		PressBack();
		PressBack();
		Engine.RunSeconds(1);
		Assert.IsType<LevelFailedPopup>(BasePopup.OpenedPopup);
	}

	static void Tap(string button)
	{
		Launch.Tap("Canvas/MainHud/MapButtons/" + button);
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
		// Sums the logged validator answers and the shown messages not titled Error. It steps
		// frames until the sum reaches count or 5 s of wall time pass, and never fails itself;
		// later assertions do.
		while ((Debug.Lines.Count(l => l.Contains("\"Valid\":")) + AndroidMessage.Shown.Count(m => m.title != "Error")) < count && watch.ElapsedMilliseconds < 5000)
		{
			Engine.Step();
			Thread.Sleep(1);
		}
	}

	static int Shown(string ad)
	{
		return ChartboostSDK.Chartboost.Shown.Count(s => s.StartsWith(ad));
	}

	static int Delay(string title)
	{
		// Single throws unless exactly one reminder with that title is pending.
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
			// Tries ports upward from 49200. A busy port throws HttpListenerException and the loop
			// moves on; only a successful Start sets Url and ends the loop.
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
					// Blocks until a request arrives. Once Dispose closes the listener, this
					// throws and the catch ends the thread.
					HttpListenerContext context = listener.GetContext();
					JSONNode receipt = JSONNode.Parse(new StreamReader(context.Request.InputStream, Encoding.Unicode).ReadToEnd());
					// Answers valid only while Valid is set and orderId is not empty, and echoes
					// productId as SKU; for example, {"Valid":false,"SKU":"livespack"} for an
					// empty order id.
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
			// Package 0 is finished and there are no chalks or spins, so every buy button's popup
			// can open.
			Home(finished: 15, prefs: () =>
			{
				PlayerPrefs.SetInt(LIVES_NUMBER_KEY, 0);
				PlayerPrefs.SetString(LIVES_TIMER, DateTime.Now.AddSeconds(600).ToString());
				PlayerPrefs.SetInt(SPINS_NUMBER_KEY, 0);
				PlayerPrefs.SetString(SPINS_TIMER, DateTime.Now.AddSeconds(600).ToString());
			});
			Launch.One<AndroidValidator>().VALIDATION_URL = validator.Url;
			int unlocked = 0;
			GlobalEventManager.AddListener<Package>(GlobalEvent.PACKAGE_UNLOCKED, p => unlocked++);
			// The buy buttons of the need-lives, need-spins and need-keys popups, remove ads and add a chalk.
			Action buyAll = () =>
			{
				Launch.Tap("Canvas/MainHud/LivesPanel");
				Launch.Tap("Canvas/NeedMoreLivesPopup/Container/Buy");
				Tap("WOFButton");
				Launch.Tap("Canvas/NeedMoreSpinsPopup/Container/Buy");
				Launch.Tap(UnityEngine.Object.FindObjectsOfType<BridgePoint>().Single(b => b.Package.Id == 1));
				Launch.Tap("Canvas/NeedKeysPopup/Container/Buy");
				Tap("RemoveAdsButton");
				Launch.Tap("Canvas/MainHud/LivesPanel/AddLifeButton");
			};
			buyAll();
			Tap("RestoreButton");
			Tap("SettingsButton");
			Launch.Tap("Canvas/SettingsPopup/Container/Restore");
			Engine.Step(5);
			// Each of the five buy taps and the two restore buttons asks the store once.
			Assert.Equal(new[] { "livespack", "spinspack", "keyspack", "removeads", "livespack", "removeads", "removeads" }, Billing.Store.Requested);
			// Unpaid, nothing is granted: the counts stay 0, ADS_PURCHASED is never written, and
			// nothing unlocks.
			Assert.Equal(new[] { 0, 0, -1, 0 }, new[] { Pref(LIVES_NUMBER_KEY), Pref(SPINS_NUMBER_KEY), Pref(ADS_PURCHASED), unlocked });

			Billing.Store.Paid = true;
			buyAll();
			// Paid purchases grant only after validation: full chalks and spins, ads removed, one
			// unlock, and the loading HUD hidden again.
			Answers(5);
			Assert.Equal(new[] { MAX_LIVES, MAX_SPINS, 1, 1 }, new[] { Pref(LIVES_NUMBER_KEY), Pref(SPINS_NUMBER_KEY), Pref(ADS_PURCHASED), unlocked });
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
			Launch.Tap("Canvas/MainHud/LivesPanel/AddLifeButton");
			Answers(1);
			check.VALIDATION_URL = "http://127.0.0.1:1/validate";
			Launch.Tap("Canvas/MainHud/LivesPanel/AddLifeButton");
			Answers(2);
			// Error messages are compared by their text, all others by their title.
			Assert.Equal(new[] { "Invalid Purchase", "Purchase Validation Error" }, AndroidMessage.Shown.Select(m => m.title == "Error" ? m.message : m.title));
			Assert.Equal(2, Pref(LIVES_NUMBER_KEY));
			Launch.NoErrors();
		}
	}

	[Fact]
	public void InterstitialAfterALevelAndRewardedVideosGrantTheirPrize()
	{
		Home(finished: 4, prefs: () =>
		{
			// More than ten levels are played and the ad counter is past ADS_RECURRENCE, with one
			// chalk and no spins.
			PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 11);
			PlayerPrefs.SetInt(ADS_SHOWEN_NUMBER, (int)ADS_RECURRENCE + 1);
			PlayerPrefs.SetInt(LIVES_NUMBER_KEY, 1);
			PlayerPrefs.SetInt(SPINS_NUMBER_KEY, 0);
			PlayerPrefs.SetString(SPINS_TIMER, DateTime.Now.AddSeconds(600).ToString());
		});
		FailLevel(4);
		Assert.Equal(0, Shown("interstitial"));
		PressBack();
		Engine.RunSeconds(2);
		Assert.Equal(1, Shown("interstitial"));
		// Closing the failed popup shows the interstitial and resets the counter.
		Assert.Equal(0, Pref(ADS_SHOWEN_NUMBER));

		// The level took the last chalk: the lives panel opens the need-lives popup, whose free chalk plays a video.
		Launch.Tap("Canvas/MainHud/LivesPanel");
		Launch.Tap("Canvas/NeedMoreLivesPopup/Container/FreeChalk");
		Tap("WOFButton");
		Launch.Tap("Canvas/NeedMoreSpinsPopup/Container/FreeSpin");
		// Each free button plays a rewarded video and grants one item: the chalk the failed level
		// used, and a spin.
		Assert.Equal(1, Pref(LIVES_NUMBER_KEY));
		Assert.Equal(1, Pref(SPINS_NUMBER_KEY));
		Assert.Equal(2, Shown("rewarded"));
		Launch.NoErrors();
	}

	[Fact]
	public void NoInterstitialUntilMoreThanTenLevelsPlayed()
	{
		Home(finished: 4, prefs: () =>
		{
			// The nine played before this level make ten, which is not more than ten, so no
			// interstitial shows.
			PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 9);
			PlayerPrefs.SetInt(ADS_SHOWEN_NUMBER, (int)ADS_RECURRENCE + 1);
		});
		FailLevel(4);
		PressBack();
		Engine.RunSeconds(2);
		Assert.Equal(10, Pref(LEVELS_PLAYED_COUNT));
		Assert.Equal(0, Shown("interstitial"));
		Launch.NoErrors();
	}

	[Fact]
	public void RemovedAdsStayRemoved()
	{
		string data = NewData();
		Home(data, prefs: () => PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 20));
		Billing.Store.Paid = true;
		Tap("SettingsButton");
		Launch.Tap("Canvas/SettingsPopup/Container/Restore");
		Launch.Game(dataPath: data);
		Assert.Equal(1, Pref(ADS_PURCHASED));
		Assert.False(Launch.Find("Canvas/MainHud/MapButtons").transform.Find("RemoveAdsButton").gameObject.activeSelf);
		Launch.NoErrors();
	}

	[Fact]
	public void BackKeyDoesNothingWhileAnAdIsOpen()
	{
		Home(finished: 4, prefs: () =>
		{
			PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 11);
			PlayerPrefs.SetInt(ADS_SHOWEN_NUMBER, (int)ADS_RECURRENCE + 1);
		});
		FailLevel(4);
		bool shown = false;
		// The player presses back while the ad is up, between its display and dismiss: the level is not paused.
		ChartboostSDK.Chartboost.didDisplayInterstitial += location =>
		{
			PressBack();
			shown = true;
		};
		// Closing the failed popup shows the interstitial, which runs the handler.
		PressBack();
		Assert.True(shown);
		Assert.Null(BasePopup.OpenedPopup);
		Launch.NoErrors();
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
		// Three reminders: chalks full at 100 s plus one interval for the second chalk, spins at
		// 200 s, and the unlock a day ahead, allowing a few seconds since the load.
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
		// A reminder due sooner than the configured threshold is scheduled exactly at the
		// threshold.
		Assert.Equal(threshold, Delay(LIVES_FULL_TITLE));
		Assert.Equal(threshold, Delay(SPINS_FULL_TITLE));
		Launch.NoErrors();
	}

	[Fact]
	public void SettingsPauseCreditsAndBackKey()
	{
		string data = NewData();
		Home(data, 4);
		SoundManager sound = Launch.One<SoundManager>();
		Func<AudioClip, bool> playing = clip => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.clip == clip && a.isPlaying);
		Assert.True(playing(sound.mx_amb_mainmenu));
		Tap("SettingsButton");
		Engine.RunSeconds(1);
		Launch.Tap("Canvas/SettingsPopup/Container/Sound");
		Launch.Tap("Canvas/SettingsPopup/Container/Music");
		// Taps make the click sound only while sound is on.
		Assert.False(playing(sound.mx_amb_mainmenu) || playing(sound.sx_ui_select_01));
		Launch.Tap("Canvas/SettingsPopup/Container/LoginFB");
		Engine.RunSeconds(2);
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Tap("SettingsButton");
		Launch.Tap("Canvas/SettingsPopup/Container/LogoutFB");
		Engine.RunSeconds(2);
		Assert.False(Facebook.Unity.FB.IsLoggedIn);

		// Relaunching the same data keeps the music off.
		Launch.Game(dataPath: data);
		sound = Launch.One<SoundManager>();
		Assert.False(playing(sound.mx_amb_mainmenu));
		Launch.Tap("Canvas/MainHud/LandingView/CreditsButton");
		Assert.IsType<CreditsPopup>(BasePopup.OpenedPopup);
		PressBack();
		Assert.Null(BasePopup.OpenedPopup);
		StartLevel(4);
		// In a level, back opens the pause popup, and its music toggle turns the level's music on.
		PressBack();
		PausedPopup paused = Launch.One<PausedPopup>();
		Assert.Same(paused, BasePopup.OpenedPopup);
		Launch.Tap("LevelCanvas/PausedPopup/Container/Music");
		Assert.True(playing(sound.ambient_music));
		// Back from the pause popup returns to the map; the saved prefs hold sound off and music
		// on.
		PressBack();
		Engine.RunSeconds(2);
		Assert.Equal(GameSetup.HomeScene, Application.loadedLevelName);
		Assert.Equal(new[] { 0, 1 }, new[] { Pref(SOUND_ON_OFF_KEY), Pref(MUSICS_ON_OFF_KEY) });
		// On the map with no popup open, back asks the app to quit.
		PressBack();
		Assert.True(Engine.QuitRequested);
		Launch.NoErrors();
	}

	[Fact]
	public void MusicTurnedOnBeforeTheMapLoadsPlaysAndIsSaved()
	{
		// A returning player with music off turns it on in the settings as soon as the app opens.
		Launch.Game(seconds: 0.02f, beforeLoad: () =>
		{
			PlayerPrefs.SetInt(LEVELS_PLAYED_COUNT, 1);
			PlayerPrefs.SetInt(MUSICS_ON_OFF_KEY, 0);
		});
		Tap("SettingsButton");
		Launch.Tap("Canvas/SettingsPopup/Container/Music");
		Assert.Equal(GameSetup.EntryScene, Application.loadedLevelName);
		AudioClip menu = Launch.One<SoundManager>().mx_amb_mainmenu;
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip == menu && a.isPlaying);
		Assert.Equal(1, Pref(MUSICS_ON_OFF_KEY));
		Launch.NoErrors();
	}
}
