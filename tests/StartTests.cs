// The start.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartGoesToLevelOneAndAReturningPlayerToTheMap()
	{
		// With nothing saved, the launch goes straight into level 0, whose HUD shows the hit count
		// from the level's metadata.
		Launch.Game();
		Assert.Equal(GameSetup.LevelScene, Application.loadedLevelName);
		Assert.Equal(0, LevelGameObject.Level.Id);
		Text hits = Launch.One<LevelHudBehavior>().transform.Find("UpperPanel/Hits/Value").GetComponent<Text>();
		Assert.Equal(LevelGameObject.Level.Metadata["hits"].Value, hits.text);
		Launch.NoErrors();

		// A played count of 1 makes the next launch open the map instead.
		Launch.Game(beforeLoad: () => PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1));
		Assert.Equal(GameSetup.HomeScene, Application.loadedLevelName);
		Assert.Equal(60, Object.FindObjectsOfType<MapPoint>().Length);
		// The level HUD shows only in a level.
		Assert.Null(GameObject.Find("Canvas/LevelHud"));
		Launch.NoErrors();
	}
}
