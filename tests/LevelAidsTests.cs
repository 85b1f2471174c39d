// Jobs 6-8 and 22-24: in-level power-ups, tutorial hints, spin panel, sound and effects, error popup, loading screens.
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

	// The power-up button as its onClick calls it, only while the button takes clicks.
	static void Click(Aids type)
	{
		Assert.True(Aid(type).GetComponent<Button>().interactable, type + " is disabled");
		Aid(type).OnClick();
		Engine.Step();
	}

	static string Count(Aids type)
	{
		Transform counter = Aid(type).transform.Find("Counter");
		return counter.gameObject.activeSelf ? counter.Find("Text").GetComponent<Text>().text : "free";
	}

	// Drags on the table as a player watching the cue line does, until the cue points along the level's direction.
	static void Aim()
	{
		CueBall cue = Launch.One<CueBall>();
		Vector3 needed = new Vector3(LevelGameObject.Level.Metadata["dirx"].AsFloat, 0, LevelGameObject.Level.Metadata["dirz"].AsFloat);
		float mouse = 0;
		Input.SetMouse(Camera.main.WorldToScreenPoint(cue.transform.position + Vector3.forward * 40), true);
		Engine.Step();
		for (int i = 0; i < 1000 && Vector3.Angle(cue.GetCurrentDirection(), needed) > 0.3f; i++)
		{
			Vector3 d = cue.GetCurrentDirection();
			mouse += ((Mathf.Atan2(needed.x, needed.z) - Mathf.Atan2(d.x, d.z)) * Mathf.Rad2Deg + 540) % 360 > 180 ? 0.5f : -0.5f;
			Vector3 at = Quaternion.Euler(0, mouse, 0) * Vector3.forward * 40;
			Input.SetMouse(Camera.main.WorldToScreenPoint(cue.transform.position + at));
			Engine.Step();
		}
		Input.SetMouse(Input.mousePosition, false, true);
		Engine.Step();
	}

	// Starts a level of the first package as the start popup's play button does.
	static void Play(int id, float seconds = 5)
	{
		GlobalEventManager.Broadcast(GlobalEvent.LOAD_LEVEL, LevelGameObject.LevelsPackage.Levels[id], new List<Aids>(), false);
		Engine.RunSeconds(seconds);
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

	static void Pocket(int ball)
	{
		Ball(ball).SendMessage("OnTriggerEnter", GameObject.Find("Pocket0").GetComponent<Collider>());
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

	// Drags the spin dot to a point given in the cue ball image's units from its centre, and lets go.
	static void DragSpin(float x, float y)
	{
		Transform centre = SpinPart("CenteredSpinDot");
		Input.SetMouse(Camera.main.WorldToScreenPoint(centre.parent.TransformPoint(centre.localPosition + new Vector3(x, y))));
		Spin.OnDrag();
		Spin.OnLeave();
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
		Launch.Game();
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
		Spin.SpotHelpClicked();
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
		Launch.Game();
		Assert.Equal("free", Count(Aids.IP3));
		Click(Aids.IP3);
		Assert.Equal(3, PlayerPrefs.GetInt(GameProperties.IN_GAME_P3_ID, 3));
		foreach (int id in new[] { 3, 2 })
		{
			Play(id);
			Click(Aids.IP3);
		}
		Assert.Equal(1, PlayerPrefs.GetInt(GameProperties.IN_GAME_P3_ID));
		Play(2);
		Assert.Equal("free", Count(Aids.IP3));
		Launch.NoErrors();
	}

	[Fact]
	public void AHintWithNoneLeftAsksTheStore()
	{
		Launch.Game(beforeLoad: () => PlayerPrefs.SetInt(GameProperties.IN_GAME_P3_ID, 0));
		Play(3);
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
		Launch.Game();
		Play(3);
		Launch.One<LevelHudBehavior>().SpinButtonClicked();
		Assert.Same(Spin, BasePopup.OpenedPopup);
		Assert.False(SpinPart("SpinHelp").gameObject.activeSelf);
		DragSpin(50, -40);
		Near(new Vector2(50, -40), SpinPart("SpinDot").anchoredPosition);
		Spin.Close(true);
		Assert.Null(BasePopup.OpenedPopup);
		Near(new Vector2(0.5f, -0.4f) * 48, HudSpin());
		Launch.NoErrors();
	}

	[Fact]
	public void SpinDotSnapsBackNearTheCentreAndStopsAtTheRim()
	{
		Launch.Game();
		Play(3);
		Launch.One<LevelHudBehavior>().SpinButtonClicked();
		DragSpin(20, 15);
		Near(Vector2.zero, SpinPart("SpinDot").anchoredPosition);
		DragSpin(30, 15);
		Near(new Vector2(30, 15), SpinPart("SpinDot").anchoredPosition);
		DragSpin(0, 200);
		Spin.Close(true);
		Near(new Vector2(0, 0.8f) * 48, HudSpin());
	}

	[Fact]
	public void TutorialHoldsTheSpinPanelUntilTheSuggestedSpin()
	{
		Launch.Game();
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
		Spin.SpotHelpClicked();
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
		Launch.Game();
		Play(3);
		Assert.True(Played("ambient_music"));
		Launch.Shoot(0.5f);
		Assert.StartsWith("sx_ball_impact_ball_mediums", Ball(0).GetComponent<AudioSource>().clip.name);
		Assert.Equal(1, Effects("FX_Cue_Stick_Hit"));
		Pocket(1);
		Assert.True(Played("sx_ball_scores") && Played("sx_ball_fireworks"));
		Assert.Equal(1, Effects("FX_Goal"));
		Launch.NoErrors();
	}

	[Fact]
	public void CollisionSoundsGoByStrength()
	{
		Launch.Game();
		Play(3);
		Assert.Equal("none", Collide(Ball(1), Ball(2), 30));
		Assert.StartsWith("sx_ball_impact_ball_softs", Collide(Ball(1), Ball(2), 100));
		Assert.StartsWith("sx_ball_impact_ball_mediums", Collide(Ball(1), Ball(2), 300));
		Assert.StartsWith("sx_ball_impact_ball_hards", Collide(Ball(1), Ball(2), 600));
		Assert.StartsWith("sx_cue_impact_ball_mediums", Collide(Ball(0), Ball(1), 300));
	}

	[Fact]
	public void SoundOffStillPlaysTheMusicStinger()
	{
		Launch.Game();
		Play(3);
		Launch.Shoot(0.5f);
		Launch.One<LevelHudBehavior>().PauseClicked();
		PausedPopup paused = Launch.One<PausedPopup>();
		paused.ChangeSoundSettings();
		paused.CloseRemotely(true);
		Assert.True(Played("mx_sti_gameover"));
		Assert.False(Played("sx_lose_01"));
	}

	[Fact]
	public void HitEffectsComeBackToTheirPool()
	{
		Launch.Game();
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
	}

	[Fact]
	public void ErrorMessageOpensThePopup()
	{
		Launch.Game(beforeLoad: () => PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1));
		Object.FindObjectsOfType<BridgePoint>().First(b => b.Package.Id == 1).ButtonClicked();
		Assert.IsType<MessagePopup>(BasePopup.OpenedPopup);
		Assert.Equal("Error", Launch.Text("Canvas/MessagePopup/Container/Title"));
		Assert.Equal("You cannot play any level in this package", Launch.Text("Canvas/MessagePopup/Container/Body"));
		Launch.NoErrors();
	}

	[Fact]
	public void LoadingShowsTheLevelsHelpFromTheMapAndThePlainScreenOnRestart()
	{
		Launch.Game(beforeLoad: () => PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1));
		Object.FindObjectsOfType<MapPoint>().First(p => p.LevelToPlay.Id == 0).ButtonClicked();
		Launch.One<StartLevelPopup>().StartLevelClicked();
		Engine.Step();
		Transform full = GameObject.Find("Canvas").transform.Find("FullLoadingHud");
		Assert.True(full.gameObject.activeSelf);
		Assert.True(full.Find("LevelsHelp/LevelHelp0").gameObject.activeInHierarchy);
		Engine.RunSeconds(5);
		Assert.False(full.gameObject.activeSelf);
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);

		Play(0, 0.1f);
		Assert.True(full.gameObject.activeSelf);
		Assert.True(full.Find("LoadingScreen").gameObject.activeSelf);
		Assert.False(full.Find("LevelsHelp").gameObject.activeSelf);
		Launch.NoErrors();
	}
}
