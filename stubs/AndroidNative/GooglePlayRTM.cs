// Stand-in for the Android Native plug-in's Google Play real-time multiplayer (GooglePlayRTM, GooglePlayInvitationManager, GP_* types):
// a room pairs this device with another host run through the server folder (RealTimeRooms, pool "gp"); its events are raised here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

public enum GP_InvitationType
{
	TYPE_REAL_TIME
}

public enum GP_RTM_RoomStatus
{
	ROOM_STATUS_INVITING,
	ROOM_STATUS_AUTO_MATCHING,
	ROOM_STATUS_ACTIVE
}

public enum GP_RTM_PackageType
{
	RELIABLE
}

public class GP_Participant
{
	public string playerId;
	public string DisplayName;

	public GP_Participant(string playerId, string displayName)
	{
		this.playerId = playerId;
		DisplayName = displayName;
	}
}

public class GP_Invite
{
	public string Id;
	public GP_InvitationType InvitationType;
	public GP_Participant Participant;
}

public class GP_RTM_Room
{
	public GP_RTM_RoomStatus status;
}

public class GP_RTM_Network_Package
{
	public byte[] buffer;
}

public class GP_RTM_Result
{
}

public class GooglePlayRTM : SA_Singleton<GooglePlayRTM>
{
	public static Action<AndroidActivityResult> ActionInvitationBoxUIClosed;
	public static Action<GP_RTM_Room> ActionRoomUpdated;
	public static Action<GP_RTM_Network_Package> ActionDataRecieved;
	public static Action<string[]> ActionPeerDeclined;
	public static Action<string[]> ActionPeersDisconnected;
	public static Action<GP_RTM_Result> ActionLeftRoom;

	public GP_RTM_Room currentRoom;
	private int frames;

	// The box picks the other device at once: paired with one whose box is open, or waiting for one.
	public void OpenInvitationBoxUI(int minPlayers, int maxPlayers)
	{
		RealTimeRooms.OpenBox("gp", "ROOM_STATUS_AUTO_MATCHING", "ROOM_STATUS_ACTIVE");
		if (ActionInvitationBoxUIClosed != null)
		{
			ActionInvitationBoxUIClosed(new AndroidActivityResult(true));
		}
	}

	public void AcceptInvitation(string invitationId)
	{
		RealTimeRooms.Answer("gp", invitationId, true);
	}

	public void DeclineInvitation(string invitationId)
	{
		RealTimeRooms.Answer("gp", invitationId, false);
	}

	public void LeaveRoom()
	{
		RealTimeRooms.Leave("gp");
		currentRoom = null;
		if (ActionLeftRoom != null)
		{
			ActionLeftRoom(new GP_RTM_Result());
		}
	}

	public void SendDataToAll(byte[] data, GP_RTM_PackageType type)
	{
		RealTimeRooms.Send("gp", Encoding.UTF8.GetString(data));
	}

	// Every fifth frame: what the other device did.
	void Update()
	{
		if (++frames % 5 != 0) return;
		foreach (JsonObject e in RealTimeRooms.Poll("gp"))
		{
			string from = (string)e["from"];
			switch ((string)e["e"])
			{
				case "room":
					currentRoom = new GP_RTM_Room { status = Enum.Parse<GP_RTM_RoomStatus>((string)e["status"]) };
					if (ActionRoomUpdated != null) ActionRoomUpdated(currentRoom);
					break;
				case "data":
					if (ActionDataRecieved != null) ActionDataRecieved(new GP_RTM_Network_Package { buffer = Encoding.UTF8.GetBytes((string)e["text"]) });
					break;
				case "left":
					if (ActionPeersDisconnected != null) ActionPeersDisconnected(new[] { from });
					break;
				case "declined":
					if (ActionPeerDeclined != null) ActionPeerDeclined(new[] { from });
					break;
				case "invite":
					Debug.Log("Google Play: invitation from " + (string)e["name"]);
					if (GooglePlayInvitationManager.ActionInvitationReceived != null)
						GooglePlayInvitationManager.ActionInvitationReceived(new GP_Invite { Id = (string)e["id"], InvitationType = GP_InvitationType.TYPE_REAL_TIME, Participant = new GP_Participant(from, (string)e["name"]) });
					break;
			}
		}
	}
}

public class GooglePlayInvitationManager : SA_Singleton<GooglePlayInvitationManager>
{
	public static Action<GP_Invite> ActionInvitationReceived;
	public static Action<GP_Invite> ActionInvitationAccepted;

	// Other devices' boxes may invite this one from now on; the room component polls for it.
	public void RegisterInvitationListener()
	{
		RealTimeRooms.Listen("gp");
		_ = GooglePlayRTM.instance;
	}
}
