// Stand-in for the iOS Native plug-in's result, error, settings and GameKit data types (ISN_*, GK_*, IOSNativeSettings).
using System.Collections.Generic;

public class IOSNativeSettings
{
	private static IOSNativeSettings instance;
	public static IOSNativeSettings Instance
	{
		get { return instance ?? (instance = new IOSNativeSettings()); }
	}

	public string AppleId;
}

public class ISN_Error
{
	public int Code;
	public string Description;

	public ISN_Error(int code, string description)
	{
		Code = code;
		Description = description;
	}
}

public class ISN_Result
{
	public ISN_Error Error;
	public bool IsSucceeded { get { return Error == null; } }
	public bool IsFailed { get { return Error != null; } }

	public ISN_Result(ISN_Error error = null)
	{
		Error = error;
	}
}

public enum GK_MatchType
{
	TurnBased,
	RealTime
}

public enum GK_PlayerConnectionState
{
	Unknown,
	Connected,
	Disconnected
}

public enum GK_InviteRecipientResponse
{
	Accepted,
	Declined,
	Failed,
	NoAnswer
}

public enum GK_MatchSendDataMode
{
	RELIABLE,
	UNRELIABLE
}

public class GK_Player
{
	public string Id;
	public string DisplayName;
	public string Alias;

	public GK_Player(string id, string displayName)
	{
		Id = id;
		DisplayName = displayName;
		Alias = displayName;
	}
}

public class GK_Invite
{
	public string Id;
	public GK_Player Sender;

	public GK_Invite(string id, GK_Player sender)
	{
		Id = id;
		Sender = sender;
	}
}

public class GK_RTM_Match
{
	public int ExpectedPlayerCount;
	public List<GK_Player> Players = new List<GK_Player>();

	public GK_RTM_Match(int expectedPlayerCount, params GK_Player[] players)
	{
		ExpectedPlayerCount = expectedPlayerCount;
		Players.AddRange(players);
	}
}

public class GK_RTM_MatchStartedResult : ISN_Result
{
	public GK_RTM_Match Match;

	public GK_RTM_MatchStartedResult(GK_RTM_Match match) : base(null)
	{
		Match = match;
	}

	public GK_RTM_MatchStartedResult(ISN_Error error) : base(error)
	{
	}
}

public class GK_RTM_QueryActivityResult : ISN_Result
{
	public int Activity;

	public GK_RTM_QueryActivityResult(int activity, ISN_Error error = null) : base(error)
	{
		Activity = activity;
	}
}
