/*
 * Exposes one leaderboard entry's scoreValue field, read as a nullable number from the entry's
 * underlying data.
 */
namespace GameSparks.Api.Responses
{
	public class _LeaderboardEntry_highScoreLeaderboard : LeaderboardDataResponse._LeaderboardData
	{    
		public _LeaderboardEntry_highScoreLeaderboard(GameSparks.Core.GSData data) : base(data){}
		
		public long? scoreValue {
			get { return response.GetNumber("scoreValue"); }
		}	
	}
}
