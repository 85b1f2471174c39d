/*
 * Builds typed requests that log the "userLevel" event, either as a plain event or against a
 * challenge. Each constructor fixes the server request type and the event key, and BuildResponse
 * wraps the raw reply in the matching response type.
 */
namespace GameSparks.Api.Requests
{
	public class LogEventRequest_userLevel : GameSparks.Core.GSTypedRequest<LogEventRequest_userLevel,GameSparks.Api.Responses.LogEventResponse>
	{
		public LogEventRequest_userLevel() : base("LogEventRequest")
		{
			// The event key is set at construction, so every instance logs this same event, and
			// callers add only the other fields.
			request.AddString("eventKey", "userLevel");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogEventResponse((GameSparks.Core.GSData) response);
		}
	}
}
	
namespace GameSparks.Api.Requests
{
	public class LogChallengeEventRequest_userLevel : GameSparks.Core.GSTypedRequest<LogChallengeEventRequest_userLevel,GameSparks.Api.Responses.LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_userLevel() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "userLevel");
		}
		
		protected override GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
		{
			return new GameSparks.Api.Responses.LogChallengeEventResponse((GameSparks.Core.GSData) response);
		}
		
		public LogChallengeEventRequest_userLevel SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this lets the setter be chained onto the constructor call.
			return this;
		}
	}
}
