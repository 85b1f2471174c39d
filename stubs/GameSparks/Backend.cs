// Stand-in for the GameSparks game server: an in-memory backend for players, sign-in and the game's logged events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
	[UnityEngine.ServerSide]
	internal static class GSBackend
	{
		private class Player
		{
			public string Id, UserName, DisplayName, Password;
			public Dictionary<string, object> Progress = new Dictionary<string, object>();
			public Dictionary<string, object> Competition = new Dictionary<string, object>();
		}

		private static readonly List<Player> players = new List<Player>();

		internal static GSObject Handle(string type, GSData request)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			string[] error = GS.Available ? Answer(type, request, answer) : new[] { "gameSparks", "NOT_AVAILABLE" };
			if (error != null)
			{
				answer.Clear();
				answer["error"] = new GSData(new Dictionary<string, object> { { error[0], error[1] } });
			}
			return new GSObject(answer);
		}

		// Fills the answer and returns null, or returns the error as { key, value }.
		private static string[] Answer(string type, GSData request, Dictionary<string, object> answer)
		{
			Player me = players.Find(p => p.Id == GS.PlayerId);
			string userName = request.GetString("userName");
			switch (type)
			{
				case "RegistrationRequest":
					if (FindByName(userName) != null) return new[] { "USERNAME", "TAKEN" };
					me = new Player { Id = (players.Count + 1).ToString("x24"), UserName = userName, DisplayName = request.GetString("displayName"), Password = request.GetString("password") };
					players.Add(me);
					answer["newPlayer"] = true;
					break;
				case "AuthenticationRequest":
					me = FindByName(userName);
					if (me == null || me.Password != request.GetString("password")) return new[] { "DETAILS", "UNRECOGNISED" };
					break;
				case "AccountDetailsRequest":
					break;
				case "LogEventRequest":
					if (me == null) break;
					Dictionary<string, object> scriptData = new Dictionary<string, object>();
					string[] error = LogEvent(me, request, scriptData);
					if (error != null) return error;
					answer["scriptData"] = new GSData(scriptData);
					break;
				default:
					return new[] { "@class", "UNSUPPORTED" };
			}
			if (me == null) return new[] { "authentication", "NOTAUTHORIZED" };
			GS.PlayerId = me.Id;
			answer["userId"] = me.Id;
			answer["displayName"] = me.DisplayName;
			return null;
		}

		private static string[] LogEvent(Player me, GSData request, Dictionary<string, object> scriptData)
		{
			string path = request.GetString("PATH") ?? string.Empty;
			switch (request.GetString("eventKey"))
			{
				case "PROG_UPDATE":
					me.Progress[path] = Copy(request.JSONData["VAL"]);
					break;
				case "PROGRESS_QUERY":
					string userId = request.GetString("UserId");
					Player who = string.IsNullOrEmpty(userId) ? me : players.Find(p => p.Id == userId);
					if (who == null) return new[] { "UserId", "NOT_FOUND" };
					scriptData["data"] = Select(who.Progress, path);
					break;
				case "COMP_SCORE_UPDATE":
					me.Competition[path] = Copy(request.JSONData["VALUE"]);
					break;
				case "COMP_SCORE_QUERY":
					scriptData["data"] = Select(me.Competition, path);
					break;
				case "findPlayer":
					string name = request.GetString("displayName");
					List<object> found = new List<object>();
					foreach (Player p in players)
					{
						if (string.Equals(p.UserName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(p.DisplayName, name, StringComparison.OrdinalIgnoreCase))
						{
							found.Add(new Dictionary<string, object> { { "playerId", p.Id }, { "displayName", p.DisplayName } });
						}
					}
					scriptData["player"] = found;
					break;
				default:
					return new[] { "eventKey", "INVALID" };
			}
			return null;
		}

		private static Player FindByName(string userName)
		{
			return players.Find(p => string.Equals(p.UserName, userName, StringComparison.OrdinalIgnoreCase));
		}

		// The stored document (or just its PATH entry) as a one-document list.
		private static List<object> Select(Dictionary<string, object> document, string path)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> entry in document)
			{
				if (path.Length == 0 || entry.Key == path) result[entry.Key] = Copy(entry.Value);
			}
			return new List<object> { result };
		}

		// Deep copy to plain dictionaries and lists, so stored data is never shared with callers.
		private static object Copy(object value)
		{
			if (value is GSData) value = ((GSData)value).JSONData;
			if (value is IDictionary<string, object>)
			{
				Dictionary<string, object> copy = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> entry in (IDictionary<string, object>)value) copy[entry.Key] = Copy(entry.Value);
				return copy;
			}
			if (value is IList)
			{
				List<object> copy = new List<object>();
				foreach (object item in (IList)value) copy.Add(Copy(item));
				return copy;
			}
			return value;
		}
	}
}
