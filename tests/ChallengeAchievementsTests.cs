// The two-player challenge (Google Play, Game Center), achievements and leaderboard, analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test points the game's server folder (HOST_SERVER) at a fresh directory and plays the other
/// device by editing rtm.json in it; Dispose clears the environment variables the tests set.
/// </summary>
public class ChallengeAchievementsTests : IDisposable
{
	public ChallengeAchievementsTests()
	{
		// A new GUID per test instance keeps rtm.json and any other server files of one test away
		// from the next.
		Environment.SetEnvironmentVariable("HOST_SERVER", Path.Combine(Path.GetTempPath(), "billiards-server-" + Guid.NewGuid().ToString("N")));
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("HOST_SERVER", null);
		// Cleared so an iPhone or signed-out Game Center run does not carry over into the next
		// test.
		Environment.SetEnvironmentVariable("HOST_PLATFORM", null);
		Environment.SetEnvironmentVariable("HOST_GAME_CENTER", null);
	}

	// The other device, played by the test as its stand-in would in the server folder's rtm.json: its box opens, it sends and leaves.
	internal static class Peer
	{
		/// <summary>
		/// Either "gp" or "gc", set by OpenBox; Id is derived from it.
		/// </summary>
		static string pool = "gp";

		/// <summary>
		/// Reads rtm.json, or an empty object when the file is absent, makes sure it has a
		/// "devices" object, applies the change and writes the whole file back; returning the
		/// devices object lets a change that does nothing serve as a read, as Got uses it.
		/// </summary>
		static JsonObject Change(Action<JsonObject> change)
		{
			string file = Path.Combine(Environment.GetEnvironmentVariable("HOST_SERVER"), "rtm.json");
			JsonObject root = JsonNode.Parse(File.Exists(file) ? File.ReadAllText(file) : "{}").AsObject();
			if (!(root["devices"] is JsonObject devices)) root["devices"] = devices = new JsonObject();
			change(devices);
			File.WriteAllText(file, root.ToJsonString());
			return devices;
		}

		/// <summary>
		/// Game Center ids carry a "G:" prefix: "G:p2" in the "gc" pool, "p2" otherwise.
		/// </summary>
		public static string Id { get { return pool == "gc" ? "G:p2" : "p2"; } }

		public static void OpenBox(string inPool = "gp")
		{
			pool = inPool;
			// Writes a fresh "peer" entry, replacing any earlier one with its inbox, so after a
			// second OpenBox, Got lists only what has reached the peer since.
			Change(d => d["peer"] = new JsonObject { ["pool"] = pool, ["player"] = Id, ["name"] = "Other", ["box"] = true, ["seen"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["inbox"] = new JsonArray() });
		}

		static void Push(string e, string text = null)
		{
			// Refreshes the peer's seen time and appends the event to this device's inbox, keyed
			// by Application.persistentDataPath; that entry must already be in rtm.json, or the
			// lookup fails.
			Change(d =>
			{
				d["peer"]["seen"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				((JsonArray)d[Application.persistentDataPath]["inbox"]).Add(new JsonObject { ["e"] = e, ["from"] = Id, ["name"] = "Other", ["text"] = text });
			});
			// Steps the engine five times before returning, so callers need not step for the event
			// themselves.
			Engine.Step(5);
		}

		public static void Send(string text) { Push("data", text); }
		public static void Leave() { Push("left"); }
		public static void Accept() { Push("accepted"); }

		// A third device's invitation; Google Play brings it during a match as well.
		public static void ThirdInvites()
		{
			// Unlike Push, leaves the peer's seen time as it was.
			Change(d => ((JsonArray)d[Application.persistentDataPath]["inbox"]).Add(new JsonObject { ["e"] = "invite", ["from"] = "p3", ["name"] = "Third", ["id"] = "third" }));
			Engine.Step(5);
		}

		// What reached the other device: "data" events as their text, others by kind.
		public static string[] Got()
		{
			// An inbox of {e:"declined"} then {e:"data", text:"sl_10"} gives ["declined",
			// "sl_10"].
			return ((JsonArray)Change(d => { })["peer"]["inbox"]).Select(e => (string)e["e"] == "data" ? (string)e["text"] : (string)e["e"]).ToArray();
		}
	}

	// A returning player (`played` levels played) on the map, with the first `finished` levels finished.
	static void Map(int played = 1, int finished = 0, System.Action before = null)
	{
		Launch.Game(beforeLoad: () =>
		{
			// Set inside beforeLoad, so the played count and finished levels are stored before the
			// game loads.
			PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, played);
			Launch.Finished(finished, 1000);
			before?.Invoke();
		});
	}

	static void PlayLevel(int id, int played)
	{
		// Finishes the first id levels before starting level id.
		Map(played, id);
		Launch.StartLevel(id);
		Engine.RunSeconds(3);
	}

	// A shot with the power stick; a miss stops the cue ball, its push spent as physics would have it.
	static void Shoot(bool miss = false)
	{
		Launch.Shoot(0.8f);
		Engine.Step();
		if (miss)
		{
			// Zeroed one step after the shot, the cue ball stops short, which the test treats as a
			// miss.
			Launch.One<CueBall>().GetComponent<Rigidbody>().velocity = Vector3.zero;
			Engine.Step(2);
		}
	}

	// A shot toward the middle of the table (not into a near pocket) that sends every object ball, and the cue ball too when `foul`, into a pocket; the scoring runs out.
	internal static void Clear(bool foul = false)
	{
		// Ball number 0 is left out unless foul, so only a foul shot pockets the cue ball as well.
		Ball[] balls = Object.FindObjectsOfType<Ball>().Where(b => foul || b.BallNumber != 0).ToArray();
		CueBall cue = Launch.One<CueBall>();
		Launch.Aim(-cue.transform.position);
		Shoot();
		foreach (Ball ball in balls)
			ball.GetComponent<Rigidbody>().velocity = Vector3.forward;
		Engine.Step();
		// Every chosen ball gets OnTriggerEnter with Pocket0's collider, as if it had dropped into
		// that pocket.
		foreach (Ball ball in balls)
			ball.SendMessage("OnTriggerEnter", GameObject.Find("Pocket0").GetComponent<Collider>());
		cue.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// A foul needs only one second to end the level; otherwise twenty seconds let the scoring
		// run out.
		Engine.RunSeconds(foul ? 1 : 20);
	}

	// The invitation's dialog, answered with its button.
	static void Answer(string label)
	{
		Launch.Tap("AndroidDialog/" + label);
	}

	// Invited by the other device, which then picks level 10 (an iPhone, through Game Center, when `ios`: the higher of the two
	// levels drawn is played, and 58 is the highest).
	static void AcceptInvite(bool ios = false)
	{
		// The platform variable is set before Map so the game launches as an iPhone.
		if (ios)
			Environment.SetEnvironmentVariable("HOST_PLATFORM", "IPhonePlayer");
		Map();
		Peer.OpenBox(ios ? "gc" : "gp");
		Engine.Step(5);
		Launch.Tap(ios ? "GameCenterInvite/Accept" : "AndroidDialog/Accept");
		Engine.RunSeconds(1);
		// Through Game Center the higher of the two levels is played and 58 is the highest, so 58
		// is played whatever this device drew; on Google Play the other's "sl_10" picks level 10.
		int level = ios ? 58 : 10;
		Peer.Send((ios ? "wantedtostartlevel_" : "sl_") + level);
		Engine.RunSeconds(3);
		Assert.Equal(level, LevelGameObject.Level.Id);
	}

	static int MyScore()
	{
		// For a message shaped like the peer's "p2$*pj_Other_100", splitting on '_' and taking the
		// last part gives 100, so the last message sent to the peer must end in a number.
		return int.Parse(Peer.Got().Last().Split('_').Last());
	}

	static bool Shown<T>() where T : BasePopup
	{
		// True for T and for any popup type derived from it.
		return BasePopup.OpenedPopup is T;
	}

	static string Id(AchievementsManager.AchievementEnum key, bool ios = false)
	{
		// The iOS id is the Game Center one, the other the Google Play one.
		return ios ? GameProperties.AchievementsDictionary[key].IOS_ID : GameProperties.AchievementsDictionary[key].GP_ID;
	}

	[Fact]
	public void AndroidChallengeFromFindToWon()
	{
		Map();
		Launch.Tap("ConnectButton");
		Engine.RunSeconds(2);
		Peer.OpenBox();
		Engine.Step(5);
		// Denying the first invitation sends "declined" to the peer.
		Answer("Deny");
		Engine.Step(5);
		Assert.Equal(new[] { "declined" }, Peer.Got());

		// Both boxes open: paired; the lower of the two levels picked is played.
		Peer.OpenBox();
		Launch.Tap("Canvas/MainHud/MapButtons/ChallengeButton");
		Assert.True(Shown<ChallangeWaitOthers>());
		Engine.RunSeconds(1);
		// Drops the first five characters of the game's last message to read the level it picked;
		// the peer answers one higher, so the lower, the game's own pick, must be the level
		// played.
		int picked = int.Parse(Peer.Got().Last().Substring(5));
		Peer.Send("amsl_" + (picked + 1));
		Engine.RunSeconds(3);
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);
		Assert.True(LevelGameObject.ChallangeLevel);
		Assert.Equal(picked, LevelGameObject.Level.Id);
		// Another invitation, denied: the match goes on and is left at its end.
		Peer.ThirdInvites();
		Answer("Deny");

		// The other's score arrives before this device finishes, so the result is settled when
		// this device clears the table.
		Peer.Send("p2$*pj_Other_100");
		Assert.True(GameObject.Find("ChallangeTimer").activeSelf);
		Clear();
		// The expected value is this device's score times COMPETITION_SCORE_FACTOR, cut to an int
		// by the cast.
		int won = (int)(MyScore() * GameProperties.COMPETITION_SCORE_FACTOR);
		Assert.True(Shown<ChallangeWonPopup>());
		Assert.Equal(won.ToString(), Launch.Text("LevelCanvas/ChallangeWonPopup/Container/ScoreValueLabel"));
		Assert.Equal(won, PlayerPrefs.GetFloat(PersistanceConstants.PLAYER_COMPETITION_SCORE));

		// Closing the won popup leads back to the home scene, and the peer receives "left".
		BasePopup.OpenedPopup.Close(false);
		Engine.RunSeconds(3);
		Assert.Equal(GameSetup.HomeScene, Application.loadedLevelName);
		Assert.Equal("left", Peer.Got().Last());
		Launch.NoErrors();

		// The competition score is on the server: another device of the player gets it.
		Map();
		Launch.Tap("ConnectButton");
		Engine.RunSeconds(2);
		Assert.Equal(won, PlayerPrefs.GetFloat(PersistanceConstants.PLAYER_COMPETITION_SCORE));
		Launch.NoErrors();
	}

	// The other's score: added to mine when I finish first, as given when the other does. Winning, I am the winner named.
	[Theory]
	[InlineData(true, true, -1, typeof(ChallangeWonPopup))]
	[InlineData(true, true, -1, typeof(ChallangeWonPopup), true)]
	[InlineData(true, true, 1, typeof(ChallangeLostPopup))]
	[InlineData(true, true, 0, typeof(TieChallange))]
	[InlineData(false, true, 100000000, typeof(ChallangeLostPopup))]
	[InlineData(false, false, 100, typeof(ChallangeLostPopup))]
	[InlineData(false, false, 0, typeof(TieChallange))]
	public void ChallengeResultWhicheverSideFinishesFirst(bool meFirst, bool clear, int other, System.Type result, bool ios = false)
	{
		AcceptInvite(ios);
		string winner = null;
		// Records the player id carried by the RTG_CHALLANGE_WON event; it stays null when no win
		// is raised.
		GlobalEventManager.AddListener<LevelEntity, ChallangeStatus, List<ChallangePlayerEntry>>(GlobalEvent.RTG_CHALLANGE_WON, (level, status, players) => winner = status.PlayerId);
		if (!meFirst)
			Peer.Send(Peer.Id + "$*pj_Other_" + other);
		// With clear false this is a foul clear that pockets the cue ball too.
		Clear(!clear);
		// Finishing first, this device's score plus other goes back: -1 makes the other one lower
		// (won), 1 one higher (lost), 0 equal (tie).
		if (meFirst)
			Peer.Send(Peer.Id + "$*pj_Other_" + (MyScore() + other));
		Assert.IsType(result, BasePopup.OpenedPopup);
		// Only a win names a winner, and it must be this device's player id on the platform in
		// use.
		Assert.Equal(result == typeof(ChallangeWonPopup) ? (ios ? GameCenterManager.Player.Id : GooglePlayManager.instance.player.playerId) : null, winner);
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
			Peer.Leave();
		if (how == "my wait times out")
			GameProperties.COMPETITION_WAIT_FOR_PLAYER_TO_FINISH = 0;
		if (how == "my time runs out")
		{
			// With no time to finish, the level is not cleared; the other's score of 100 comes in
			// and this device loses.
			GameProperties.COMPETITION_TIME_TO_FINISH = 0;
			Peer.Send("p2$*pj_Other_100");
		}
		else
			Clear();
		// Here the other's timeout reaches this device as a terminategame message.
		if (how == "the other times out")
			Peer.Send("terminategame");
		if (how == "the other left while I waited")
			Peer.Leave();
		Engine.RunSeconds(1);
		Assert.IsType(result, BasePopup.OpenedPopup);
		// This device sends terminategame only in the cases named for its own timeouts, those
		// starting with "my".
		Assert.Equal(how.StartsWith("my"), Peer.Got().Contains("terminategame"));
		Launch.NoErrors();
	}

	[Fact]
	public void IOSChallengeThroughGameCenter()
	{
		Environment.SetEnvironmentVariable("HOST_PLATFORM", "IPhonePlayer");
		Map();
		Peer.OpenBox("gc");
		Engine.Step(5);
		// Declining Game Center's invitation sends "declined", as on Android.
		Launch.Tap("GameCenterInvite/Decline");
		Engine.Step(5);
		Assert.Equal(new[] { "declined" }, Peer.Got());
		// This iPhone's open matchmaker invited the other, which accepts.
		Launch.Tap("Canvas/MainHud/MapButtons/ChallengeButton");
		Peer.Accept();
		Assert.Contains(Debug.Lines, l => l.Contains("Amplitude event RTG_CHALLANGE_ACCEPTED"));

		Peer.OpenBox("gc");
		Launch.Tap("Canvas/MainHud/MapButtons/ChallengeButton");
		Engine.Step(5);
		Assert.StartsWith("wantedtostartlevel_", Peer.Got().Last());
		// 58 is the highest level, so it beats whatever level this device drew, and the game
		// confirms it with "sl_58".
		Peer.Send("wantedtostartlevel_58");
		Engine.RunSeconds(3);
		Assert.Equal(58, LevelGameObject.Level.Id);
		Assert.Equal("sl_58", Peer.Got().Last());

		// The score message starts with the other's Game Center id, "G:p2".
		Peer.Send("G:p2$*pj_Other_100");
		Assert.True(GameObject.Find("ChallangeTimer").activeSelf);
		Clear();
		Assert.True(Shown<ChallangeWonPopup>());
		BasePopup.OpenedPopup.Close(false);
		Engine.RunSeconds(3);
		Assert.Equal("left", Peer.Got().Last());
		Launch.Tap("Canvas/MainHud/MapButtons/LeaderboardButton");
		Launch.Tap("Canvas/MainHud/MapButtons/AchievementsButton");
		Assert.Contains(Debug.Lines, l => l.Contains("Game Center leaderboard") && l.Contains("me.quaridex.billiradsmaster.leaderboard: User 1 "));
		Assert.Contains(Debug.Lines, l => l.Contains("Game Center achievements of User 1: ") && l.Contains(Id(AchievementsManager.AchievementEnum.WORTHY_ADVERSARY, true)));
		Launch.NoErrors();
	}

	[Fact]
	public void SignedOutOfGameCenterTheButtonsAskToLogIn()
	{
		Environment.SetEnvironmentVariable("HOST_PLATFORM", "IPhonePlayer");
		Environment.SetEnvironmentVariable("HOST_GAME_CENTER", "signed-out");
		Map();
		// Each entry pairs a button name with the end of the login message it should show; the
		// popup is closed before the next tap.
		foreach (string[] tap in new[] { new[] { "Challenge", "enable multiplayer mode" }, new[] { "Achievements", "view achievements" }, new[] { "Leaderboard", "view leaderboards" } })
		{
			Launch.Tap("Canvas/MainHud/MapButtons/" + tap[0] + "Button");
			Assert.True(Shown<MessagePopup>());
			Assert.Equal("Login to Game Centre to " + tap[1], Launch.Text("Canvas/MessagePopup/Container/Body"));
			BasePopup.OpenedPopup.Close(false);
		}
		Launch.NoErrors();
	}

	[Fact]
	public void AchievementsUnlockAndScoresGoToTheLeaderboard()
	{
		// Level 3 with four levels played before; two missed shots come ahead of the clearing
		// shot.
		PlayLevel(3, 4);
		Shoot(true);
		Shoot(true);
		Clear();
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);
		Launch.One<LevelFinishedPopup>().Close(false);
		Engine.RunSeconds(3);
		Launch.Tap("Canvas/MainHud/MapButtons/LeaderboardButton");
		Launch.Tap("Canvas/MainHud/MapButtons/AchievementsButton");
		// The leaderboard line must carry the total score cast to long.
		Assert.Contains("Google Play leaderboard YOUR_ANDROID_LEADERBOARD_ID: leaderboard_top_scores: User 1 " + (long)LevelEntity.TotalScore, Debug.Lines.Last(l => l.Contains("leaderboard")));
		string shown = Debug.Lines.Last(l => l.Contains("Google Play achievements of User 1: "));
		foreach (AchievementsManager.AchievementEnum a in new[] { AchievementsManager.AchievementEnum.NICK_OF_TIME, AchievementsManager.AchievementEnum.BEGINNER, AchievementsManager.AchievementEnum.WONDERING_CUE })
			Assert.Contains(Id(a), shown);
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
		// One finished level, even a foul one, adds one to the count: 4 before gives 5, which
		// unlocks PLAYED_5S.
		Assert.Equal(playedBefore + 1, PlayerPrefs.GetInt(PersistanceConstants.LEVELS_PLAYED_COUNT));
		BasePopup.OpenedPopup.Close(false);
		Engine.RunSeconds(3);
		Launch.Tap("Canvas/MainHud/MapButtons/AchievementsButton");
		// Takes the last logged achievements line, the part after ": ", splits it on ", ", keeps
		// the first word of each entry and keeps only ids containing "_PLAYED_".
		string[] played = Debug.Lines.Last(l => l.Contains("achievements of")).Split(": ").Last().Split(", ").Select(a => a.Split(' ')[0]).Where(id => id.Contains("_PLAYED_")).ToArray();
		// Compared in order with the Google Play ids of the expected achievements; an empty string
		// expects none.
		Assert.Equal(unlocked.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(a => Id(System.Enum.Parse<AchievementsManager.AchievementEnum>(a))), played);
		Launch.NoErrors();
	}

	[Fact]
	public void AnalyticsRecordLevelsPurchasesSocialAndChallenges()
	{
		Map(1, 3);
		Assert.Equal(1, AppsFlyer.Launches);
		Launch.Tap("ConnectButton");
		Engine.RunSeconds(3);
		Assert.Contains("SOCIAL_NETWORK_CONNECTED", Amplitude.Events);
		Assert.Equal(GameProperties.CURRENT_NETWORK, Amplitude.UserProperties.Last()["Network"]);
		Launch.Tap("Canvas/MainHud/MapButtons/ChallengeButton");
		Assert.Equal("RTG_CHALLANGE_REQUESTED", Amplitude.Events.Last());

		// The receipt validator's answer for a valid purchase.
		SPurchaseManager.Instance.AndroidPurchaseValidated(SPurchaseManager.LIVES_ID);
		Assert.Equal("LIVES_PURCHASED", Amplitude.Events.Last());
		Assert.Equal("LivesPurchased", Amplitude.Revenues.Single());
		Assert.Equal("livespack", AppsFlyer.EventValues.Single()["af_content_id"]);

		Launch.StartLevel(3);
		Engine.RunSeconds(3);
		// A foul clear pockets the cue ball, so the level ends failed with the reason "Cue ball
		// fell".
		Clear(true);
		Assert.Equal(3, Amplitude.EventProperties[Amplitude.Events.IndexOf("LOAD_LEVEL")]["Level ID"]);
		var finished = Amplitude.EventProperties[Amplitude.Events.IndexOf("LEVEL_FINISHED")];
		Assert.Equal(false, finished["Status"]);
		Assert.Equal("Cue ball fell", finished["FailReason"]);
		// Pausing the engine is recorded as CLOSE_GAME.
		Engine.Pause(true);
		Assert.Equal("CLOSE_GAME", Amplitude.Events.Last());
		Launch.NoErrors();
	}
}
