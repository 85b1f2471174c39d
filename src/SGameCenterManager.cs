/*
 * Single entry point for scores, leaderboards and achievements, which picks a platform back end
 * once. Init must run first. On iPhone it initializes Game Center and attaches
 * IOSGameCenterManager with the iOS leaderboard id; otherwise it connects Google Play and attaches
 * AndroidGameCenterManager with the Android id and name. The public methods forward to that
 * component with the stored values.
 */
using UnityEngine;

public class SGameCenterManager
{
    /// <summary>
    /// Created eagerly by the static initializer; Instance returns this one object.
    /// </summary>
    private static readonly SGameCenterManager instance = new SGameCenterManager();
	private AbstractGameCenterManager abstractManager = null;
	private string leaderbdID = string.Empty;
    private string leaderbdName = string.Empty;
	
    private SGameCenterManager()
    {
    }

	public void Init(GameObject gameObjectParent) {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameCenterManager.Init();
			leaderbdID = (string)GameProperties.GameConfiguration[GameProperties.IOS_LEADERBOARD_ID];
			abstractManager = gameObjectParent.AddComponent<IOSGameCenterManager>();
			return;
		}
		SA_Singleton<GooglePlayConnection>.instance.connect();
		leaderbdID = (string)GameProperties.GameConfiguration[GameProperties.ANDROID_LEADERBOARD_ID];
		leaderbdName = (string)GameProperties.GameConfiguration[GameProperties.ANDROID_LEADERBOARD_NAME];
		
		abstractManager = gameObjectParent.AddComponent<AndroidGameCenterManager>();
	}
	
	public static SGameCenterManager Instance
    {
        get
        {
            return instance;
        }
    }
	
	public void SubmitScore(long score) {
		abstractManager.SubmitScore(score, leaderbdID, leaderbdName);
	}

    public void ShowLeaderboard() {
        abstractManager.ShowLeaderboard(leaderbdID);
    }

    public void ShowAchievementsUI() {
        abstractManager.ShowAchievementsUI();
    }

    public void SubmitAchievement(AchievementEntity entity) {
		abstractManager.SubmitAchievement(entity);
    }
}
