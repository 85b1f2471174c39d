// In-level power-ups, tutorial hints, spin panel, sound and effects, error popup, loading screens.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Aids = PowerUp.PowerUpTypes;

public class LevelAidsTests
{
	static Transform Hud { get { return Launch.One<LevelHudBehavior>().transform; } }

	static bool Shown(string hint)
	{
		return Hud.Find(hint).gameObject.activeSelf;
	}

	static string Hits()
	{
		return Hud.Find("UpperPanel/Hits/Value").GetComponent<Text>().text;
	}

	static PowerUp Aid(Aids type)
	{
		return Object.FindObjectsOfType<PowerUp>().First(p => p.PowerUpType == type);
	}

	// A tap on the power-up button.
	static void Click(Aids type)
	{
		Launch.Tap(Aid(type));
		Engine.Step();
	}

	static string Count(Aids type)
	{
		Transform counter = Aid(type).transform.Find("Counter");
		return counter.gameObject.activeSelf ? counter.Find("Text").GetComponent<Text>().text : "free";
	}

	// Aims as a player watching the cue line does, until the cue points along the level's direction.
	static void Aim()
	{
		Launch.Aim(new Vector3(LevelGameObject.Level.Metadata["dirx"].AsFloat, 0, LevelGameObject.Level.Metadata["dirz"].AsFloat));
	}

	// A returning player whose levels before id are finished starts level id from the map (on the device's data
	// when given; prefs run on the saved data first); returns the device's data folder.
	static string Play(int id, string data = null, System.Action prefs = null, float seconds = 5)
	{
		data = Launch.Game(dataPath: data, beforeLoad: () =>
		{
			PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1);
			Launch.Finished(id, 5000);
			prefs?.Invoke();
		});
		Launch.StartLevel(id);
		Engine.RunSeconds(seconds);
		return data;
	}

	static bool Played(string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip.name.StartsWith(clip));
	}

	static int Effects(string name)
	{
		return Object.FindObjectsOfType<ParticleSystem>().Count(p => p.isPlaying && p.name.StartsWith(name));
	}

	// What the physics engine sends ball a when it runs into ball b at a speed; gives the clip of the sound it made.
	static string Collide(Ball a, Ball b, float speed)
	{
		int sounds = a.GetComponents<AudioSource>().Length;
		a.GetComponent<Rigidbody>().velocity = Vector3.right * speed;
		a.SendMessage("OnCollisionEnter", new Collision { collider = b.GetComponent<Collider>(), contacts = new[] { new ContactPoint() } });
		a.GetComponent<Rigidbody>().velocity = Vector3.zero;
		AudioSource[] now = a.GetComponents<AudioSource>();
		return now.Length > sounds ? now.Last().clip.name : "none";
	}

	static Ball Ball(int number)
	{
		return Object.FindObjectsOfType<Ball>().First(b => b.BallNumber == number);
	}

	static SpinPanel Spin { get { return GameObject.Find("Canvas").transform.Find("SpinPanel").GetComponent<SpinPanel>(); } }

	static RectTransform SpinPart(string name)
	{
		return (RectTransform)Spin.transform.Find("Container/CueBG/" + name);
	}

	// Drags the spin dot to a point given in the cue ball image's units from its centre, and lets go: the panel shows in the
	// middle of the screen, 1.5 pixels a unit (a canvas 1280 units high on 1920 pixels).
	static void DragSpin(float x, float y)
	{
		DragArea dot = SpinPart("SpinDot").GetComponent<DragArea>();
		dot.begin.Invoke();
		Input.SetMouse(new Vector3(Screen.width / 2 + x * 1.5f, Screen.height / 2 + y * 1.5f));
		dot.drag.Invoke();
		dot.end.Invoke();
	}

	static void PressBack()
	{
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
	}

	static void Near(Vector2 expected, Vector2 actual)
	{
		Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
	}

	static Vector2 HudSpin()
	{
		return ((RectTransform)Hud.Find("SidePanel/Container/SpinButton/Dot")).anchoredPosition;
	}

	[Fact]
	public void TutorialHintsGateDirectionThenPower()
	{
		Launch.Game();
		Assert.True(Shown("PowerupDirectionHint"));
		Launch.Shoot(0.5f);
		Assert.Equal("3", Hits());

		Click(Aids.IP3);
		Assert.False(Shown("PowerupDirectionHint"));
		Assert.True(Shown("DirectionHint"));
		Aim();
		Assert.False(Shown("DirectionHint"));
		Assert.True(Shown("PowerHint"));
		Assert.Equal("Drag down to shoot", Hud.Find("PowerHint/MessagePanel/Text").GetComponent<Text>().text);

		Launch.Shoot(0.1f);
		Assert.Equal("Try to drag more", Hud.Find("PowerHint/MessagePanel/Text").GetComponent<Text>().text);
		Assert.Equal("3", Hits());
		Launch.Shoot(0.5f);
		Assert.Equal("2", Hits());
		Assert.False(Shown("PowerHint"));
		Launch.NoErrors();
	}

	[Fact]
	public void PowerUpsUndoTheShotAndGiveHints()
	{
		Play(3);
		Assert.Equal("3", Count(Aids.IP3));
		Click(Aids.IP3);
		Assert.Equal("free", Count(Aids.IP3));
		Assert.Equal(2, PlayerPrefs.GetInt(GameProperties.IN_GAME_P3_ID));
		Assert.False(Aid(Aids.IP3).GetComponent<Button>().interactable);

		Click(Aids.IP2);
		Assert.Equal(2, PlayerPrefs.GetInt(GameProperties.IN_GAME_P2_ID));
		Assert.Same(Spin, BasePopup.OpenedPopup);
		Assert.True(SpinPart("SpinHelp").gameObject.activeSelf);
		Launch.Tap(SpinPart("SpinHelp"));
		Spin.Close(true);
		Near(new Vector2(-0.36f, -0.02f) * 48, HudSpin());

		// The hinted shot knocks the balls about and pockets ball 1; undo puts every ball back.
		Dictionary<Ball, Vector3> at = Object.FindObjectsOfType<Ball>().ToDictionary(b => b, b => b.transform.position);
		Aim();
		Launch.Shoot(0.5f);
		Engine.RunSeconds(15);
		Assert.Equal("2", Hits());
		Assert.Equal("1000", Launch.Text("Canvas/LevelHud/UpperPanel/ScoreValue"));
		Click(Aids.IP1);
		Engine.RunSeconds(1);
		Assert.Equal("2", Count(Aids.IP1));
		Assert.Equal("3", Hits());
		Assert.Equal("0", Launch.Text("Canvas/LevelHud/UpperPanel/ScoreValue"));
		Assert.All(at, b => Assert.True(b.Key.gameObject.activeSelf && b.Key.transform.position == b.Value, b.Key.name + " not back"));
		Launch.NoErrors();
	}

	[Fact]
	public void HintsAreFreeOnTutorialLevelsAndOncePaidForALevel()
	{
		string data = Launch.Game();
		Assert.Equal("free", Count(Aids.IP3));
		Click(Aids.IP3);
		Assert.Equal(3, PlayerPrefs.GetInt(GameProperties.IN_GAME_P3_ID, 3));
		Play(3, data);
		Click(Aids.IP3);
		Click(Aids.IP2);
		Assert.Equal(2, PlayerPrefs.GetInt(GameProperties.IN_GAME_P3_ID));
		Play(3, data);
		Assert.Equal("free", Count(Aids.IP3));
		// Level 2's hints are kept under its id, though the records now hold more entries than that.
		Play(2, data);
		Click(Aids.IP3);
		Click(Aids.IP2);
		Play(2, data);
		Assert.Equal("free", Count(Aids.IP3));
		Assert.Equal("free", Count(Aids.IP2));
		Launch.NoErrors();
	}

	[Fact]
	public void AHintWithNoneLeftAsksTheStore()
	{
		Play(3, prefs: () => PlayerPrefs.SetInt(GameProperties.IN_GAME_P3_ID, 0));
		Assert.Equal("+", Count(Aids.IP3));
		Click(Aids.IP3);
		Assert.Equal(new[] { GameProperties.IN_GAME_P3_ID }, Billing.Store.Requested);
		Assert.Equal("+", Count(Aids.IP3));
		Assert.True(Aid(Aids.IP3).GetComponent<Button>().interactable);
		Launch.NoErrors();
	}

	[Fact]
	public void SpinPanelDragSetsTheSpinOnClose()
	{
		Play(3);
		Launch.Tap(Hud.Find("SidePanel/Container/SpinButton"));
		Assert.Same(Spin, BasePopup.OpenedPopup);
		Assert.False(SpinPart("SpinHelp").gameObject.activeSelf);
		DragSpin(50, -40);
		Near(new Vector2(50, -40), SpinPart("SpinDot").anchoredPosition);
		PressBack();
		Assert.Null(BasePopup.OpenedPopup);
		Near(new Vector2(0.5f, -0.4f) * 48, HudSpin());
		Launch.NoErrors();
	}

	[Fact]
	public void SpinDotSnapsBackNearTheCentreAndStopsAtTheRim()
	{
		Play(3);
		Launch.Tap(Hud.Find("SidePanel/Container/SpinButton"));
		DragSpin(20, 15);
		Near(Vector2.zero, SpinPart("SpinDot").anchoredPosition);
		DragSpin(0, 200);
		PressBack();
		Near(new Vector2(0, 0.8f) * 48, HudSpin());
		Launch.NoErrors();
	}

	[Fact]
	public void TutorialHoldsTheSpinPanelUntilTheSuggestedSpin()
	{
		Play(1);
		Click(Aids.IP3);
		Aim();
		Launch.Shoot(0.6f);
		Engine.RunSeconds(15);
		Assert.True(Shown("PowerupUndoHint"));
		Click(Aids.IP1);
		Assert.True(Shown("PowerupSpinHint"));
		Click(Aids.IP2);
		Assert.True(Shown("SpinHint"));
		DragSpin(-50, 0);
		Spin.Close(true);
		Assert.Same(Spin, BasePopup.OpenedPopup);
		Near(Vector2.zero, HudSpin());
		Launch.Tap(SpinPart("SpinHelp"));
		Spin.Close(true);
		Assert.Null(BasePopup.OpenedPopup);
		Near(new Vector2(0, 0.5f) * 48, HudSpin());
		Assert.False(Shown("SpinHint"));
		Assert.True(Shown("PowerHint"));
		Launch.NoErrors();
	}

	[Fact]
	public void SoundsAndEffectsFollowTheShot()
	{
		Play(3);
		Assert.True(Played("ambient_music"));
		Aim();
		Launch.Shoot(0.5f);
		Assert.StartsWith("sx_ball_impact_ball_mediums", Ball(0).GetComponent<AudioSource>().clip.name);
		Assert.Equal(1, Effects("FX_Cue_Stick_Hit"));
		// The hinted shot pockets ball 1.
		for (int i = 0; i < 500 && Effects("FX_Goal") == 0; i++)
			Engine.Step();
		Assert.True(Played("sx_ball_scores") && Played("sx_ball_fireworks"));
		Assert.Equal(1, Effects("FX_Goal"));
		// Once the balls have stopped, the sources their sounds played on are gone.
		Engine.RunSeconds(15);
		Assert.All(Object.FindObjectsOfType<Ball>(), b => Assert.Empty(b.GetComponents<AudioSource>()));
		Launch.NoErrors();
	}

	[Fact]
	public void CollisionSoundsGoByStrength()
	{
		Play(3);
		// The impact's strength is the squared speed: just under or over each of the sound manager's thresholds.
		SoundManager sound = Launch.One<SoundManager>();
		System.Func<float, float, float> speed = (threshold, share) => Mathf.Sqrt(threshold) * share;
		Assert.Equal("none", Collide(Ball(1), Ball(2), speed(sound.ball_softs_threashold, 0.9f)));
		Assert.StartsWith("sx_ball_impact_ball_softs", Collide(Ball(1), Ball(2), speed(sound.ball_softs_threashold, 1.1f)));
		Assert.StartsWith("sx_ball_impact_ball_mediums", Collide(Ball(1), Ball(2), speed(sound.ball_mediums_threashold, 1.1f)));
		Assert.StartsWith("sx_ball_impact_ball_hards", Collide(Ball(1), Ball(2), speed(sound.ball_hards_threashold, 1.1f)));
		Assert.StartsWith("sx_cue_impact_ball_mediums", Collide(Ball(0), Ball(1), speed(sound.cue_mediums_threashold, 1.1f)));
		Launch.NoErrors();
	}

	[Fact]
	public void SoundOffStillPlaysTheMusicStinger()
	{
		Play(3);
		Launch.Shoot(0.5f);
		Launch.Tap(Hud.Find("UpperPanel/PauseButton"));
		Launch.Tap("LevelCanvas/PausedPopup/Container/Sound");
		PressBack();
		Assert.True(Played("mx_sti_gameover"));
		Assert.False(Played("sx_lose_01"));
		Launch.NoErrors();
	}

	[Fact]
	public void HitEffectsComeBackToTheirPool()
	{
		Play(3);
		Transform fx = Launch.One<FXManager>().transform;
		int made = fx.childCount;
		Collide(Ball(1), Ball(2), 300);
		Assert.Equal(made, fx.childCount);
		Collide(Ball(1), Ball(2), 400);
		Collide(Ball(1), Ball(2), 400);
		Assert.Equal(2, Effects("FX_Ball_Ball_Hit"));
		Engine.RunSeconds(1.1f);
		Assert.Equal(0, Effects("FX_Ball_Ball_Hit"));
		Collide(Ball(1), Ball(2), 400);
		Collide(Ball(1), Ball(2), 400);
		Assert.Equal(2, Effects("FX_Ball_Ball_Hit"));
		Assert.Equal(made + 2, fx.childCount);
		Launch.NoErrors();
	}

	[Fact]
	public void LoadingShowsTheLevelsHelpFromTheMapThePlainScreenOnRestartAndTheVersusHelpForAChallenge()
	{
		Play(3, seconds: 0);
		Engine.Step();
		Transform full = GameObject.Find("Canvas").transform.Find("FullLoadingHud");
		Assert.True(full.gameObject.activeSelf);
		Assert.True(full.Find("LevelsHelp").gameObject.activeSelf);
		Engine.RunSeconds(5);
		Assert.False(full.gameObject.activeSelf);
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);

		// Leaving after the first hit fails the level; its popup's restart loads it again.
		Launch.Shoot(0.6f);
		PressBack();
		PressBack();
		Engine.RunSeconds(1);
		Launch.Tap("LevelCanvas/LevelFailedPopup/Container/Restart");
		Launch.Tap("Canvas/StartLevelPopup/Container/PlayLevel");
		Engine.Step();
		Assert.True(full.gameObject.activeSelf);
		Assert.True(full.Find("LoadingScreen").gameObject.activeSelf);
		Assert.False(full.Find("LevelsHelp").gameObject.activeSelf);
		Launch.NoErrors();

		// A challenge's level loads behind the versus help: the player asks for a match, another device's box is open.
		using (new ChallengeAchievementsTests())
		{
			Launch.Game(beforeLoad: () => PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1));
			full = GameObject.Find("Canvas").transform.Find("FullLoadingHud");
			ChallengeAchievementsTests.Peer.OpenBox();
			Launch.Tap("Canvas/MainHud/MapButtons/ChallengeButton");
			Engine.RunSeconds(1);
			ChallengeAchievementsTests.Peer.Send("amsl_1");
			for (int i = 0; i < 150 && !full.gameObject.activeSelf; i++)
				Engine.Step();
			Assert.True(full.gameObject.activeSelf);
			Assert.True(full.Find("VSHelp").gameObject.activeSelf);
			Assert.False(full.Find("LevelsHelp").gameObject.activeSelf);
			Launch.NoErrors();
		}
	}
}
