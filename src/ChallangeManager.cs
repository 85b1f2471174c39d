/*
 * Keeps the contenders of one two-player challenge with their latest scores, and answers who won,
 * whether it tied and whether both scores are in. Entries stay in insertion order, which
 * IsUserWinner and IsTieChallange rely on.
 */
using System.Collections.Generic;

public class ChallangeManager
{

    public enum ChallengeResult
    {
        WIN,
        TIE,
        LOSE
    }

    private string challangeOwner;
    private int challangeLevelId;
    private List<ChallangePlayerEntry> contenders = new List<ChallangePlayerEntry>();
    
    /// <summary>
    /// A known id keeps its name and only takes the new score, so resending a score never adds a
    /// third entry.
    /// </summary>
    public void AddContender(string playerId, string playerName, int score){
        ChallangePlayerEntry contender = GetContenderById(playerId);
        if (contender == null)
        {
            contender = new ChallangePlayerEntry();
            contender.userId = playerId;
            contender.userName = playerName;
            contender.userScore = score;
            contenders.Add(contender);
        }
        else
        {
            contender.userScore = score;
        }
    }
    public int GetPlayerScore(string playerId)
    {
        ChallangePlayerEntry contender = GetContenderById(playerId);
        if (contender != null)
        {
            return contender.userScore;
        }
        return 0;
    }

    private ChallangePlayerEntry GetContenderById(string playerId)
    {
        for (int i = 0; i < contenders.Count; i++)
        {
            if (contenders[i].userId == playerId)
            {
                return contenders[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Picks the highest score, and on equal scores the earlier entry wins. Scores of 30 and 30
    /// make the first-added player the winner, which is why callers test for a tie first.
    /// </summary>
    public bool IsUserWinner(string playerId)
    {
        ChallangePlayerEntry entry = contenders[0];

        for (int i = 0; i < contenders.Count; i++)
        {
            ChallangePlayerEntry currentEntry = contenders[i];
            if (currentEntry.userScore > entry.userScore)
            {
                entry = currentEntry;
            }
        }

        if (entry.userId.Equals(playerId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares only the scores of the first two entries; fewer than two entries is never a tie.
    /// </summary>
    public bool IsTieChallange(string playerId)
    {
        if (contenders.Count < 2)
        {
            return false;
        }
        return contenders[0].userScore == contenders[1].userScore;
    }

    public void ClearPlayers()
    {
        contenders.Clear();
    }

    public int GetPlayersCount()
    {
        return contenders.Count;
    }

    /// <summary>
    /// Exactly two entries means both players have reported.
    /// </summary>
    public bool IsMatchFinished()
    {
        if (contenders.Count == 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the live list itself, so callers see later changes.
    /// </summary>
    public List<ChallangePlayerEntry> GetPlayers()
    {
        return contenders;
    }
}
