/*
 * Holds one level's map position and star targets parsed from JSON, plus the player's saved
 * progress for it, kept in JsonData. Ids come from a static counter shared by all levels. The
 * Score setter keeps the static TotalScore in step with each level's best score.
 */
using SimpleJSON;
using System;

public class LevelEntity
{
    private const string JSON_MAP_X = "x";
    private const string JSON_MAP_Y = "y";
    private const string JSON_1ST_TARGET = "target";
    private const string JSON_2ND_TARGET = "stars2";
    private const string JSON_3RD_TARGET = "stars3";
    private const string JSON_STATUS = "status";
    private const string JSON_SCORE = "score";

    public static float TotalScore = 0;
    public static int ID_COUNTER = 0;

    public int Id{ get; private set;}
    public int PackageId{ get; private set;}
    public int LevelIndex{ get; private set;}

    public float MapX{ get; private set;}
    public float MapY{ get; private set;}

    public int Target1Star{ get; private set;}

    public int Target2Star{ get; private set;}

    public int Target3Star{ get; private set;}

    private bool status = false;
    public bool Status {
        get { return status; }

		set {
			// Once true, the status stays true. The value is also written into JsonData, which
			// must already be set by Update or Reset.
			status = status || value;
			JsonData [JSON_STATUS].AsBool = status;
		}
    }

    private int score = -1;
    public int Score {
        get { return score; }

		set {
			// TotalScore grows only by each improvement. For example, going from unset (-1) to 50
			// adds 50, then 80 adds 30, and then 60 adds nothing while the score stays 80.
			if (value != -1 && score == -1) {
				TotalScore = TotalScore + value;
			} else if (value > score) {
				TotalScore = TotalScore + value - score;
			}

			score = Math.Max(score, value);
			JsonData[JSON_SCORE].AsInt = score;
			stars = GetStarsFromScore (score);
		}
    }

	public static void UpdateTotalScoreFromChallange(int valueToAdd) {
		TotalScore = TotalScore + valueToAdd;
	}

    private int stars = -1;
    public int Stars { 
        get { return stars; } 
    }

    public JSONNode JsonData{ get; private set;}

	public JSONNode Metadata{ get; private set;}

    public LevelEntity(JSONNode data, JSONArray metadata, int packageId, int levelIndex)
    {
        // Ids are assigned in construction order across all packages, and the same id indexes the
        // metadata array.
        Id = ID_COUNTER;
        PackageId = packageId;
        LevelIndex = levelIndex;

        status = false;
        score = -1;
        stars = -1;

        ParseLevel(data);
		this.Metadata = metadata [Id];
        ID_COUNTER++;
    }

    public void Reset()
    {
        JsonData = new JSONClass();
        status = false;
        score = -1;
        stars = -1;
    }

    private void ParseLevel(JSONNode data)
    {
        MapX = data[JSON_MAP_X].AsFloat;
        MapY = data[JSON_MAP_Y].AsFloat;
        Target1Star = data[JSON_1ST_TARGET].AsInt;
        Target2Star = data[JSON_2ND_TARGET].AsInt;
        Target3Star = data[JSON_3RD_TARGET].AsInt;
    }

    public bool IsLevelFinished()
    {
        // A level with a true status but a score of 0 does not count as finished.
        return Status && Score > 0;
    }

    public string GetDisplayNumber()
    {
        // Ids start at 0, so id 4 displays as Level 5.
        return "Level " + (Id + 1);
    }

	public void Update(JSONNode levelJson) {
		if (levelJson != null) {
			JsonData = levelJson;
			this.Status = levelJson[JSON_STATUS].AsBool;
			this.Score = levelJson[JSON_SCORE].AsInt;
		} else {
			JsonData = new JSONClass ();
		}
	}

    public int GetStarsFromScore(int score)
    {
        if (score < 0)
        {
            return -1;
        }

        // With targets of 100, 200 and 300, a score of 50 gives 0 stars, 150 gives 1, 250 gives 2,
        // and 300 or more gives 3. A score of -1, meaning never scored, gives -1.
        if (score < Target1Star)
        {
            return 0;
        }

        if (score < Target2Star)
        {
            return 1;
        }

        if (score < Target3Star)
        {
            return 2;
        }

        return 3;
    }
}
