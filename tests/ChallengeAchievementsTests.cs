// Jobs 17-19: the two-player challenge (Google Play, Game Center), achievements and leaderboard, analytics.
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ChallengeAchievementsTests
{
	// A returning player (`played` levels played) on the map, with the first `finished` levels finished.
	static void Map(int played = 1, int finished = 0, System.Action before = null)
	{
		Launch.Game(beforeLoad: () =>
		{
			PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, played);
			JSONClass packages = new JSONClass();
			for (int i = 0; i < finished; i++)
			{
				packages["0"][i.ToString()]["status"].AsBool = true;
				packages["0"][i.ToString()]["score"].AsInt = 1000;
			}
			SPersistanceManager.Instance.Persist(PersistanceConstants.LEVELS_PACKAGES, (JSONNode)packages);
			before?.Invoke();
		});
	}

	static void PlayLevel(int id, int played)
	{
		Map(played, id);
		Object.FindObjectsOfType<MapPoint>().First(p => p.LevelToPlay.Id == id).ButtonClicked();
		Launch.One<StartLevelPopup>().StartLevelClicked();
		Engine.RunSeconds(3);
	}

	// A shot with the power stick; a miss stops the cue ball, its push spent as physics would have it.
	static void Shoot(bool miss = false)
	{
		Launch.Shoot(0.8f);
		Engine.Step();
		if (miss)
		{
			Launch.One<CueBall>().GetComponent<Rigidbody>().velocity = Vector3.zero;
			Engine.Step(2);
		}
	}

	// A shot that sends every object ball, and the cue ball too when `foul`, into a pocket; the scoring runs out.
	internal static void Clear(bool foul = false)
	{
		Ball[] balls = Object.FindObjectsOfType<Ball>().Where(b => foul || b.BallNumber != 0).ToArray();
		CueBall cue = Launch.One<CueBall>();
		Shoot();
		foreach (Ball ball in balls)
			ball.GetComponent<Rigidbody>().velocity = Vector3.forward;
		Engine.Step();
		foreach (Ball ball in balls)
			ball.SendMessage("OnTriggerEnter", GameObject.Find("Pocket0").GetComponent<Collider>());
		cue.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Engine.RunSeconds(foul ? 1 : 20);
	}

	static void Android(string text)
	{
		GooglePlayRTM.RaiseDataReceived("p2", text);
		Engine.Step();
	}

	static void Invite(AndroidDialogResult answer)
	{
		GooglePlayInvitationManager.ActionInvitationReceived(new GP_Invite("inv", GP_InvitationType.TYPE_REAL_TIME, new GP_Participant("p2", "other", "Other")));
		AndroidDialog.Shown.Last().Complete(answer);
	}

	// Invited by another player who then picks level 10.
	static void AcceptInvite()
	{
		Map();
		Invite(AndroidDialogResult.YES);
		Assert.Equal("AcceptInvitation inv", GooglePlayRTM.instance.Calls.Last());
		GooglePlayRTM.RaiseRoomUpdated(new GP_RTM_Room("room", GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE));
		Engine.RunSeconds(1);
		Android("sl_10");
		Engine.RunSeconds(3);
		Assert.Equal(10, LevelGameObject.Level.Id);
	}

	static int MyScore()
	{
		return int.Parse(GooglePlayRTM.instance.SentData.Last().Text.Split('_').Last());
	}

	static bool Shown<T>() where T : BasePopup
	{
		return BasePopup.OpenedPopup is T;
	}

	static string Id(AchievementsManager.AchievementEnum key, bool ios = false)
	{
		return ios ? GameProperties.AchievementsDictionary[key].IOS_ID : GameProperties.AchievementsDictionary[key].GP_ID;
	}

	[Fact]
	public void AndroidChallengeFromFindToWon()
	{
		Map();
		Invite(AndroidDialogResult.NO);
		Assert.Equal("DeclineInvitation inv", GooglePlayRTM.instance.Calls.Last());
		Launch.One<UIMapActions>().StartMultiplayerMode();
		Assert.Equal("OpenInvitationBoxUI 1 1", GooglePlayRTM.instance.Calls.Last());
		GooglePlayRTM.ActionInvitationBoxUIClosed(new AndroidActivityResult(true));
		Assert.True(Shown<ChallangeWaitOthers>());
		GooglePlayRTM.RaiseRoomUpdated(new GP_RTM_Room("room", GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE));
		Engine.RunSeconds(3);
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);
		Assert.True(LevelGameObject.ChallangeLevel);
		Assert.Equal("sl_" + LevelGameObject.Level.Id, GooglePlayRTM.instance.SentData.Last().Text);

		Android("other$*pj_Other_100");
		Assert.True(GameObject.Find("ChallangeTimer").activeSelf);
		Clear();
		int won = (int)(MyScore() * GameProperties.COMPETITION_SCORE_FACTOR);
		Assert.True(Shown<ChallangeWonPopup>());
		Assert.Equal(won.ToString(), Launch.Text("LevelCanvas/ChallangeWonPopup/Container/ScoreValueLabel"));
		Assert.Equal(won, PlayerPrefs.GetFloat(PersistanceConstants.PLAYER_COMPETITION_SCORE));
		Assert.True(GooglePlayManager.instance.SubmittedScores.Last().Value >= won);

		BasePopup.OpenedPopup.Close(false);
		Engine.RunSeconds(3);
		Assert.Equal(GameSetup.HomeScene, Application.loadedLevelName);
		Assert.Equal("LeaveRoom", GooglePlayRTM.instance.Calls.Last());
		Launch.NoErrors();
	}

	// The other's score: added to mine when I finish first, as given when the other does.
	[Theory]
	[InlineData(true, true, -1, typeof(ChallangeWonPopup))]
	[InlineData(true, true, 1, typeof(ChallangeLostPopup))]
	[InlineData(true, true, 0, typeof(TieChallange))]
	[InlineData(false, true, 100000000, typeof(ChallangeLostPopup))]
	[InlineData(false, false, 100, typeof(ChallangeLostPopup))]
	[InlineData(false, false, 0, typeof(TieChallange))]
	public void ChallengeResultWhicheverSideFinishesFirst(bool meFirst, bool clear, int other, System.Type result)
	{
		AcceptInvite();
		if (!meFirst)
			Android("other$*pj_Other_" + other);
		Clear(!clear);
		if (meFirst)
			Android("other$*pj_Other_" + (MyScore() + other));
		Assert.IsType(result, BasePopup.OpenedPopup);
		Launch.NoErrors();
	}

	[Theory]
	[InlineData("my wait times out", typeof(ChallangeWonPopup))]
	[InlineData("the other times out", typeof(ChallangeWonPopup))]
	[InlineData("the other left while I waited", typeof(ChallangeWonPopup))]
	[InlineData("the other left first", typeof(ChallangeWonPopup))]
	[InlineData("my time runs out", typeof(ChallangeLostPopup))]
	public void MatchEndsWithoutTheOthersScore(string how, System.Type result)
	{
		AcceptInvite();
		if (how == "the other left first")
			GooglePlayRTM.ActionPeersDisconnected(new[] { "p2" });
		if (how == "my wait times out")
			GameProperties.COMPETITION_WAIT_FOR_PLAYER_TO_FINISH = 0;
		if (how == "my time runs out")
		{
			GameProperties.COMPETITION_TIME_TO_FINISH = 0;
			Android("other$*pj_Other_100");
		}
		else
			Clear();
		if (how == "the other times out")
			Android("terminategame");
		if (how == "the other left while I waited")
			GooglePlayRTM.ActionPeersDisconnected(new[] { "p2" });
		Engine.RunSeconds(1);
		Assert.IsType(result, BasePopup.OpenedPopup);
		Assert.Equal(how.StartsWith("my"), GooglePlayRTM.instance.SentData.Any(p => p.Text == "terminategame"));
		Launch.NoErrors();
	}

	[Fact]
	public void IOSChallengeThroughGameCenter()
	{
		Map(before: () => Application.platform = RuntimePlatform.IPhonePlayer);
		Launch.One<UIMapActions>().StartMultiplayerMode();
		Assert.StartsWith("FindMatchWithNativeUI 2 2", GameCenter_RTM.Instance.Calls.Last());
		GK_Player other = new GK_Player("G:other", "Other");
		GameCenter_RTM.RaiseMatchStarted(new GK_RTM_Match(0, other));
		Assert.StartsWith("wantedtostartlevel_", GameCenter_RTM.Instance.SentData.Last().Text);
		GameCenter_RTM.RaiseDataReceived(other, "wantedtostartlevel_58");
		Engine.RunSeconds(3);
		Assert.Equal(58, LevelGameObject.Level.Id);
		Assert.Equal("sl_58", GameCenter_RTM.Instance.SentData.Last().Text);

		GameCenter_RTM.RaiseDataReceived(other, "G:other$*pj_Other_100");
		Engine.Step();
		Assert.True(GameObject.Find("ChallangeTimer").activeSelf);
		Clear();
		Assert.True(Shown<ChallangeWonPopup>());
		Assert.Equal("me.quaridex.billiradsmaster.leaderboard", GameCenterManager.ReportedScores.Last().Leaderboard);
		Assert.Contains(Id(AchievementsManager.AchievementEnum.WORTHY_ADVERSARY, true), GameCenterManager.SubmittedAchievements.Select(a => a.Id));
		Assert.Empty(GooglePlayManager.instance.SubmittedScores);
		Launch.NoErrors();
	}

	[Fact]
	public void AchievementsUnlockAndScoresGoToTheLeaderboard()
	{
		PlayLevel(3, 4);
		Shoot(true);
		Shoot(true);
		Clear();
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);
		foreach (AchievementsManager.AchievementEnum a in new[] { AchievementsManager.AchievementEnum.PLAYED_5S, AchievementsManager.AchievementEnum.NICK_OF_TIME, AchievementsManager.AchievementEnum.BEGINNER, AchievementsManager.AchievementEnum.WONDERING_CUE })
			Assert.Contains(Id(a), GooglePlayManager.instance.UnlockedAchievements);
		Assert.Equal(new GooglePlayManager.Score("leaderboard_top_scores", (long)LevelEntity.TotalScore), GooglePlayManager.instance.SubmittedScores.Last());

		Launch.One<LevelFinishedPopup>().Close(false);
		Engine.RunSeconds(3);
		Launch.One<UIMapActions>().ShowLeaderBoard();
		Launch.One<UIMapActions>().ShowAchievements();
		Assert.Equal("YOUR_ANDROID_LEADERBOARD_ID", GooglePlayManager.instance.ShownLeaderboards.Single());
		Assert.Equal(1, GooglePlayManager.instance.AchievementsUIShown);
		Launch.NoErrors();
	}

	[Theory]
	[InlineData(3, "")]
	[InlineData(4, "PLAYED_5S")]
	[InlineData(9, "PLAYED_5S PLAYED_10X")]
	[InlineData(49, "PLAYED_5S PLAYED_10X PLAYED_50R")]
	[InlineData(99, "PLAYED_5S PLAYED_10X PLAYED_50R PLAYED_100Z")]
	public void LevelsPlayedAchievementsAt5And10And50And100(int playedBefore, string unlocked)
	{
		PlayLevel(3, playedBefore);
		Clear(true);
		Assert.Equal(playedBefore + 1, PlayerPrefs.GetInt(PersistanceConstants.LEVELS_PLAYED_COUNT));
		string[] played = GooglePlayManager.instance.UnlockedAchievements.Where(id => id.Contains("_PLAYED_")).ToArray();
		Assert.Equal(unlocked.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(a => Id(System.Enum.Parse<AchievementsManager.AchievementEnum>(a))), played);
	}

	[Fact]
	public void AnalyticsRecordLevelsPurchasesSocialAndChallenges()
	{
		Map(1, 3);
		Assert.Equal(1, AppsFlyer.Launches);
		Launch.One<UILandingView>().ConnectToSocial();
		Engine.RunSeconds(3);
		Assert.Contains("SOCIAL_NETWORK_CONNECTED", Amplitude.Events);
		Assert.Equal(GameProperties.CURRENT_NETWORK, Amplitude.UserProperties.Last()["Network"]);
		Launch.One<UIMapActions>().StartMultiplayerMode();
		GooglePlayRTM.ActionInvitationBoxUIClosed(new AndroidActivityResult(true));
		Assert.Equal("RTG_CHALLANGE_REQUESTED", Amplitude.Events.Last());

		// The receipt validator's answer for a valid purchase.
		SPurchaseManager.Instance.AndroidPurchaseValidated(SPurchaseManager.LIVES_ID);
		Assert.Equal("LIVES_PURCHASED", Amplitude.Events.Last());
		Assert.Equal("LivesPurchased", Amplitude.Revenues.Single());
		Assert.Equal("livespack", AppsFlyer.EventValues.Single()["af_content_id"]);

		Object.FindObjectsOfType<MapPoint>().First(p => p.LevelToPlay.Id == 3).ButtonClicked();
		Launch.One<StartLevelPopup>().StartLevelClicked();
		Engine.RunSeconds(3);
		Clear(true);
		Assert.Equal(3, Amplitude.EventProperties[Amplitude.Events.IndexOf("LOAD_LEVEL")]["Level ID"]);
		var finished = Amplitude.EventProperties[Amplitude.Events.IndexOf("LEVEL_FINISHED")];
		Assert.Equal(false, finished["Status"]);
		Assert.Equal("Cue ball fell", finished["FailReason"]);
		Engine.Pause(true);
		Assert.Equal("CLOSE_GAME", Amplitude.Events.Last());
		Launch.NoErrors();
	}
}
