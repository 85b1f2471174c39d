// Aim and shoot, pocketing and score, winning and losing a level; then the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests
{
	const string Hits = "Canvas/LevelHud/UpperPanel/Hits/Value", Score = "Canvas/LevelHud/UpperPanel/ScoreValue";

	int status = -9;
	LevelStatus finished;

	// A returning player whose levels before id are finished (no tutorial past id 2) starts level id from the map.
	void PlayLevel(int id)
	{
		Launch.Game(beforeLoad: () =>
		{
			PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1);
			Launch.Finished(id, 1000);
		});
		Launch.StartLevel(id);
		Engine.RunSeconds(3);
		Assert.Equal(id, LevelGameObject.Level.Id);
		GlobalEventManager.AddListener<int>(GlobalEvent.PLAYING_STATUS_CHANGED, s => status = s);
		GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, (l, s) => finished = s);
	}

	// Aims along the angle (degrees clockwise from up the table) and shoots with that share of the stick's pull.
	static void Shoot(float angle, float share)
	{
		Launch.Aim(Quaternion.Euler(0, angle, 0) * Vector3.forward);
		Launch.Shoot(share);
	}

	// Aims as a player pots that ball: at the spot touching it on the side away from the pocket it lines up with best.
	static void AimToPot(int number)
	{
		Vector3 cue = Launch.One<CueBall>().transform.position;
		Vector3 ball = Object.FindObjectsOfType<Ball>().First(b => b.BallNumber == number).transform.position;
		Launch.Aim(Enumerable.Range(0, 6).Select(i => (GameObject.Find("Pocket" + i).transform.position - ball).normalized)
			.Select(way => (aim: ball - way * 5 - cue, way)).OrderBy(a => Vector3.Angle(a.aim, a.way)).First().aim);
	}

	static void Until(System.Func<bool> done, float seconds = 30)
	{
		for (float t = 0; t < seconds && !done(); t += 0.02f)
			Engine.Step();
		Assert.True(done(), "timed out");
	}

	static Vector3 NeededDirection()
	{
		JSONNode data = LevelGameObject.Level.Metadata;
		return new Vector3(data["dirx"].AsFloat, 0, data["dirz"].AsFloat);
	}

	[Fact]
	public void ShotPushesTheCueBallAndUsesAHit()
	{
		PlayLevel(4);
		float power = -1;
		GlobalEventManager.AddListener<float>(GlobalEvent.POWER_CONTROL, p => power = p);
		Launch.Aim(NeededDirection());
		Launch.Shoot(0.55f);
		Assert.Equal(0.55f, power, 2);
		// Close to the level's power 0.45 and direction on the first hit: both snap to them.
		Rigidbody body = Launch.One<CueBall>().GetComponent<Rigidbody>();
		Assert.Equal(40 + 0.45f * 860, body.velocity.magnitude, 1);
		Assert.True(Vector3.Angle(body.velocity, NeededDirection()) < 0.01f);
		Assert.Equal(LevelGameObject.PLAYING_STATUS_BALLS_MOVING, status);
		Assert.Equal("2", Launch.Text(Hits));
		Until(() => status == LevelGameObject.PLAYING_STATUS_WAITING_PLAYER);
		Assert.Equal(Vector3.zero, body.velocity);
		Launch.NoErrors();
	}

	[Fact]
	public void PocketedBallsScoreWithAGrowingMultiplier()
	{
		// Level 3's hinted shot knocks both balls in: 1000, then 2000 for the second.
		PlayLevel(2);
		Launch.Aim(NeededDirection());
		Launch.Shoot(0.7f);
		HashSet<string> scores = new HashSet<string>();
		Until(() => { scores.Add(Launch.Text(Score)); return finished != null; });
		Assert.Contains(scores, s => int.Parse(s) > 0 && int.Parse(s) < 3000);
		Assert.Contains("3000", scores);
		Assert.True(finished.Status);
		Launch.NoErrors();
	}

	[Fact]
	public void CueBallInAPocketFailsTheLevel()
	{
		// Straight into the pocket in the middle of the right side.
		PlayLevel(4);
		Shoot(31, 0.45f);
		Until(() => finished != null);
		Assert.False(finished.Status);
		Assert.Equal("Cue ball fell", finished.FailReason);
		Assert.Equal("Level 5", Launch.One<LevelFailedPopup>().transform.Find("Container/LevelNumber").GetComponent<Text>().text);
		Launch.NoErrors();
	}

	[Fact]
	public void LastBallWinsWithExtrasStarsAndNextLevel()
	{
		// Ball 1, then ball 2 a shot later: the multiplier starts again, 1000 each.
		PlayLevel(4);
		Shoot(339, 0.45f);
		Until(() => status == LevelGameObject.PLAYING_STATUS_WAITING_PLAYER);
		Assert.Equal("1000", Launch.Text(Score));
		AimToPot(2);
		Launch.Shoot(0.5f);
		HashSet<string> hits = new HashSet<string>();
		Until(() => { hits.Add(Launch.Text(Hits)); return finished != null; });
		Assert.Equal(new[] { "1", "0" }, hits.OrderByDescending(h => h));
		// 2000 for the balls, 1000 for the hit left, 5 for each of the 180 seconds left.
		Assert.True(finished.Status);
		int extra = finished.Score - 3000;
		Assert.True(extra % 5 == 0 && extra / 5 > 140 && extra / 5 < 180, "score " + finished.Score);
		LevelFinishedPopup popup = Launch.One<LevelFinishedPopup>();
		Assert.Equal("Level 5", popup.transform.Find("Container/LevelNumber").GetComponent<Text>().text);
		Assert.Equal("Score " + finished.Score, popup.transform.Find("Container/UserProfilePanel/SimpleProfilePanel/Text").GetComponent<Text>().text);
		Assert.True(popup.transform.Find("Container/StarsPanel/Star1").gameObject.activeSelf);
		Assert.False(popup.transform.Find("Container/StarsPanel/Star2").gameObject.activeSelf);
		// The stars' animation hides the empty star behind each earned one, in turn.
		Engine.RunSeconds(1);
		Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => popup.transform.Find("Container/StarsPanel/EmptyStar" + i).gameObject.activeSelf));
		JSONNode saved = SPersistanceManager.Instance.GetPersistedJSONValue(PersistanceConstants.LEVELS_PACKAGES, null);
		Assert.Equal(finished.Score, saved["0"]["4"]["score"].AsInt);
		Assert.True(saved["0"]["4"]["status"].AsBool);
		Assert.Equal(GameProperties.MAX_LIVES, PlayerPrefs.GetInt(PersistanceConstants.LIVES_NUMBER_KEY));

		Launch.Tap(popup.transform.Find("Container/Next"));
		Launch.Tap("Canvas/StartLevelPopup/Container/PlayLevel");
		Engine.RunSeconds(3);
		Assert.Equal(5, LevelGameObject.Level.Id);
		Launch.NoErrors();
	}

	[Fact]
	public void AWinWithAFewSecondsLeftFinishesCounting()
	{
		// Level 5 gives 180 seconds for its balls; the player takes nearly all of them over the second shot.
		PlayLevel(4);
		Shoot(339, 0.45f);
		Until(() => status == LevelGameObject.PLAYING_STATUS_WAITING_PLAYER);
		AimToPot(2);
		Engine.RunSeconds(142);
		Launch.Shoot(0.5f);
		Until(() => finished != null);
		// 2000 for the balls, 1000 for the hit left, 5 for each second left.
		Assert.InRange(finished.Score, 3005, 3045);
		Launch.NoErrors();
	}

	[Fact]
	public void OutOfHitsFailsAndRestartsTheLevel()
	{
		PlayLevel(4);
		for (int i = 0; i < 3; i++)
		{
			Launch.Shoot(0.3f);
			Until(() => status != LevelGameObject.PLAYING_STATUS_BALLS_MOVING);
		}
		Assert.Equal("Out Of Hits", finished.FailReason);
		LevelFailedPopup popup = Launch.One<LevelFailedPopup>();
		Assert.Equal("Level 5", popup.transform.Find("Container/LevelNumber").GetComponent<Text>().text);
		Launch.Tap(popup.transform.Find("Container/Restart"));
		Launch.Tap("Canvas/StartLevelPopup/Container/PlayLevel");
		Engine.RunSeconds(3);
		Assert.Equal(4, LevelGameObject.Level.Id);
		Assert.Equal("3", Launch.Text(Hits));
		Launch.NoErrors();
	}

	[Fact]
	public void PowerSnapsOnlyWhenCloseOnTheFirstHit()
	{
		PlayLevel(4);
		Rigidbody body = Launch.One<CueBall>().GetComponent<Rigidbody>();
		Launch.Shoot(0.05f);
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.Equal("3", Launch.Text(Hits));
		// 0.8 is not close to the level's 0.45, nor the cue's start direction to the level's.
		Launch.Shoot(0.8f);
		Assert.Equal(40 + 0.8f * 860, body.velocity.magnitude, 1);
		Assert.True(Vector3.Angle(body.velocity, Vector3.forward) < 0.01f);
		Until(() => status == LevelGameObject.PLAYING_STATUS_WAITING_PLAYER);
		Launch.Shoot(0.5f);
		Assert.Equal(40 + 0.5f * 860, body.velocity.magnitude, 1);
		Launch.NoErrors();
	}

	[Fact]
	public void LeavingBeforeTheFirstHitGoesBackAfterItFails()
	{
		PlayLevel(4);
		Launch.Tap("Canvas/LevelHud/UpperPanel/PauseButton");
		Input.PressKey(KeyCode.Escape);
		Engine.RunSeconds(2);
		Assert.Equal(GameSetup.HomeScene, Application.loadedLevelName);
		Assert.Null(finished);

		PlayLevel(4);
		Launch.Shoot(0.5f);
		Launch.Tap("Canvas/LevelHud/UpperPanel/PauseButton");
		Input.PressKey(KeyCode.Escape);
		Engine.RunSeconds(2);
		Assert.Equal("Leave level", finished.FailReason);
		Launch.One<LevelFailedPopup>();
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);
		Launch.NoErrors();
	}
}
