// Stand-in for the iOS Native plug-in's Game Center (GameCenterManager, GameCenter_RTM, GameCenterInvitations): one local player, everything sent is recorded, events are raised by tests.
using System;
using System.Collections.Generic;
using System.Text;

public static class GameCenterManager
{
	public record Achievement(string Id, float Percent);
	public record Score(string Leaderboard, long Value);

	public static bool IsInitialized;
	public static bool IsPlayerAuthenticated;
	// Set by tests to make authentication fail.
	public static bool AuthRefused;
	public static GK_Player Player;
	public static int AchievementsUIShown;

	private static List<string> friendsList;
	private static List<Achievement> submittedAchievements;
	private static List<Score> reportedScores;
	private static List<string> shownLeaderboards;

	public static List<string> FriendsList { get { return friendsList ?? (friendsList = new List<string>()); } }
	public static List<Achievement> SubmittedAchievements { get { return submittedAchievements ?? (submittedAchievements = new List<Achievement>()); } }
	public static List<Score> ReportedScores { get { return reportedScores ?? (reportedScores = new List<Score>()); } }
	public static List<string> ShownLeaderboards { get { return shownLeaderboards ?? (shownLeaderboards = new List<string>()); } }

	public static void Init()
	{
		IsInitialized = true;
		if (!AuthRefused)
		{
			IsPlayerAuthenticated = true;
			Player = new GK_Player("G:local_player", "Local Player");
		}
	}

	public static void SubmitAchievement(float percent, string achievementId)
	{
		SubmittedAchievements.Add(new Achievement(achievementId, percent));
	}

	public static void ReportScore(long score, string leaderboardId)
	{
		ReportedScores.Add(new Score(leaderboardId, score));
	}

	public static void ShowAchievements()
	{
		AchievementsUIShown++;
	}

	public static void ShowLeaderboard(string leaderboardId)
	{
		ShownLeaderboards.Add(leaderboardId);
	}
}

public static class GameCenterInvitations
{
	public static Action<GK_MatchType, string[], GK_Player[]> ActionPlayerRequestedMatchWithRecipients;
	public static Action<GK_Player, GK_InviteRecipientResponse> ActionInviteeResponse;
	public static Action<GK_MatchType, GK_Invite> ActionPlayerAcceptedInvitation;
}

public class GameCenter_RTM : ISN_Singleton<GameCenter_RTM>
{
	public record SentPackage(byte[] Data, GK_MatchSendDataMode Mode)
	{
		public string Text => Encoding.UTF8.GetString(Data);
	}

	public static Action<GK_RTM_MatchStartedResult> ActionMatchStarted;
	public static Action<ISN_Error> ActionMatchFailed;
	public static Action<GK_Player, GK_PlayerConnectionState, GK_RTM_Match> ActionPlayerStateChanged;
	public static Action<ISN_Error> ActionDataSendError;
	public static Action<GK_Player, byte[]> ActionDataReceived;

	public GK_RTM_Match CurrentMatch;
	public List<SentPackage> SentData = new List<SentPackage>();
	// What the game asked for, e.g. "FindMatchWithNativeUI 2 2 <message> <ids>", "StartMatchWithInvite <id>", "Disconnect".
	public List<string> Calls = new List<string>();

	public void FindMatchWithNativeUI(int minPlayers, int maxPlayers, string message, string[] playersToInvite)
	{
		Calls.Add("FindMatchWithNativeUI " + minPlayers + " " + maxPlayers + " " + message + " " + string.Join(",", playersToInvite));
	}

	public void FindMatch(int minPlayers, int maxPlayers, string message, string[] playersToInvite)
	{
		Calls.Add("FindMatch " + minPlayers + " " + maxPlayers + " " + message + " " + string.Join(",", playersToInvite));
	}

	public void CancelMatchSeartch()
	{
		Calls.Add("CancelMatchSearch");
	}

	public void StartMatchWithInvite(GK_Invite invite, bool useNativeUI)
	{
		Calls.Add("StartMatchWithInvite " + invite.Id);
	}

	public void Disconnect()
	{
		Calls.Add("Disconnect");
		CurrentMatch = null;
	}

	public void SendDataToAll(byte[] data, GK_MatchSendDataMode mode)
	{
		SentData.Add(new SentPackage(data, mode));
	}

	public static void RaiseMatchStarted(GK_RTM_Match match)
	{
		Instance.CurrentMatch = match;
		if (ActionMatchStarted != null)
		{
			ActionMatchStarted(new GK_RTM_MatchStartedResult(match));
		}
	}

	public static void RaiseDataReceived(GK_Player sender, string text)
	{
		if (ActionDataReceived != null)
		{
			ActionDataReceived(sender, Encoding.UTF8.GetBytes(text));
		}
	}
}
