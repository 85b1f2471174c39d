/// <summary>
/// Holds one challenge participant's name, score and id as plain public fields.
/// </summary>
public class ChallangeStatus {

	public string PlayerName;
	public int Score;
	public string PlayerId;

	public ChallangeStatus (string playerName, int score, string playerId) {
		this.PlayerId = playerId;
		this.Score = score;
		this.PlayerName = playerName;
	}
}
