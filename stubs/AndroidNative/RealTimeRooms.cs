// The real-time rooms behind the Google Play and Game Center stand-ins: devices on this machine meet in the server folder's rtm.json,
// {"devices": {data folder: {pool, player, name, seen, listening, box, invitee, peer, inbox: [events]}}}. A device whose box (matchmaker)
// is open pairs with the next one that opens its box in the same pool ("gp" or "gc"), or invites an idle listening device; data goes
// to the peer's inbox; leaving tells the peer. Events: {"e": "room"|"data"|"left"|"invite"|"accepted"|"declined", "status", "from",
// "name", "text"}. A device not seen for 10 seconds is gone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

internal static class RealTimeRooms
{
	private static bool fresh;

	static string Me { get { return Application.persistentDataPath; } }

	// Runs change on this device's record (made or cleared on the first call of a run) and the others' records, alive ones only.
	static void Change(string pool, Action<JsonObject, JsonObject> change)
	{
		ServerFolder.Change("rtm.json", root =>
		{
			JsonObject devices = ServerFolder.Obj(root, "devices");
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			foreach (string gone in devices.Where(d => d.Key != Me && (long)d.Value["seen"] < now - 10000).Select(d => d.Key).ToList())
			{
				foreach (KeyValuePair<string, JsonNode> d in devices.Where(d => (string)d.Value["peer"] == gone).ToList())
					Push(devices, d.Key, devices[gone].AsObject(), "left");
				devices.Remove(gone);
			}
			if (!fresh || !(devices[Me] is JsonObject))
			{
				string[] user = Facebook.Unity.FB.DeviceUser();
				devices[Me] = new JsonObject { ["pool"] = pool, ["player"] = (pool == "gc" ? "G:" : "") + user[0], ["name"] = user[1], ["inbox"] = new JsonArray() };
				fresh = true;
			}
			devices[Me]["seen"] = now;
			change(devices, devices[Me].AsObject());
			return true;
		});
	}

	static void Push(JsonObject devices, string to, JsonObject from, string e, string extraKey = null, string extra = null)
	{
		if (to == null || !(devices[to] is JsonObject device)) return;
		if (e == "left") device["peer"] = null;
		JsonObject ev = new JsonObject { ["e"] = e, ["from"] = (string)from["player"], ["name"] = (string)from["name"] };
		if (extraKey != null) ev[extraKey] = extra;
		ServerFolder.List(device, "inbox").Add(ev);
	}

	static void Pair(JsonObject devices, JsonObject me, string other, params string[] statuses)
	{
		me["box"] = false;
		me["peer"] = other;
		devices[other]["box"] = false;
		devices[other]["peer"] = Me;
		foreach (string status in statuses)
		{
			Push(devices, Me, devices[other].AsObject(), "room", "status", status);
			Push(devices, other, me, "room", "status", status);
		}
	}

	public static void Listen(string pool) { Change(pool, (devices, me) => me["listening"] = true); }

	// The box pairs with a device whose box is open, or waits.
	public static void OpenBox(string pool, params string[] statuses)
	{
		Change(pool, (devices, me) =>
		{
			string other = devices.Where(d => d.Key != Me && (string)d.Value["pool"] == pool && (bool?)d.Value["box"] == true).Select(d => d.Key).FirstOrDefault();
			if (other != null) Pair(devices, me, other, statuses);
			else me["box"] = true;
		});
	}

	public static void CloseBox(string pool) { Change(pool, (devices, me) => me["box"] = false); }

	// Answers the invitation of the device whose box invited this one; the inviter hears the answer.
	public static void Answer(string pool, string inviter, bool accept)
	{
		Change(pool, (devices, me) =>
		{
			if (!(devices[inviter] is JsonObject from) || (string)from["invitee"] != Me || (bool?)from["box"] != true) return;
			from["invitee"] = null;
			Push(devices, inviter, me, accept ? "accepted" : "declined");
			if (accept) Pair(devices, me, inviter, "ROOM_STATUS_ACTIVE");
			else from["box"] = false;
		});
	}

	public static void Send(string pool, string text) { Change(pool, (devices, me) => Push(devices, (string)me["peer"], me, "data", "text", text)); }

	public static void Leave(string pool)
	{
		Change(pool, (devices, me) =>
		{
			Push(devices, (string)me["peer"], me, "left");
			me["peer"] = null;
		});
	}

	// This device's new events; an idle listening device is invited by a waiting box that has invited nobody yet.
	public static List<JsonObject> Poll(string pool)
	{
		List<JsonObject> events = new List<JsonObject>();
		Change(pool, (devices, me) =>
		{
			if ((bool?)me["listening"] == true && (bool?)me["box"] != true && me["peer"] == null)
			{
				KeyValuePair<string, JsonNode> inviter = devices.FirstOrDefault(d => d.Key != Me && (string)d.Value["pool"] == pool && (bool?)d.Value["box"] == true && d.Value["invitee"] == null);
				if (inviter.Key != null)
				{
					inviter.Value["invitee"] = Me;
					Push(devices, Me, inviter.Value.AsObject(), "invite", "id", inviter.Key);
				}
			}
			events.AddRange(ServerFolder.List(me, "inbox").Select(e => e.DeepClone().AsObject()));
			me["inbox"] = new JsonArray();
		});
		return events;
	}
}
