/// <summary>
/// Holds one challenge contender's id, display name and latest score.
/// </summary>
public class ChallangePlayerEntry
{
    public string userName;
    public string userId;
    public int userScore;
}
