// Stand-in for the Android Native plug-in's Google Play Games sign-in and achievements/leaderboards (GooglePlayConnection,
// GooglePlayManager): the player is the device's signed-in user; achievements and best scores are kept per player in the server
// folder's games.json (GameRecords, shared with Game Center), and the screens print them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTED
}

public enum GPAchievementType
{
	TYPE_STANDARD
}

public enum GPAchievementState
{
	STATE_REVEALED,
	STATE_UNLOCKED
}

public class GP_Player
{
	public string playerId;
	public string name;
}

public class GPAchievement
{
	public string id;
	public string name;
	public string description;
	public GPAchievementType type;
	public GPAchievementState state;
	public int currentSteps;
	public int totalSteps;
}

public class GooglePlayResult
{
	public bool isSuccess;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state;

	/// <summary>
	/// Connects at once with no sign-in screen, unlike Google Play's sign-in flow, and takes the
	/// player from the device user.
	/// </summary>
	public void connect()
	{
		if (state == GPConnectionState.STATE_CONNECTED)
		{
			return;
		}
		string[] user = Facebook.Unity.FB.DeviceUser();
		GooglePlayManager.instance.player = new GP_Player { playerId = user[0], name = user[1] };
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
	public GP_Player player;
	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	/// <summary>
	/// The names are the ids, the descriptions are empty and totalSteps stays 0, unlike the list
	/// Google Play returns.
	/// </summary>
	public void LoadAchievements()
	{
		bool connected = GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
		if (connected)
		{
			foreach (KeyValuePair<string, JsonNode> a in GameRecords.Achievements("gp", player.playerId, player.name))
			{
				achievements[a.Key] = new GPAchievement { id = a.Key, name = a.Key, description = string.Empty, currentSteps = (int)a.Value["steps"],
					state = (bool)a.Value["unlocked"] ? GPAchievementState.STATE_UNLOCKED : GPAchievementState.STATE_REVEALED };
			}
		}
		dispatch("achievements_loaded", new GooglePlayResult { isSuccess = connected });
	}

	public GPAchievement GetAchievement(string id)
	{
		GPAchievement a;
		return achievements.TryGetValue(id, out a) ? a : null;
	}

	public void UnlockAchievementById(string id)
	{
		GameRecords.Achieve("gp", player.playerId, player.name, id, true, 0);
	}

	public void IncrementAchievementById(string id, int steps)
	{
		GameRecords.Achieve("gp", player.playerId, player.name, id, false, steps);
	}

	public void SubmitScore(string leaderboardName, long score)
	{
		GameRecords.Score("gp", player.playerId, player.name, leaderboardName, score);
	}

	/// <summary>
	/// Prints the unlocked achievements to the log instead of opening Google Play's achievements
	/// screen.
	/// </summary>
	public void ShowAchievementsUI()
	{
		GameRecords.ShowAchievements("Google Play", "gp", player.playerId, player.name);
	}

	/// <summary>
	/// The id only titles the log line and every board is printed, unlike Google Play, which shows
	/// only the requested board.
	/// </summary>
	public void ShowLeaderBoardById(string leaderboardId)
	{
		GameRecords.ShowLeaderboard("Google Play", "gp", leaderboardId);
	}
}

// What the game services hold, per service ("gp" or "gc") and player: {name, achievements: {id: {unlocked, steps}}, scores: {board: best}}.
internal static class GameRecords
{
	static JsonObject Player(JsonObject root, string service, string player, string name)
	{
		JsonObject record = ServerFolder.Obj(ServerFolder.Obj(root, service), player);
		record["name"] = name;
		return record;
	}

	public static JsonObject Achievements(string service, string player, string name)
	{
		return ServerFolder.Obj(Player(ServerFolder.Read("games.json"), service, player, name), "achievements");
	}

	public static void Achieve(string service, string player, string name, string id, bool unlock, int steps)
	{
		ServerFolder.Change("games.json", root =>
		{
			JsonObject a = ServerFolder.Obj(ServerFolder.Obj(Player(root, service, player, name), "achievements"), id);
			a["unlocked"] = unlock || ((bool?)a["unlocked"] ?? false);
			a["steps"] = ((int?)a["steps"] ?? 0) + steps;
			return true;
		});
	}

	public static void Score(string service, string player, string name, string board, long score)
	{
		ServerFolder.Change("games.json", root =>
		{
			JsonObject scores = ServerFolder.Obj(Player(root, service, player, name), "scores");
			scores[board] = Math.Max(score, (long?)scores[board] ?? long.MinValue);
			return true;
		});
	}

	public static void ShowAchievements(string title, string service, string player, string name)
	{
		IEnumerable<string> unlocked = Achievements(service, player, name).Where(a => (bool)a.Value["unlocked"]).Select(a => a.Key + " (" + a.Value["steps"] + " steps)");
		Debug.Log(title + " achievements of " + name + ": " + string.Join(", ", unlocked));
	}

	// Every board's best scores, the highest first.
	public static void ShowLeaderboard(string title, string service, string leaderboardId)
	{
		JsonObject players = ServerFolder.Obj(ServerFolder.Read("games.json"), service);
		IEnumerable<string> boards = players.SelectMany(p => ServerFolder.Obj(p.Value.AsObject(), "scores").Select(s => s.Key)).Distinct();
		Debug.Log(title + " leaderboard " + leaderboardId + ": " + string.Join("; ", boards.Select(b => b + ": " + string.Join(", ",
			players.Where(p => p.Value["scores"]?[b] != null).OrderByDescending(p => (long)p.Value["scores"][b]).Select(p => p.Value["name"] + " " + p.Value["scores"][b])))));
	}
}
