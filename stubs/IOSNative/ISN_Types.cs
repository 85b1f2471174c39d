// Stand-in for the iOS Native plug-in's result, error, settings and GameKit data types (ISN_*, GK_*, IOSNativeSettings).
public class IOSNativeSettings
{
	private static IOSNativeSettings instance;
	public static IOSNativeSettings Instance
	{
		// Gives a new settings object with AppleId null; the plug-in reads its settings asset
		// instead.
		get { return instance ?? (instance = new IOSNativeSettings()); }
	}

	public string AppleId;
}

public class ISN_Error
{
	public string Description;
}

public class ISN_Result
{
	public ISN_Error Error;
	public bool IsSucceeded { get { return Error == null; } }
}

public enum GK_MatchType
{
	RealTime
}

public enum GK_PlayerConnectionState
{
	Connected,
	Disconnected
}

public enum GK_InviteRecipientResponse
{
	Accepted,
	Declined
}

public enum GK_MatchSendDataMode
{
	RELIABLE
}

public class GK_Player
{
	public string Id;
	public string DisplayName;

	public GK_Player(string id, string displayName)
	{
		Id = id;
		DisplayName = displayName;
	}
}

public class GK_Invite
{
	public string Id;
}

public class GK_RTM_Match
{
	public int ExpectedPlayerCount;

	public GK_RTM_Match(int expectedPlayerCount)
	{
		ExpectedPlayerCount = expectedPlayerCount;
	}
}

public class GK_RTM_MatchStartedResult : ISN_Result
{
	public GK_RTM_Match Match;

	public GK_RTM_MatchStartedResult(GK_RTM_Match match)
	{
		Match = match;
	}
}

public class GK_RTM_QueryActivityResult : ISN_Result
{
	public int Activity;
}
