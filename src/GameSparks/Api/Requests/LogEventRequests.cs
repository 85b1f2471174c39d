// The game's own GameSparks events; each setter adds the attribute the event's script reads.

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// A LogEventRequest whose eventKey is fixed to findPlayer in the constructor, so the server
	/// runs that event; each setter adds one attribute and returns this same request, so calls
	/// chain before the request is sent.
	/// </summary>
	public class LogEventRequest_findPlayer : GameSparks.Core.GSTypedRequest<LogEventRequest_findPlayer,GameSparks.Api.Responses.LogEventResponse>
	{
		public LogEventRequest_findPlayer() : base("LogEventRequest")
		{
			request.AddString("eventKey", "findPlayer");
		}
		
		/// <summary>
		/// Wraps the server's raw reply as a LogEventResponse; the cast to GSData throws
		/// InvalidCastException if the reply is any other kind of object.
		/// </summary>
		protected override GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData) response);
		}
		
		/// <summary>
		/// For example, new LogEventRequest_findPlayer().Set_displayName("x") carries eventKey
		/// findPlayer plus a displayName string attribute of "x".
		/// </summary>
		public LogEventRequest_findPlayer Set_displayName(string value)
		{
			request.AddString("displayName", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// The same pattern with eventKey PROGRESS_QUERY, carrying two string attributes, UserId and
	/// PATH.
	/// </summary>
	public class LogEventRequest_PROGRESS_QUERY : GameSparks.Core.GSTypedRequest<LogEventRequest_PROGRESS_QUERY,GameSparks.Api.Responses.LogEventResponse>
	{
		public LogEventRequest_PROGRESS_QUERY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PROGRESS_QUERY");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData) response);
		}
		
		public LogEventRequest_PROGRESS_QUERY Set_UserId(string value)
		{
			request.AddString("UserId", value);
			return this;
		}
		
		public LogEventRequest_PROGRESS_QUERY Set_PATH(string value)
		{
			request.AddString("PATH", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// eventKey PROG_UPDATE carries a PATH string and a VAL attribute that holds an object rather
	/// than a string.
	/// </summary>
	public class LogEventRequest_PROG_UPDATE : GameSparks.Core.GSTypedRequest<LogEventRequest_PROG_UPDATE,GameSparks.Api.Responses.LogEventResponse>
	{
		public LogEventRequest_PROG_UPDATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PROG_UPDATE");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData) response);
		}
		
		public LogEventRequest_PROG_UPDATE Set_PATH(string value)
		{
			request.AddString("PATH", value);
			return this;
		}
		
		/// <summary>
		/// AddObject nests the whole GSData under VAL, so the event gets its keys as one object.
		/// </summary>
		public LogEventRequest_PROG_UPDATE Set_VAL(GameSparks.Core.GSData value)
		{
			request.AddObject("VAL", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Like PROG_UPDATE, but its object attribute is named VALUE, not VAL, so each event's script
	/// must read the key its own setter writes.
	/// </summary>
	public class LogEventRequest_COMP_SCORE_UPDATE : GameSparks.Core.GSTypedRequest<LogEventRequest_COMP_SCORE_UPDATE,GameSparks.Api.Responses.LogEventResponse>
	{
		public LogEventRequest_COMP_SCORE_UPDATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "COMP_SCORE_UPDATE");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData) response);
		}
		
		public LogEventRequest_COMP_SCORE_UPDATE Set_PATH(string value)
		{
			request.AddString("PATH", value);
			return this;
		}
		
		public LogEventRequest_COMP_SCORE_UPDATE Set_VALUE(GameSparks.Core.GSData value)
		{
			request.AddObject("VALUE", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// COMP_SCORE_QUERY carries only the PATH string attribute.
	/// </summary>
	public class LogEventRequest_COMP_SCORE_QUERY : GameSparks.Core.GSTypedRequest<LogEventRequest_COMP_SCORE_QUERY,GameSparks.Api.Responses.LogEventResponse>
	{
		public LogEventRequest_COMP_SCORE_QUERY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "COMP_SCORE_QUERY");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData) response);
		}
		
		public LogEventRequest_COMP_SCORE_QUERY Set_PATH(string value)
		{
			request.AddString("PATH", value);
			return this;
		}
	}
}
