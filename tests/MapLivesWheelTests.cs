// Map and packages, lives (chalks), wheel of fortune; timers run on the device clock (DateTime.Now).
using System;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapLivesWheelTests
{
	/// <summary>
	/// Shorthand for the PlayerPrefs keys of the chalk count and its refill due time, which Saved
	/// writes and Until reads.
	/// </summary>
	static readonly string Lives = PersistanceConstants.LIVES_NUMBER_KEY, LivesTimer = PersistanceConstants.LIVES_TIMER;

	// A returning player's launch to the map; before runs on the device's saved data first.
	static string Home(string data = null, Action before = null)
	{
		// Returns the data path Launch.Game used. Passing it back as data starts the same device
		// again with its saved progress and prefs, which is how these tests model a restart.
		return Launch.Game(dataPath: data, beforeLoad: () =>
		{
			// A played count of 1 makes the launch open the map; StartTests shows that a launch
			// without it opens level 0.
			PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1);
			before?.Invoke();
		});
	}

	// Saved progress, in the game's own format: the first n levels won.
	static Action Won(int n)
	{
		return () =>
		{
			JSONNode saved = new JSONClass();
			for (int i = 0; i < n; i++)
			{
				// Levels are grouped under the package key i / 15 and then by level id. Won(14)
				// fills levels 0 to 13 of package "0", and Won(16) also puts level 15 under
				// package "1".
				saved[(i / 15).ToString()][i.ToString()]["status"].AsBool = true;
				saved[(i / 15).ToString()][i.ToString()]["score"].AsInt = 5000;
			}
			// Won(15) thus marks all of package "0" won, which later tests use to start the key
			// timer at load.
			SPersistanceManager.Instance.Persist(PersistanceConstants.LEVELS_PACKAGES, saved);
		};
	}

	// A count below full with its refill timer due in `seconds` on the device's clock (negative: passed).
	static Action Saved(string countKey, int count, string timerKey, double seconds)
	{
		return () =>
		{
			// With a null key only the timer moves and the saved count is kept; restarts use this
			// to make time pass.
			if (countKey != null)
				PlayerPrefs.SetInt(countKey, count);
			// Written in the invariant culture so Until parses it back whatever CurrentCulture is.
			// Seconds of -1 put the due time one second in the past.
			PlayerPrefs.SetString(timerKey, DateTime.Now.AddSeconds(seconds).ToString(CultureInfo.InvariantCulture));
		};
	}

	static double Until(string key)
	{
		// Positive while the time is still ahead. A timer set a day (86400 s) ahead reads slightly
		// less after the launch, hence the 86300 to 86400 ranges.
		return (DateTime.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture) - DateTime.Now).TotalSeconds;
	}

	static MapPoint Point(int id)
	{
		// Single throws unless exactly one point has the id, so each lookup also checks that the
		// point is neither missing nor duplicated.
		return UnityEngine.Object.FindObjectsOfType<MapPoint>().Single(p => p.LevelToPlay.Id == id);
	}

	static bool Playable(int id)
	{
		return Point(id).transform.Find("EnabledState").gameObject.activeSelf;
	}

	static BridgePoint Bridge(int package)
	{
		// Passing true includes inactive bridges, so a bridge can still be found and checked after
		// it is hidden.
		return Launch.Find("Canvas/MainHud/MapView/MapContainer").GetComponentsInChildren<BridgePoint>(true).Single(b => b.Package.Id == package);
	}

	static Text Hud(string path)
	{
		return Launch.Find("Canvas/MainHud/" + path).GetComponent<Text>();
	}

	static string Wheel(string path)
	{
		return Launch.Text("Canvas/WOFPopup/Container/" + path);
	}

	static string Popup()
	{
		return BasePopup.OpenedPopup == null ? null : BasePopup.OpenedPopup.GetType().Name;
	}

	// Opens a level from its map point and plays the first hit with the power stick.
	static void PlayFirstHit(int id)
	{
		Launch.StartLevel(id);
		Engine.RunSeconds(5);
		Launch.Shoot(0.6f);
		// One frame applies the shot; the chalk test expects the count to drop by the time this
		// returns.
		Engine.Step();
	}

	// The struck balls roll into pockets (the physics engine's triggers) and the cue ball stops.
	static LevelFinishedPopup Win()
	{
		// Balls numbered 0 are left out; the CueBall is stopped on its own below.
		Ball[] balls = UnityEngine.Object.FindObjectsOfType<Ball>().Where(b => b.BallNumber != 0).ToArray();
		foreach (Ball b in balls)
			b.GetComponent<Rigidbody>().velocity = Vector3.forward * 50;
		Engine.Step();
		foreach (Ball b in balls)
			b.SendMessage("OnTriggerEnter", b.GetComponent<Collider>());
		Launch.One<CueBall>().GetComponent<Rigidbody>().velocity = Vector3.zero;
		// Twenty seconds with the cue ball at rest let the level end. The finished popup must then
		// be open, or the assertion fails.
		Engine.RunSeconds(20);
		Assert.Equal("LevelFinishedPopup", Popup());
		return Launch.One<LevelFinishedPopup>();
	}

	[Fact]
	public void MapShowsPackagesAndTheKeyTimerUnlocksTheNextAcrossARestart()
	{
		string data = Home(before: Won(14));
		// After Won(14), levels 0 to 13 are won, 14 is next, and 15, the first level of the next
		// package, is locked.
		Assert.Equal(60, UnityEngine.Object.FindObjectsOfType<MapPoint>().Length);
		Assert.True(Playable(14));
		Assert.False(Playable(15));
		Assert.True(Point(0).transform.Find("EnabledState/StarsPanel/Star2").gameObject.activeSelf);
		// Bridge(0) stays hidden, and the bridge to package 1 shows but cannot be tapped until
		// package 0 is complete.
		Assert.False(Bridge(0).gameObject.activeSelf);
		Button unlock = Bridge(1).GetComponent<Button>();
		Assert.False(unlock.interactable);

		PlayFirstHit(14);
		LevelFinishedPopup finished = Win();
		// Winning level 14 completes package 0: the bridge becomes tappable and the key timer is
		// set about a day ahead.
		Assert.True(unlock.interactable);
		Assert.InRange(Until(PersistanceConstants.KEYS_TIMER), 86300, 86400);
		Launch.Tap(finished.transform.Find("Container/Next"));
		Assert.Equal("NeedKeysPopup", Popup());
		Launch.NoErrors();

		// A day later on the device's clock.
		Home(data, Saved(null, 0, PersistanceConstants.KEYS_TIMER, -1));
		Assert.True(Playable(15));
		Assert.False(Playable(16));
		Assert.False(Bridge(1).gameObject.activeSelf);
		Assert.False(PlayerPrefs.HasKey(PersistanceConstants.KEYS_TIMER));
		// A second restart with no timer saved still has level 15 open, so the unlock is stored
		// apart from the timer.
		Home(data);
		Assert.True(Playable(15));
		Launch.NoErrors();
	}

	[Fact]
	public void KeyTimerKeepsAcrossARestartAndTheBridgeAsksForKeys()
	{
		string data = Home(before: Won(15));
		// Won(15) at load starts the key timer without any play; its exact saved string is kept
		// for comparison.
		string timer = PlayerPrefs.GetString(PersistanceConstants.KEYS_TIMER);
		Assert.InRange(Until(PersistanceConstants.KEYS_TIMER), 86300, 86400);
		Home(data);
		// The restart reads the timer back unchanged rather than starting a new day.
		Assert.Equal(timer, PlayerPrefs.GetString(PersistanceConstants.KEYS_TIMER));
		Assert.False(Playable(15));
		Launch.Tap(Bridge(1));
		Assert.Equal("NeedKeysPopup", Popup());
		Launch.NoErrors();
	}

	[Fact]
	public void TimersSavedInOneRegionRunOnInAnother()
	{
		// CurrentCulture is shared state, so it is restored in finally even when an assertion
		// fails.
		CultureInfo region = CultureInfo.CurrentCulture;
		try
		{
			// Thai dates put the day first and count Buddhist years: the key, spins and chalks timers start there.
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			// The three timers are written under the Thai culture: Won(15) starts the key timer,
			// the spin starts the spins timer, and the first hit starts the chalks timer.
			string data = Home(before: Won(15));
			Launch.Tap("Canvas/MainHud/MapButtons/WOFButton");
			Launch.Tap("Canvas/WOFPopup/Container/SpinButton");
			PlayFirstHit(3);

			// The device is moved to the US region and the app starts again.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			// The same data read under the US culture must give the same times and counts, for
			// example 4 spins left from the 5 that the wheel test starts with.
			Home(data);
			Assert.InRange(Until(PersistanceConstants.KEYS_TIMER), 86300, 86400);
			Assert.Equal("4", Hud("MapButtons/WOFButton/Text").text);
			Assert.Equal("14", Hud("LivesPanel/Count/Text").text);
			Assert.Matches("^29:5[0-9]$", Hud("LivesPanel/Timer/Text").text);
			Launch.NoErrors();
		}
		finally
		{
			CultureInfo.CurrentCulture = region;
		}
	}

	// The error popup, here after the last level.
	[Fact]
	public void AfterTheLastLevelNextShowsTheNoMoreLevelsError()
	{
		// Won(59) leaves only level 59 to play, the last of the map's 60 points.
		Home(before: Won(59));
		PlayFirstHit(59);
		Launch.Tap(Win().transform.Find("Container/Next"));
		Assert.Equal("MessagePopup", Popup());
		Assert.Equal("Error", Launch.Text("Canvas/MessagePopup/Container/Title"));
		Assert.Equal("Sorry, there are no more levels to play. Stay tuned", Launch.Text("Canvas/MessagePopup/Container/Body"));
		Launch.NoErrors();
	}

	[Fact]
	public void AChalkIsUsedAtTheFirstHitAndComesBackOnAWin()
	{
		Home(before: Won(3));
		Text count = Hud("LivesPanel/Count/Text"), timer = Hud("LivesPanel/Timer/Text");
		Assert.Equal("15", count.text);
		Assert.Equal("Full", timer.text);

		PlayFirstHit(3);
		// The first hit takes a chalk and starts the refill countdown; winning gives the chalk
		// back and shows Full again.
		Assert.Equal("14", count.text);
		Assert.Matches("^29:5[0-9]$", timer.text);
		Win();
		Assert.Equal("15", count.text);
		Assert.Equal("Full", timer.text);
		Launch.NoErrors();
	}

	[Fact]
	public void WithNoChalksAPointOpensTheNeedLivesPopupWithTheTimeToTheNext()
	{
		Home(before: Saved(Lives, 0, LivesTimer, 600));
		Assert.Equal("0", Hud("LivesPanel/Count/Text").text);
		Launch.Tap(Point(0).transform.Find("EnabledState/Button"));
		Assert.Equal("NeedMoreLivesPopup", Popup());
		// One frame lets the popup show its countdown. 600 s reads 10:00, or 09:5x if a few
		// seconds passed; for example, 597 s reads 09:57.
		Engine.Step();
		Assert.Matches("^(09:5[0-9]|10:00)$", Launch.Text("Canvas/NeedMoreLivesPopup/Container/Timer"));
		Launch.NoErrors();
	}

	[Fact]
	public void ChalksRefillFromTheSavedTimerAcrossARestartAndAResume()
	{
		string data = Home(before: Saved(Lives, 10, LivesTimer, 600));
		Text count = Hud("LivesPanel/Count/Text");
		Assert.Equal("10", count.text);

		// The device's clock passed the due time and two more intervals while the app was closed.
		Home(data, Saved(null, 0, LivesTimer, -2 * GameProperties.LIVES_UPDATE_TIME - 1));
		count = Hud("LivesPanel/Count/Text");
		Assert.Equal("13", count.text);
		Assert.InRange(Until(LivesTimer), GameProperties.LIVES_UPDATE_TIME - 60, GameProperties.LIVES_UPDATE_TIME);

		// The timer is moved to just past due while paused, and resuming, with no restart, adds
		// the chalk to the same HUD text.
		Engine.Pause(true);
		Saved(null, 0, LivesTimer, -1)();
		Engine.Pause(false);
		Assert.Equal("14", count.text);

		Engine.Pause(true);
		// Ten intervals exceed the two missing chalks: the count stops at 15, the text shows Full
		// and the timer key is deleted.
		Saved(null, 0, LivesTimer, -10 * GameProperties.LIVES_UPDATE_TIME)();
		Engine.Pause(false);
		Assert.Equal("15", count.text);
		Assert.Equal("Full", Hud("LivesPanel/Timer/Text").text);
		Assert.False(PlayerPrefs.HasKey(LivesTimer));
		Launch.NoErrors();
	}

	[Fact]
	public void TheWheelSpinsStopsOnTheDrawnPrizeAndCollectingGivesIt()
	{
		// Fourteen chalks leave room for one more, so an extra-lives prize shows as 15.
		Home(before: Saved(Lives, 14, LivesTimer, 600));
		Launch.Tap("Canvas/MainHud/MapButtons/WOFButton");
		Assert.Equal("WOFPopup", Popup());
		Assert.Equal("5", Wheel("SpinWheel/SpinsLeft"));

		Launch.Tap("Canvas/WOFPopup/Container/SpinButton");
		Assert.Equal("4", Wheel("SpinWheel/SpinsLeft"));
		Assert.Equal("4", Hud("MapButtons/WOFButton/Text").text);
		Engine.RunSeconds(12);
		SystemPrize prize = GameProperties.WOF_PRIZES.Single(p => p.Name == Wheel("SpinsResult/Container/PrizeName"));
		// The wheel must rest on the drawn prize's segment within one degree: index 0 at 36, index
		// 2 at 36 + 144 = 180.
		Assert.Equal(36 + 72 * prize.Index, Launch.Find("Canvas/WOFPopup/Container/SpinWheel/Wheel").transform.localEulerAngles.z, 1);
		Assert.Matches("^Free spin in 0[01]:[0-9]{2}:[0-9]{2}$", Wheel("SpinsTimeLeft"));

		Launch.Tap("Canvas/WOFPopup/Container/SpinsResult/Container/Collect");
		string spins = Wheel("SpinWheel/SpinsLeft"), lives = Hud("LivesPanel/Count/Text").text;
		// An extra spin brings the spins back to 5, extra lives bring the chalks to 15, and a
		// power-up prize adds one to that power-up's saved count.
		Assert.Equal(prize.PrizeType == PrizesEnum.EXTRA_SPIN ? "5" : "4", spins);
		Assert.Equal(prize.PrizeType == PrizesEnum.EXTRA_LIVES ? "15" : "14", lives);
		if (PowerUp.GetID(prize.PrizeType) != null)
			Assert.Equal(GameProperties.INITIAL_POWERUPS_COUNT + 1, PlayerPrefs.GetInt(PowerUp.GetID(prize.PrizeType)));
		Launch.NoErrors();
	}

	[Fact]
	public void WithNoSpinsTheNeedSpinsPopupOpensAndSpinsRefillAcrossARestart()
	{
		string data = Home(before: Saved(PersistanceConstants.SPINS_NUMBER_KEY, 0, PersistanceConstants.SPINS_TIMER, 100));
		Launch.Tap("Canvas/MainHud/MapButtons/WOFButton");
		Assert.Equal("NeedMoreSpinsPopup", Popup());
		Engine.Step();
		// 100 s shows as 00:01:40, or slightly less after the launch.
		Assert.Matches("^00:01:[34][0-9]$", Launch.Text("Canvas/NeedMoreSpinsPopup/Container/Timer"));
		// The back key closes it rather than quitting the app.
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Null(Popup());
		// GameObject.Find returns only active objects, so null means the popup's content is gone.
		Assert.Null(GameObject.Find("Canvas/NeedMoreSpinsPopup/Container/FreeSpin"));
		Assert.False(Engine.QuitRequested);

		// The device's clock passed the due time and one more interval.
		Home(data, Saved(null, 0, PersistanceConstants.SPINS_TIMER, -GameProperties.SPINS_UPDATE_TIME - 1));
		Assert.Equal("2", Hud("MapButtons/WOFButton/Text").text);
		Assert.InRange(Until(PersistanceConstants.SPINS_TIMER), GameProperties.SPINS_UPDATE_TIME - 60, GameProperties.SPINS_UPDATE_TIME);
		Launch.NoErrors();
	}
}
