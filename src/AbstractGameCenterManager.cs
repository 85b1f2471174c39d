/*
 * Base MonoBehaviour for a game-services and challenge layer. Subclasses override its empty
 * virtual hooks for matchmaking, challenge results, achievements and leaderboards, while this
 * class binds three shared global events to three of those hooks. Awake runs InstallListeners for
 * the subclass, then adds the common listeners, then creates the ChallangeManager. OnDestroy
 * removes the common listeners and then calls ExtraOnDestroy. The protected fields hold match
 * state that subclasses share across these callbacks.
 */
using UnityEngine;
using System;

public class AbstractGameCenterManager : MonoBehaviour {

	protected ChallangeManager challangeManager;
	protected string inviteId = null;
	protected LevelStatus levelFinishedStatus;
	protected LevelEntity currentMatchingLevel;
	protected bool ContenderDisconnected = false;
	protected bool LevelTerminated = false;

	private void Awake(){
		this.InstallListeners ();
		// Each listener added here must be removed in OnDestroy. GlobalEventManager.RemoveListener
		// throws when the event has no listener.
		this.InstallCommonListeners ();

		challangeManager = new ChallangeManager();
	}

	public virtual void InstallListeners() {
	}

	private void InstallCommonListeners() {
		GlobalEventManager.AddListener (GlobalEvent.UI_SHOW_FIND_COMPETITOS, ShowFindCompetitors);
		GlobalEventManager.AddListener<LevelEntity, LevelStatus> (GlobalEvent.LEVEL_FINISHED, LevelFinishedForMe);
		GlobalEventManager.AddListener (GlobalEvent.RTG_CHALLANGE_TIMEOUT, TimeOut);
	}
		
	private void OnDestroy(){
		GlobalEventManager.RemoveListener (GlobalEvent.UI_SHOW_FIND_COMPETITOS, ShowFindCompetitors);
		GlobalEventManager.RemoveListener<LevelEntity, LevelStatus> (GlobalEvent.LEVEL_FINISHED, LevelFinishedForMe);
		GlobalEventManager.RemoveListener (GlobalEvent.RTG_CHALLANGE_TIMEOUT, TimeOut);
		// This runs after the common listeners are gone, so a subclass removes whatever it added
		// in InstallListeners here.
		ExtraOnDestroy ();
	}
		
	public virtual void LevelDataAvailable(LevelEntity levelEntity){
	}

	public virtual void StartCurrentLevel(){
	}

	public virtual void ShowFindCompetitors(){
	}

	public virtual void LevelFinishedForMe(LevelEntity level, LevelStatus levelStatus){
	}

	public virtual string GetPlayerName (){
		// This name is returned unchanged when no subclass supplies one.
		return "Player name from editor";
	}

	public virtual void HandleLevelFinishedData(string dataItem){
	}

	public virtual void BroadCastChallangeLostToMe(){
	}

	public virtual void BroadCastChallangeWonToMe(string playerNameString, int scoreValue, string playerId){
	}

	public virtual void BroadCastChallangeIsTie(int scoreValue){
	}

	public virtual void TimeOut(){
	}

	public virtual void SubmitAchievement(AchievementEntity entity) {
		PPLogger.d (entity.AKey.ToString());
	}

	public virtual void IncrementAchievement(AchievementEntity entity, int levelValue) {
		PPLogger.d (entity.ToString());
	}

	public virtual void ExtraOnDestroy(){		
	}

	public virtual void ShowAchievementsUI(){		
	}

	public virtual void SubmitScore(long score, string leaderbdID, string leaderbdName){		
	}

	public virtual void ShowLeaderboard(string leaderbdID) {
	}

	protected void HideWaitingDialog(){
		GlobalEventManager.Broadcast (GlobalEvent.RTG_HIDE_WAITING_FOR_DIALOG);
	}

	protected int GetRandomeLevelNumber() {
		// The range comes from LevelEntity.ID_COUNTER, which only grows as levels are constructed,
		// so this must be called after level data is loaded.
		return UnityEngine.Random.Range (0, LevelEntity.ID_COUNTER - 1);
	}
}
