/*
 * Groups a run of levels parsed from one JSON package entry and tracks whether the package is
 * unlocked. The player's saved progress for its levels is stored in JsonData, keyed by each
 * level's global id. Level ids are global, so the package records the first id it issued and turns
 * an id into a list position by subtracting it. Play order and next-level lookups both rely on
 * that position.
 */
using SimpleJSON;
using System.Collections.Generic;

public class Package
{
    private const string JSON_DAYS_TO_UNLOCK = "daysToUnlock";
    private const string JSON_LEVELS_NAME = "levels";
    private const string JSON_MAP_X = "x";
    private const string JSON_MAP_Y = "y";
    private const string JSON_METADATA = "metadata";

    private static int ID_COUNTER = 0;

    public int Id{ get; private set;}
    public List<LevelEntity> Levels{ get; private set;}

    //unlocks
    public double DaysToUnlock { get; private set; }
    public bool Unlocked{ get; set;}
    public JSONNode JsonData{ get; private set;}

    public float MapX{ get; private set;}

    public float MapY{ get; private set;}

    public JSONNode Metadata{ get; private set;}

    private int firstLevelShift;

    public Package(JSONNode data, JSONArray metadata)
    {
        Id = ID_COUNTER++;

        Levels = new List<LevelEntity>();
        // This is read before any level is built, so it equals the id of this package's first
        // level.
        firstLevelShift = LevelEntity.ID_COUNTER;
        ParsePackage(data, metadata);
    }

    private void ParsePackage(JSONNode data, JSONArray metadata)
    {
        DaysToUnlock = data [JSON_DAYS_TO_UNLOCK].AsDouble;
        MapX = data [JSON_MAP_X].AsFloat;
        MapY = data [JSON_MAP_Y].AsFloat;
        this.Metadata = data [JSON_METADATA];

        JSONArray levels = data [JSON_LEVELS_NAME].AsArray;

        foreach (JSONNode level in levels.Children)
        {
            Levels.Add(new LevelEntity(level, metadata, Id, Levels.Count));
        }
    }

    public void Update(JSONNode levelsJson)
    {
		if (levelsJson != null) {
			JsonData = levelsJson;
			// Saved data unlocks the package; null data leaves Unlocked as it was.
			Unlocked = true;
		} else {
			JsonData = new JSONClass ();
		}

		foreach (var level in Levels) {
			// Each level reads its own entry, looked up by its global id as a string.
			level.Update (JsonData [level.Id.ToString ()]);
		}
    }

    public void Reset()
    {
        JsonData = new JSONClass();
        Unlocked = false;
    }

	public bool CanPlayLevel(int levelId)
    {
		if (!Unlocked)
		{
			return false;
		}

		// For example, with a first id of 20 and ten levels, id 20 is playable once the package is
		// unlocked, id 25 needs id 24 finished, and id 30 or higher is refused.
		int pos = levelId - firstLevelShift;

		if (pos == 0) {
			return true;
		} else if (pos >= Levels.Count) {
			return false;
		} else if (Levels [pos - 1].IsLevelFinished ()) {
			return true;
		}

		return false;
    }

    public bool IsFinished()
    {
        // Only the last level's finished state decides the result; this expects at least one
        // level.
        if (Levels[Levels.Count - 1].IsLevelFinished())
            return true;

        return false;
    }

    public bool IsLastLevel(LevelEntity level)
    {
        return (Levels[Levels.Count - 1].Id == level.Id);
    }

    public bool IsFirstLevel(LevelEntity level)
    {
        return (Levels[0].Id == level.Id);
    }

    public LevelEntity GetFirstLevel()
    {
        return Levels[0];
    }

    public LevelEntity GetNextLevel(LevelEntity level)
    {
        int pos = level.Id - firstLevelShift + 1;
        if (pos >= Levels.Count)
            return null;

        return Levels[pos];
    }

    public void ApplyLevelChanges(LevelEntity level)
    {
        // Writes a level's progress back under the same key that Update reads from.
        JsonData[level.Id.ToString()] = level.JsonData;
    }

    public LevelEntity GetLevelFromId(int levelId)
    {
        for (int i = 0; i < Levels.Count; i++)
        {
            if (Levels[i].Id == levelId)
                return Levels[i];
        }

        return null;
    }

    public bool NeedsKeys()
    {
        //packages with 0 days to go are pre-unlocked
        return DaysToUnlock != 0;
    }
}
