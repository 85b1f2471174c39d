// Stand-in for the Android Native plug-in's Google Play Games sign-in and achievements/leaderboards (GooglePlayConnection, GooglePlayManager): one local player, everything sent is recorded.
using System;
using System.Collections.Generic;

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}

public enum GPAchievementType
{
	TYPE_STANDARD,
	TYPE_INCREMENTAL
}

public enum GPAchievementState
{
	STATE_HIDDEN,
	STATE_REVEALED,
	STATE_UNLOCKED
}

public class GP_Player
{
	public string playerId;
	public string name;

	public GP_Player(string playerId, string name)
	{
		this.playerId = playerId;
		this.name = name;
	}
}

public class GPAchievement
{
	public string id;
	public string name;
	public string description;
	public GPAchievementType type;
	public GPAchievementState state = GPAchievementState.STATE_REVEALED;
	public int currentSteps;
	public int totalSteps;
}

public class GooglePlayResult
{
	public bool isSuccess;
	public string message;

	public GooglePlayResult(bool isSuccess, string message = "")
	{
		this.isSuccess = isSuccess;
		this.message = message;
	}
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public const string PLAYER_ID = "gp_local_player";
	public const string PLAYER_NAME = "Local Player";

	public static GPConnectionState state;
	// Set by tests to make sign-in fail (the player declines or has no account).
	public static bool SignInRefused;
	public int ConnectCalls;

	public void connect()
	{
		ConnectCalls++;
		if (state == GPConnectionState.STATE_CONNECTED || SignInRefused)
		{
			return;
		}
		GooglePlayManager.instance.player = new GP_Player(PLAYER_ID, PLAYER_NAME);
		state = GPConnectionState.STATE_CONNECTED;
		dispatch("player_connected");
	}

	// Asks the player to sign in again when not connected.
	public static void CheckState()
	{
		if (state != GPConnectionState.STATE_CONNECTED)
		{
			instance.connect();
		}
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public record Increment(string Id, int Steps);
	public record Score(string Leaderboard, long Value);

	public GP_Player player;
	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();
	public List<string> UnlockedAchievements = new List<string>();
	public List<Increment> IncrementedAchievements = new List<Increment>();
	public List<Score> SubmittedScores = new List<Score>();
	public List<string> ShownLeaderboards = new List<string>();
	public int AchievementsUIShown;

	public void LoadAchievements()
	{
		dispatch("achievements_loaded", new GooglePlayResult(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED));
	}

	public GPAchievement GetAchievement(string id)
	{
		GPAchievement a;
		return achievements.TryGetValue(id, out a) ? a : null;
	}

	public void UnlockAchievementById(string id)
	{
		UnlockedAchievements.Add(id);
		Known(id).state = GPAchievementState.STATE_UNLOCKED;
	}

	public void IncrementAchievementById(string id, int steps)
	{
		IncrementedAchievements.Add(new Increment(id, steps));
		GPAchievement a = Known(id);
		a.type = GPAchievementType.TYPE_INCREMENTAL;
		a.currentSteps += steps;
	}

	public void SubmitScore(string leaderboardName, long score)
	{
		SubmittedScores.Add(new Score(leaderboardName, score));
	}

	public void ShowAchievementsUI()
	{
		AchievementsUIShown++;
		UnityEngine.Debug.Log("Google Play achievements screen: unlocked " + string.Join(", ", UnlockedAchievements) + "; steps " + string.Join(", ", IncrementedAchievements));
	}

	public void ShowLeaderBoardById(string leaderboardId)
	{
		ShownLeaderboards.Add(leaderboardId);
		UnityEngine.Debug.Log("Google Play leaderboard screen " + leaderboardId + ": " + string.Join(", ", SubmittedScores));
	}

	private GPAchievement Known(string id)
	{
		GPAchievement a = GetAchievement(id);
		if (a == null)
		{
			achievements[id] = a = new GPAchievement { id = id, name = id, description = string.Empty };
		}
		return a;
	}
}
