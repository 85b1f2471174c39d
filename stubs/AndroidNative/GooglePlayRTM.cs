// Stand-in for the Android Native plug-in's Google Play real-time multiplayer (GooglePlayRTM, GooglePlayInvitationManager, GP_* types): sent data is recorded, events are raised by tests.
using System;
using System.Collections.Generic;
using System.Text;

public enum GP_InvitationType
{
	TYPE_REAL_TIME,
	TYPE_TURN_BASED
}

public enum GP_RTM_RoomStatus
{
	ROOM_VARIANT_DEFAULT,
	ROOM_STATUS_INVITING,
	ROOM_STATUS_AUTO_MATCHING,
	ROOM_STATUS_CONNECTING,
	ROOM_STATUS_ACTIVE,
	ROOM_STATUS_DELETED
}

public enum GP_RTM_PackageType
{
	RELIABLE,
	UNRELIABLE
}

public enum GP_GamesStatusCodes
{
	STATUS_OK,
	STATUS_INTERNAL_ERROR,
	STATUS_NETWORK_ERROR_OPERATION_FAILED
}

public class GP_Participant
{
	public string id;
	public string playerId;
	public string DisplayName;

	public GP_Participant(string id, string playerId, string displayName)
	{
		this.id = id;
		this.playerId = playerId;
		DisplayName = displayName;
	}
}

public class GP_Invite
{
	public string Id;
	public GP_InvitationType InvitationType;
	public GP_Participant Participant;

	public GP_Invite(string id, GP_InvitationType type, GP_Participant participant)
	{
		Id = id;
		InvitationType = type;
		Participant = participant;
	}
}

public class GP_RTM_Room
{
	public string id;
	public GP_RTM_RoomStatus status;
	public List<GP_Participant> participants = new List<GP_Participant>();

	public GP_RTM_Room()
	{
	}

	public GP_RTM_Room(string id, GP_RTM_RoomStatus status, params GP_Participant[] participants)
	{
		this.id = id;
		this.status = status;
		this.participants.AddRange(participants);
	}
}

public class GP_RTM_Network_Package
{
	public string participantId;
	public byte[] buffer;

	public GP_RTM_Network_Package(string participantId, byte[] buffer)
	{
		this.participantId = participantId;
		this.buffer = buffer;
	}
}

public class GP_RTM_Result
{
	public GP_GamesStatusCodes status;
	public string roomId;

	public GP_RTM_Result(GP_GamesStatusCodes status, string roomId)
	{
		this.status = status;
		this.roomId = roomId;
	}
}

public class GooglePlayRTM : SA_Singleton<GooglePlayRTM>
{
	public record SentPackage(byte[] Data, GP_RTM_PackageType Type)
	{
		public string Text => Encoding.UTF8.GetString(Data);
	}

	public static Action<AndroidActivityResult> ActionInvitationBoxUIClosed;
	public static Action<GP_RTM_Room> ActionRoomUpdated;
	public static Action<GP_RTM_Network_Package> ActionDataRecieved;
	public static Action<string[]> ActionPeerDeclined;
	public static Action<string[]> ActionPeersDisconnected;
	public static Action<GP_RTM_Result> ActionLeftRoom;

	public GP_RTM_Room currentRoom = new GP_RTM_Room();
	public List<SentPackage> SentData = new List<SentPackage>();
	// What the game asked for, e.g. "OpenInvitationBoxUI 1 1", "AcceptInvitation <id>", "DeclineInvitation <id>", "LeaveRoom".
	public List<string> Calls = new List<string>();

	public void OpenInvitationBoxUI(int minPlayers, int maxPlayers)
	{
		Calls.Add("OpenInvitationBoxUI " + minPlayers + " " + maxPlayers);
	}

	public void AcceptInvitation(string invitationId)
	{
		Calls.Add("AcceptInvitation " + invitationId);
	}

	public void DeclineInvitation(string invitationId)
	{
		Calls.Add("DeclineInvitation " + invitationId);
	}

	public void LeaveRoom()
	{
		Calls.Add("LeaveRoom");
		string roomId = currentRoom.id;
		currentRoom = new GP_RTM_Room();
		if (ActionLeftRoom != null)
		{
			ActionLeftRoom(new GP_RTM_Result(GP_GamesStatusCodes.STATUS_OK, roomId));
		}
	}

	public void SendDataToAll(byte[] data, GP_RTM_PackageType type)
	{
		SentData.Add(new SentPackage(data, type));
	}

	public static void RaiseRoomUpdated(GP_RTM_Room room)
	{
		instance.currentRoom = room;
		if (ActionRoomUpdated != null)
		{
			ActionRoomUpdated(room);
		}
	}

	public static void RaiseDataReceived(string participantId, string text)
	{
		if (ActionDataRecieved != null)
		{
			ActionDataRecieved(new GP_RTM_Network_Package(participantId, Encoding.UTF8.GetBytes(text)));
		}
	}
}

public class GooglePlayInvitationManager : SA_Singleton<GooglePlayInvitationManager>
{
	public static Action<GP_Invite> ActionInvitationReceived;
	public static Action<GP_Invite> ActionInvitationAccepted;

	public bool ListenerRegistered;

	public void RegisterInvitationListener()
	{
		ListenerRegistered = true;
	}
}
