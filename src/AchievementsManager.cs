/*
 * Awards achievements by listening to global game events and submitting the matching achievement
 * records through SGameCenterManager. Awake reads the persisted count of levels played and
 * subscribes the handlers, and OnDestroy removes the same handlers with the same generic
 * signatures. Each handler turns event data into one or more achievement keys. GetAchievement maps
 * each key to its AchievementEntity in GameProperties.AchievementsDictionary. Only the
 * levels-played count is kept between events, and it is written back to persistence each time it
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain data record for one achievement, holding its points, display text, hidden flag, platform
/// identifiers and its AchievementEnum key.
/// </summary>
public class AchievementEntity {
	
	public int Points;
	public string Name;
	public string Description;
	public bool Hidden;
	public string GP_ID;
	public string GP_Name;
	public string IOS_RefName;
	public string IOS_ID;
	public AchievementsManager.AchievementEnum AKey;

	/// <summary>
	/// Copies each argument into the field of the same name, with no checks.
	/// </summary>
	public AchievementEntity( AchievementsManager.AchievementEnum AKey, int points, string name, string description, bool hidden,
		string GP_ID, string GP_Name, string IOS_RefName, string IOS_ID) {
		
		this.AKey = AKey;
		this.Points 	= points;
		this.Name 	= name;
		this.Description 		= description;
		this.Hidden 			= hidden;
		this.GP_ID 			= GP_ID;
		this.GP_Name 			= GP_Name;
		this.IOS_RefName 		= IOS_RefName;
		this.IOS_ID 			= IOS_ID;
	}
}

public class AchievementsManager : MonoBehaviour {

	public enum AchievementEnum {
		BEGINNER,
		WONDERING_CUE,
		CUE_LOVER,
		CHALLENGER,
		MR_ENGLISH,
		HEAD_SHOT,
		DIGGER,
		NICK_OF_TIME,
		PLAYED_5S,
		PLAYED_10X,
		BANKER,
		KICKER,
		WORTHY_ADVERSARY,
		PLAYED_50R,
		PLAYED_100Z
	}

	/// <summary>
	/// Loaded once in Awake and then kept in step with the persisted value by OnLevelFinished.
	/// </summary>
	private int levelsPlayedCount;

	public AchievementsManager() {
	}
		
	/// <summary>
	/// Every submission goes through this lookup, so each AchievementEnum value that a handler uses
	/// needs an entry in GameProperties.AchievementsDictionary.
	/// </summary>
	private AchievementEntity GetAchievement(AchievementEnum key) {
		return GameProperties.AchievementsDictionary [key];
	}

	void Awake() {
		levelsPlayedCount = SPersistanceManager.Instance.GetPersistedIntValue (PersistanceConstants.LEVELS_PLAYED_COUNT, 0);
		GlobalEventManager.AddListener<LevelEntity, LevelStatus> (GlobalEvent.LEVEL_FINISHED, OnLevelFinished);

		GlobalEventManager.AddListener<string> (GlobalEvent.RTG_CHALLANGE_REQUESTED, OnStartChallenge);
		GlobalEventManager.AddListener<LevelEntity, ChallangeStatus,List<ChallangePlayerEntry> > (GlobalEvent.RTG_CHALLANGE_WON, OnChallengeWon);

		GlobalEventManager.AddListener<Ball, bool, int> (GlobalEvent.BALL_STOPPED, OnBallStopped);
		GlobalEventManager.AddListener<Vector3, Vector3, float> (GlobalEvent.HIT_USED, OnHitUsed);
    }

    void OnDestroy() {
		GlobalEventManager.RemoveListener<LevelEntity, LevelStatus> (GlobalEvent.LEVEL_FINISHED, OnLevelFinished);

		GlobalEventManager.RemoveListener<string> (GlobalEvent.RTG_CHALLANGE_REQUESTED, OnStartChallenge);
		GlobalEventManager.RemoveListener<LevelEntity, ChallangeStatus,List<ChallangePlayerEntry> > (GlobalEvent.RTG_CHALLANGE_WON, OnChallengeWon);

		GlobalEventManager.RemoveListener<Ball,bool, int> (GlobalEvent.BALL_STOPPED, OnBallStopped);
		GlobalEventManager.RemoveListener<Vector3, Vector3, float> (GlobalEvent.HIT_USED, OnHitUsed);
    }

	void OnLevelFinished(LevelEntity level, LevelStatus levelStatus){

		// Challenge levels do not count toward levels played and cannot earn NICK_OF_TIME.
		if (levelStatus.ChallangeLevel) {
			return;
		}

		levelsPlayedCount++;
		// The count is persisted before the threshold checks, so it is saved even if a submission
		// fails.
		SPersistanceManager.Instance.Persist (PersistanceConstants.LEVELS_PLAYED_COUNT, levelsPlayedCount);
		// The thresholds are separate checks, not else-ifs, so at a count of 10 both PLAYED_5S and
		// PLAYED_10X are submitted, and each later finish submits them again.
		if (levelsPlayedCount >= 5)
			SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.PLAYED_5S));

		if (levelsPlayedCount >= 10)
			SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.PLAYED_10X));

		if (levelsPlayedCount >= 50)
			SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.PLAYED_50R));

		if (levelsPlayedCount >= 100)
			SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.PLAYED_100Z));

		// Only a level whose Status is true and that used its last hit, leaving RemainingHits at
		// 0, earns this.
		if (levelStatus.Status && levelStatus.RemainingHits == 0) {
			SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.NICK_OF_TIME));
		}
	}

	void OnStartChallenge(string deviceName){
		SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.CHALLENGER));
	}

	void OnChallengeWon(LevelEntity level, ChallangeStatus challangeStatus, List<ChallangePlayerEntry> contenders){
		SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.WORTHY_ADVERSARY));
	}

	void OnBallStopped(Ball ball, bool hasFell, int collisionsQuality) {
		// Ball number 0 is handled apart from all other balls.
		if (ball.BallNumber == 0) {
			if (hasFell) {
				SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.CUE_LOVER));
			} else if ((collisionsQuality & Ball.BALL_COLLISION_FLAG) == 0) {
				SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.WONDERING_CUE));
			}
		} else {
			if (hasFell) {

				// CUE_RAIL_COLLISION_FLAG is tested before RAIL_COLLISION_FLAG, so a fallen ball
				// with both bits set earns only KICKER, and one with neither earns BEGINNER.
				if ((collisionsQuality & Ball.CUE_RAIL_COLLISION_FLAG) != 0) {
					SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.KICKER));
				} else if ((collisionsQuality & Ball.RAIL_COLLISION_FLAG) != 0) {
					SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.BANKER));
				} else {
					SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.BEGINNER));
				}
			}
		}
	}

	void OnHitUsed(Vector3 direction, Vector3 spin, float powerPercent){
		float absSpinX = Mathf.Abs (spin.x);
		float absSpinY = Mathf.Abs (spin.y);
		
		// One spin axis must be near zero and the other strong. For example, spin (0.1, 0.7) gives
		// HEAD_SHOT, (0.1, -0.7) gives DIGGER, (0.7, 0.1) gives MR_ENGLISH, and (0.4, 0.7) gives
		// nothing.
		if (absSpinX < 0.2 && absSpinY > 0.6) {
			if (spin.y > 0) {
				SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.HEAD_SHOT));
			} else {
				SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.DIGGER));
			}
		} else if (absSpinY < 0.2 && absSpinX > 0.6) {
			SGameCenterManager.Instance.SubmitAchievement (GetAchievement (AchievementEnum.MR_ENGLISH));
		}
	}
}
