// Stand-in for the GameSparks game server: a backend for players, sign-in and the game's logged events, kept in the server folder's
// gamesparks.json ({"players": {id: {userName, displayName, password, progress, competition}}}) so every device and later start sees it.
// A Facebook sign-in, its access token checked with the Facebook stand-in, is the player named FB_<Facebook id>, made at its first one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameSparks.Core
{
	internal static class GSBackend
	{
		internal static GSObject Handle(string type, GSData request)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			string[] error = new[] { "gameSparks", "NOT_AVAILABLE" };
			if (GS.Available) ServerFolder.Change("gamesparks.json", root => (error = Answer(type, request, ServerFolder.Obj(root, "players"), answer)) == null);
			if (error != null)
			{
				answer.Clear();
				answer["error"] = new GSData(new Dictionary<string, object> { { error[0], error[1] } });
			}
			return new GSObject(answer);
		}

		// Fills the answer and returns null, or returns the error as { key, value }.
		private static string[] Answer(string type, GSData request, JsonObject players, Dictionary<string, object> answer)
		{
			string myId = GS.PlayerId;
			string userName = request.GetString("userName");
			switch (type)
			{
				case "RegistrationRequest":
					if (FindByName(players, userName) != null) return new[] { "USERNAME", "TAKEN" };
					myId = Add(players, new JsonObject { ["userName"] = userName, ["displayName"] = request.GetString("displayName"), ["password"] = request.GetString("password") });
					break;
				case "AuthenticationRequest":
					myId = FindByName(players, userName);
					if (myId == null || (string)players[myId]["password"] != request.GetString("password")) return new[] { "DETAILS", "UNRECOGNISED" };
					break;
				case "FacebookConnectRequest":
					string[] fbUser = Facebook.Unity.FB.TokenUser(request.GetString("accessToken"));
					if (fbUser == null) return new[] { "accessToken", "NOTAUTHORIZED" };
					myId = FindByName(players, "FB_" + fbUser[0]) ?? Add(players, new JsonObject { ["userName"] = "FB_" + fbUser[0], ["displayName"] = fbUser[1] });
					break;
				case "AccountDetailsRequest":
					break;
				case "LogEventRequest":
					if (myId == null || players[myId] == null) break;
					Dictionary<string, object> scriptData = new Dictionary<string, object>();
					string[] error = LogEvent(players, players[myId].AsObject(), request, scriptData);
					if (error != null) return error;
					answer["scriptData"] = new GSData(scriptData);
					break;
				default:
					return new[] { "@class", "UNSUPPORTED" };
			}
			if (myId == null || players[myId] == null) return new[] { "authentication", "NOTAUTHORIZED" };
			GS.PlayerId = myId;
			answer["userId"] = myId;
			return null;
		}

		private static string[] LogEvent(JsonObject players, JsonObject me, GSData request, Dictionary<string, object> scriptData)
		{
			string path = request.GetString("PATH") ?? string.Empty;
			switch (request.GetString("eventKey"))
			{
				case "PROG_UPDATE":
					ServerFolder.Obj(me, "progress")[path] = Json(request.JSONData["VAL"]);
					break;
				case "PROGRESS_QUERY":
					string userId = request.GetString("UserId");
					JsonObject who = string.IsNullOrEmpty(userId) ? me : players[userId] as JsonObject;
					if (who == null) return new[] { "UserId", "NOT_FOUND" };
					scriptData["data"] = Select(ServerFolder.Obj(who, "progress"), path);
					break;
				case "COMP_SCORE_UPDATE":
					ServerFolder.Obj(me, "competition")[path] = Json(request.JSONData["VALUE"]);
					break;
				case "COMP_SCORE_QUERY":
					scriptData["data"] = Select(ServerFolder.Obj(me, "competition"), path);
					break;
				case "findPlayer":
					string name = request.GetString("displayName");
					scriptData["player"] = players.Where(p => Same((string)p.Value["userName"], name) || Same((string)p.Value["displayName"], name))
						.Select(p => (object)new Dictionary<string, object> { { "playerId", p.Key } }).ToList();
					break;
				default:
					return new[] { "eventKey", "INVALID" };
			}
			return null;
		}

		private static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		// A new player under the next id.
		private static string Add(JsonObject players, JsonObject player)
		{
			string id = (players.Count + 1).ToString("x24");
			players[id] = player;
			return id;
		}

		private static string FindByName(JsonObject players, string userName)
		{
			return players.Where(p => Same((string)p.Value["userName"], userName)).Select(p => p.Key).FirstOrDefault();
		}

		// The stored document (or just its PATH entry) as a one-document list of plain dictionaries, as the SDK gives it.
		private static List<object> Select(JsonObject document, string path)
		{
			JsonObject result = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> entry in document)
				if (path.Length == 0 || entry.Key == path) result[entry.Key] = entry.Value?.DeepClone();
			return new List<object> { Facebook.MiniJSON.Json.Deserialize(result.ToJsonString()) };
		}

		private static JsonNode Json(object value)
		{
			if (value is GSData) value = ((GSData)value).JSONData;
			return JsonSerializer.SerializeToNode(value);
		}
	}
}
