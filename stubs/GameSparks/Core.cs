// Stand-in for the GameSparks SDK core (GameSparks.Core): GS availability, GSData containers, typed requests/responses.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
	public static class GS
	{
		public static bool Available { get; private set; }
		public static Action<bool> GameSparksAvailable;
		internal static string PlayerId;

		internal static void MakeAvailable()
		{
			if (Available) return;
			Available = true;
			// GameSparksAvailable fires here only once, with true, and nothing sets Available back
			// to false; the SDK also calls it with false whenever its connection to the server
			// drops.
			if (GameSparksAvailable != null) GameSparksAvailable(true);
		}
	}

	public class GSData
	{
		protected readonly Dictionary<string, object> data;

		public GSData() : this(new Dictionary<string, object>()) { }
		public GSData(Dictionary<string, object> data) { this.data = data ?? new Dictionary<string, object>(); }

		public IDictionary<string, object> JSONData { get { return data; } }
		public bool ContainsKey(string key) { return data.ContainsKey(key); }

		public string GetString(string key)
		{
			object v;
			return data.TryGetValue(key, out v) && v != null ? v.ToString() : null;
		}

		public long? GetNumber(string key)
		{
			object v;
			if (!data.TryGetValue(key, out v) || v == null || v is string || v is bool) return null;
			return Convert.ToInt64(v);
		}

		public List<object> GetObjectList(string key)
		{
			object v;
			return data.TryGetValue(key, out v) ? v as List<object> : null;
		}

		internal GSData GetGSData(string key)
		{
			object v;
			return data.TryGetValue(key, out v) ? v as GSData : null;
		}
	}

	public class GSObject : GSData
	{
		public GSObject(Dictionary<string, object> data) : base(data) { }
	}

	public class GSRequestData : GSData
	{
		public void AddString(string key, string value) { data[key] = value; }
		public void AddObject(string key, GSData value) { data[key] = value; }
	}

	public class GSTypedResponse
	{
		protected GSData response;

		public GSTypedResponse(GSData data) { response = data; }

		public IDictionary<string, object> JSONData { get { return response.JSONData; } }
		public bool HasErrors { get { return response.ContainsKey("error"); } }
		public GSData ScriptData { get { return response.GetGSData("scriptData"); } }
	}

	public abstract class GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
	{
		protected GSRequestData request = new GSRequestData();
		private readonly string requestType;

		protected GSTypedRequest(string requestType) { this.requestType = requestType; }

		protected abstract GSTypedResponse BuildResponse(GSObject response);

		// Answers synchronously from the backend in the server folder.
		public void Send(Action<TResponse> callback)
		{
			TResponse response = (TResponse)BuildResponse(GSBackend.Handle(requestType, request));
			// The callback runs before Send returns, whereas the SDK calls it later, once the
			// server's reply has arrived.
			if (callback != null) callback(response);
		}
	}
}

namespace GameSparks.Api.Requests
{
	using GameSparks.Api.Responses;
	using GameSparks.Core;

	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base("AuthenticationRequest") { }
		protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }
		public AuthenticationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
		public AuthenticationRequest SetPassword(string password) { request.AddString("password", password); return this; }
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base("FacebookConnectRequest") { }
		protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }
		public FacebookConnectRequest SetAccessToken(string accessToken) { request.AddString("accessToken", accessToken); return this; }
	}

	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		public RegistrationRequest() : base("RegistrationRequest") { }
		protected override GSTypedResponse BuildResponse(GSObject response) { return new RegistrationResponse(response); }
		public RegistrationRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
		public RegistrationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
		public RegistrationRequest SetPassword(string password) { request.AddString("password", password); return this; }
	}

	public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
	{
		public AccountDetailsRequest() : base("AccountDetailsRequest") { }
		protected override GSTypedResponse BuildResponse(GSObject response) { return new AccountDetailsResponse(response); }
	}
}

namespace GameSparks.Api.Responses
{
	using GameSparks.Core;

	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data) { }
		public string UserId { get { return response.GetString("userId"); } }
	}

	public class RegistrationResponse : GSTypedResponse
	{
		public RegistrationResponse(GSData data) : base(data) { }
		public string UserId { get { return response.GetString("userId"); } }
	}

	public class AccountDetailsResponse : GSTypedResponse
	{
		public AccountDetailsResponse(GSData data) : base(data) { }
		public string UserId { get { return response.GetString("userId"); } }
	}

	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data) { }
	}

	public class LogChallengeEventResponse : GSTypedResponse
	{
		public LogChallengeEventResponse(GSData data) : base(data) { }
	}

	public class LeaderboardDataResponse
	{
		public class _LeaderboardData : GSTypedResponse
		{
			public _LeaderboardData(GSData data) : base(data) { }
		}
	}
}

// GameSparks' scene component: the SDK becomes available once it is awake.
public class GameSparksUnity : UnityEngine.MonoBehaviour
{
	void Awake()
	{
		// Availability comes at once here and no connection is made; the SDK's GameSparksUnity
		// only starts connecting, and GS.Available turns true when the server answers.
		GameSparks.Core.GS.MakeAvailable();
	}
}
