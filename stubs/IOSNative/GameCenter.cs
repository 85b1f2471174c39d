// Stand-in for the iOS Native plug-in's Game Center (GameCenterManager, GameCenter_RTM, GameCenterInvitations): the player is the
// device's signed-in user; achievements and scores are kept like Google Play's (GameRecords, service "gc") and the screens print
// them; the matchmaker pairs this device with another iPhone host run through the server folder (RealTimeRooms, pool "gc"), or invites
// an idle one, whose system prompt (GameCenterInvite, logged) the host's input answers.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

public static class GameCenterManager
{
	public static bool IsInitialized;
	public static bool IsPlayerAuthenticated;
	public static GK_Player Player;

	private static List<string> friendsList;

	public static List<string> FriendsList { get { return friendsList ?? (friendsList = new List<string>()); } }

	// Signs in, and the match component polls from now on; HOST_GAME_CENTER=signed-out: the device is not signed in to Game Center.
	public static void Init()
	{
		IsInitialized = true;
		IsPlayerAuthenticated = Environment.GetEnvironmentVariable("HOST_GAME_CENTER") != "signed-out";
		if (!IsPlayerAuthenticated) return;
		string[] user = Facebook.Unity.FB.DeviceUser();
		Player = new GK_Player("G:" + user[0], user[1]);
		_ = GameCenter_RTM.Instance;
		RealTimeRooms.Listen("gc");
	}

	public static void SubmitAchievement(float percent, string achievementId)
	{
		GameRecords.Achieve("gc", Player.Id, Player.DisplayName, achievementId, percent >= 100f, 0);
	}

	public static void ReportScore(long score, string leaderboardId)
	{
		GameRecords.Score("gc", Player.Id, Player.DisplayName, leaderboardId, score);
	}

	public static void ShowAchievements()
	{
		GameRecords.ShowAchievements("Game Center", "gc", Player.Id, Player.DisplayName);
	}

	public static void ShowLeaderboard(string leaderboardId)
	{
		GameRecords.ShowLeaderboard("Game Center", "gc", leaderboardId);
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
	public static Action<GK_RTM_MatchStartedResult> ActionMatchStarted;
	public static Action<ISN_Error> ActionMatchFailed;
	public static Action<GK_Player, GK_PlayerConnectionState, GK_RTM_Match> ActionPlayerStateChanged;
	public static Action<ISN_Error> ActionDataSendError;
	public static Action<GK_Player, byte[]> ActionDataReceived;

	private GK_RTM_Match match;
	private int frames;

	// The matchmaker pairs with another iPhone whose matchmaker is open, or waits for one.
	public void FindMatchWithNativeUI(int minPlayers, int maxPlayers, string message, string[] playersToInvite)
	{
		RealTimeRooms.OpenBox("gc", "started");
	}

	public void FindMatch(int minPlayers, int maxPlayers, string message, string[] playersToInvite)
	{
		RealTimeRooms.OpenBox("gc", "started");
	}

	public void CancelMatchSeartch()
	{
		RealTimeRooms.CloseBox("gc");
	}

	public void StartMatchWithInvite(GK_Invite invite, bool useNativeUI)
	{
		RealTimeRooms.Answer("gc", invite.Id, true);
	}

	public void Disconnect()
	{
		RealTimeRooms.Leave("gc");
		match = null;
	}

	public void SendDataToAll(byte[] data, GK_MatchSendDataMode mode)
	{
		RealTimeRooms.Send("gc", Encoding.UTF8.GetString(data));
	}

	// Every fifth frame: what the other iPhone did.
	void Update()
	{
		if (++frames % 5 != 0) return;
		foreach (JsonObject e in RealTimeRooms.Poll("gc"))
		{
			GK_Player from = new GK_Player((string)e["from"], (string)e["name"]);
			switch ((string)e["e"])
			{
				case "room":
					match = new GK_RTM_Match(0);
					if (ActionMatchStarted != null) ActionMatchStarted(new GK_RTM_MatchStartedResult(match));
					break;
				case "data":
					if (ActionDataReceived != null) ActionDataReceived(from, Encoding.UTF8.GetBytes((string)e["text"]));
					break;
				case "left":
					if (ActionPlayerStateChanged != null) ActionPlayerStateChanged(from, GK_PlayerConnectionState.Disconnected, match);
					break;
				case "accepted":
				case "declined":
					if (GameCenterInvitations.ActionInviteeResponse != null)
						GameCenterInvitations.ActionInviteeResponse(from, (string)e["e"] == "accepted" ? GK_InviteRecipientResponse.Accepted : GK_InviteRecipientResponse.Declined);
					break;
				case "invite":
					Invited(from.DisplayName, (string)e["id"]);
					break;
			}
		}
	}

	// The system's invitation prompt: Accept starts the match with the invite, Decline tells the inviter.
	static void Invited(string name, string inviter)
	{
		Debug.Log("Game Center: invitation from " + name + " [Accept] [Decline]");
		Prompt.Show("GameCenterInvite", new[] { "Accept", "Decline" }, answer =>
		{
			if (answer == "Decline") RealTimeRooms.Answer("gc", inviter, false);
			else if (GameCenterInvitations.ActionPlayerAcceptedInvitation != null)
				GameCenterInvitations.ActionPlayerAcceptedInvitation(GK_MatchType.RealTime, new GK_Invite { Id = inviter });
		});
	}
}
