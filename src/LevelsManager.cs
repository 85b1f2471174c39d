/*
 * Tracks the player's progress through level packages. It builds the packages from bundled
 * metadata plus saved progress, decides which package is current, checks access and lives before a
 * level starts, and unlocks the next package through a countdown, a purchase or friend gifts.
 * Every interaction goes through GlobalEventManager listeners, which are added in Awake and
 * removed in OnDestroy. Progress is held in jsonData, keyed by package id and saved under
 * LEVELS_PACKAGES. When a social account connects, ApplyData loads the packages if needed and then
 * merges or replaces progress with the social player's scores. currentPackage is the reference
 * point for start and unlock requests. waitingForKeys is the shared gate for the three unlock
 * paths.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using System.Globalization;

public class LevelsManager : MonoBehaviour {

	public const string LEVEL_SCENE_NAME = "LevelScene";
	private const string PACKAGES_METADATA_FILE_NAME = "PackagesMetadata";
	private const string LEVELS_METADATA_FILE_NAME = "LevelsMetadata";

	/// <summary>
	/// Stays false until LIVES_UPDATED reports a positive count. While it is false, StartLevel asks
	/// for lives instead of starting.
	/// </summary>
	private bool hasLives;
	private List<Package> packages;
	/// <summary>
	/// Highest package the player can reach. It stays null until LoadLevelsData or a social sync
	/// sets it, and the start and unlock handlers read its Id.
	/// </summary>
	private Package currentPackage;
	
	
	private JSONNode jsonData;

	/// <summary>
	/// Social user id saved at the last connection. ApplyData compares it to decide between merging
	/// and replacing progress.
	/// </summary>
	private string latestLoggedInSocialUserId = null;
	
	private float competitionScore = 0;

	/// <summary>
	/// Receives the matching level, or null when no package holds the id.
	/// </summary>
	public delegate void GetLevelFromIdCallback(LevelEntity level);
	
	private void Awake(){ 
		hasLives = false;
        packages = new List<Package>();
		
        GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, OnLevelFinished);
        GlobalEventManager.AddListener<LevelEntity>(GlobalEvent.REQUEST_START_LEVEL, OnRequestStartLevel);
        GlobalEventManager.AddListener<LevelEntity>(GlobalEvent.REQUEST_START_NEXT_LEVEL, OnRequestStartNextLevel);
		GlobalEventManager.AddListener<Package>(GlobalEvent.REQUEST_UNLOCK_PACKAGE, OnRequestUnlockPackage);
        GlobalEventManager.AddListener<LevelEntity, List<PowerUp.PowerUpTypes>, bool>(GlobalEvent.LOAD_LEVEL, OnLoadLevel);
		GlobalEventManager.AddListener<int, DateTime?>(GlobalEvent.LIVES_UPDATED, OnLivesUpdated);

		GlobalEventManager.AddListener(GlobalEvent.KEYS_PURCHASED, OnKeysPurchased);

		GlobalEventManager.AddListener<string, string>(GlobalEvent.SOCIAL_KEY_GIFT, OnSocialKeyGift);
		GlobalEventManager.AddListener<Package>(GlobalEvent.UI_REQUEST_UNLOCK_NEXT_PACKAGE, BroadcastNextPackage);
		// Only fills latestLoggedInSocialUserId from storage. The return value is not used here.
		GetLatestLoggedInUserID();

        GlobalEventManager.AddListener<string, bool,bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, ApplyData);

        GlobalEventManager.AddListener<int, GetLevelFromIdCallback>(GlobalEvent.QUERY_LEVEL_FROM_ID, GetLevelFromId);

        GlobalEventManager.AddListener<float>(GlobalEvent.COMPETITION_SCORE_RECIEVED, UpdateCompetitionScore);
		
		GlobalEventManager.AddListener<ChallangeManager.ChallengeResult, int>(GlobalEvent.RTG_CHALLANGE_OVER, OnChallangeOver);

		// Falls back to 0 when no score has been saved.
		competitionScore = SPersistanceManager.Instance.GetPersistedFloatValue(PersistanceConstants.PLAYER_COMPETITION_SCORE, 0);
		
	}

    /// <summary>
    /// Keeps the larger score. A higher incoming score is saved without a broadcast. A lower or
    /// equal one causes the stored value to be broadcast instead; for example, with 120 stored and
    /// 90 received, 120 is broadcast.
    /// </summary>
    private void UpdateCompetitionScore(float score)
    {
		if (competitionScore < score)
		{
			competitionScore = score;
			SPersistanceManager.Instance.Persist(PersistanceConstants.PLAYER_COMPETITION_SCORE, competitionScore);
			
		}else{
			GlobalEventManager.Broadcast(GlobalEvent.UPDATE_COMPETITION_SCORE, competitionScore);
		}
    }
	
	
	//----------------------------------------------------------------------------
	private void OnChallangeOver(ChallangeManager.ChallengeResult result, int score)
	{
		if(result == ChallangeManager.ChallengeResult.WIN)
		{
			competitionScore += score;
			GlobalEventManager.Broadcast(GlobalEvent.UPDATE_COMPETITION_SCORE, competitionScore);
			SPersistanceManager.Instance.Persist(PersistanceConstants.PLAYER_COMPETITION_SCORE, competitionScore);
            SGameCenterManager.Instance.SubmitScore(System.Convert.ToInt64(competitionScore + LevelEntity.TotalScore));
		}
	}

    private void ApplyData(string name, bool auto, bool connectionStatus)
    {
        // Packages are loaded on the first connection event only. Awake does not build them, so
        // this event has to arrive before handlers that read currentPackage.
        if (packages.Count == 0)
			LoadLevelsData();
		
		if(connectionStatus)
		{
			// With no stored user, or with the same user, local and social progress are merged. A
			// different user wipes the competition score and keys timer, then rebuilds progress
			// only from that user's social data.
			if (latestLoggedInSocialUserId == null || SocialGlobalData.Player.UserId == latestLoggedInSocialUserId)
			{
				SyncHigherValues();
			}else{
				competitionScore = 0;
				SPersistanceManager.Instance.DeleteKey(PersistanceConstants.PLAYER_COMPETITION_SCORE);				
				SPersistanceManager.Instance.DeleteKey(PersistanceConstants.KEYS_TIMER);				
				SyncSocialToLocal();
			}
			
			// Progress and the user id are saved only when connected. The package list is
			// broadcast in either case.
			SPersistanceManager.Instance.Persist(PersistanceConstants.LEVELS_PACKAGES, jsonData);
			
			PersistLatestLoggedInUser();
		}
		
		GlobalEventManager.Broadcast(GlobalEvent.AVAILABLE_PACKAGES, packages);
		
        Package nextPackage = GetNextPackage(currentPackage);
		// A countdown for the next package runs only when the current one is finished and a next
		// one exists. Otherwise any pending countdown and its saved target are cleared.
		if(nextPackage != null && currentPackage.IsFinished()){
				UpdateFreeKeysStatus(nextPackage);
		}else{
            
			CancelInvoke("AwardKeys");
			waitingForKeys = false;
			SPersistanceManager.Instance.DeleteKey(PersistanceConstants.KEYS_TIMER);
		}
    }

	/// <summary>
	/// Starts or resumes the free-keys countdown. On the first call the target is now plus
	/// DaysToUnlock (2 days gives two days from now). It is saved as an invariant-culture string so
	/// later sessions resume the same target.
	/// </summary>
	private void UpdateFreeKeysStatus(Package nextPackage){
		// Cancelling first makes sure only one AwardKeys call is pending.
		CancelInvoke("AwardKeys");
		
		waitingForKeys = true;
		string keys_timer = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.KEYS_TIMER, string.Empty);
		DateTime target;
		
		if(string.IsNullOrEmpty(keys_timer))
		{
			target = DateTime.Now.AddDays(nextPackage.DaysToUnlock);
			SPersistanceManager.Instance.Persist(PersistanceConstants.KEYS_TIMER, target.ToString(CultureInfo.InvariantCulture));
		}else{
			target = DateTime.Parse(keys_timer, CultureInfo.InvariantCulture);
		}
		
		if(target >= DateTime.Now)
		{
			TimeSpan remainingTime = target - DateTime.Now;
			// Fires one second after the target. A target already passed unlocks straight away.
			Invoke("AwardKeys", (float)remainingTime.TotalSeconds + 1);
		}else{
			AwardKeys();
		}
	}
	
	/// <summary>
	/// True while key-based unlocking is pending. UnlockNextPackage and ApplyData clear it, and the
	/// three unlock paths ignore their triggers when it is false.
	/// </summary>
	private bool waitingForKeys = false;
	/// <summary>
	/// Called by name through Invoke and CancelInvoke, so renaming it would break those string
	/// references.
	/// </summary>
	private void AwardKeys(){
		if(!waitingForKeys)
			return;
		
		
		UnlockNextPackage();
	}
		
    /// <summary>
    /// Throws away local progress and rebuilds it from the social player's scores. A recorded score
    /// above -1 marks the level complete with that score. socialLevelsLeft counts records not yet
    /// matched, and while it is positive, levels without a record are filled in at their one-star
    /// target and added to social data. For example, with records for levels 0 and 2, level 1 is
    /// filled in and level 3 onward stays reset.
    /// </summary>
    private void SyncSocialToLocal()
    {
		jsonData = new JSONClass();
		
		int socialLevelsLeft = SocialGlobalData.Player.LevelData.Count;

		foreach (Package package in packages)
        {
            package.Reset();
			
			bool changed = false;
			
			foreach (LevelEntity level in package.Levels)
			{
				level.Reset();
				if (SocialGlobalData.Player.LevelData.ContainsKey(level.Id))
				{
					--socialLevelsLeft;
					
					int score = SocialGlobalData.Player.LevelData[level.Id];

					if (score > -1)
                    {
                        level.Status = true;
                        level.Score = score;
                        package.ApplyLevelChanges(level);
						
						
					}
					
					changed = true;
				}else
				if(socialLevelsLeft > 0)
				{
					level.Status = true;
					level.Score = level.Target1Star;
					package.ApplyLevelChanges(level);
					
					SocialGlobalData.Player.AddLevelData(level.Id, level.Target1Star);
					changed = true;
				}
			}
			
			// Any package touched becomes unlocked and enters jsonData. The last touched one ends
			// up as currentPackage.
			if(changed){
				package.Unlocked = true;
				currentPackage = package;
				jsonData[package.Id.ToString()] = package.JsonData;
			}
		}

        // A player with no social records starts with only the first package unlocked.
        if (SocialGlobalData.Player.LevelData.Count == 0){ 
			Package firstPackage = packages[0];
			firstPackage.Unlocked = true;
			currentPackage = firstPackage; 
			jsonData[firstPackage.Id.ToString()] = firstPackage.JsonData;
		}
		

    }
	
	/// <summary>
	/// Merges the two sides level by level. A higher social score is taken locally, and a higher
	/// local score is pushed to social. A level only finished locally is pushed. Gaps before the
	/// last social record are filled at one star. Only packages marked changed are written into the
	/// freshly created jsonData.
	/// </summary>
	private void SyncHigherValues(){
		jsonData = new JSONClass();
		int socialLevelsLeft = SocialGlobalData.Player.LevelData.Count;
		foreach (Package package in packages)
        {
			bool changed = false;
			
			foreach (LevelEntity level in package.Levels)
			{
				if (SocialGlobalData.Player.LevelData.ContainsKey(level.Id))
				{
					--socialLevelsLeft;
					int score = SocialGlobalData.Player.LevelData[level.Id];

					if (score > level.Score)
                    {
                        level.Status = true;
                        level.Score = score;
                        package.ApplyLevelChanges(level);
						
						
					}else
					if(score < level.Score)
					{
						GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.SYNC_LEVEL_TO_SOCIAL, level);
						SocialGlobalData.Player.AddLevelData(level.Id, level.Score);
					}
					
					// Equal scores change nothing, but the package is still marked changed and so
					// unlocked.
					changed = true;
				}else
				if(level.IsLevelFinished()){
					GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.SYNC_LEVEL_TO_SOCIAL, level);
					SocialGlobalData.Player.AddLevelData(level.Id, level.Score);
					changed = true;
				}else
				if(socialLevelsLeft > 0){
					level.Status = true;
					level.Score = level.Target1Star;
					package.ApplyLevelChanges(level);
					
					SocialGlobalData.Player.AddLevelData(level.Id, level.Target1Star);
					changed = true;
				}else
				if(package.Unlocked && package.IsFirstLevel(level))
				{
					GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.SYNC_LEVEL_TO_SOCIAL, level);
				}
				
			}
			
			if(changed){
				package.Unlocked = true;
				currentPackage = package;
				jsonData[package.Id.ToString()] = package.JsonData;
			}
		}
		

        

	}
	
	private void OnDestroy(){
		// Resets the static counter on LevelEntity when this manager is destroyed.
		LevelEntity.ID_COUNTER = 0; 
		
		// Each removal must match an Awake registration with the same type arguments, or the
		// handler stays subscribed.
		GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, OnLevelFinished);
        GlobalEventManager.RemoveListener<LevelEntity>(GlobalEvent.REQUEST_START_LEVEL, OnRequestStartLevel);
        GlobalEventManager.RemoveListener<LevelEntity>(GlobalEvent.REQUEST_START_NEXT_LEVEL, OnRequestStartNextLevel);
        GlobalEventManager.RemoveListener<Package>(GlobalEvent.REQUEST_UNLOCK_PACKAGE, OnRequestUnlockPackage);
		GlobalEventManager.RemoveListener<LevelEntity, List<PowerUp.PowerUpTypes>, bool>(GlobalEvent.LOAD_LEVEL, OnLoadLevel);
		GlobalEventManager.RemoveListener<int, DateTime?>(GlobalEvent.LIVES_UPDATED, OnLivesUpdated);

		GlobalEventManager.RemoveListener(GlobalEvent.KEYS_PURCHASED, OnKeysPurchased);
		
		GlobalEventManager.RemoveListener<string, string>(GlobalEvent.SOCIAL_KEY_GIFT, OnSocialKeyGift);
		GlobalEventManager.RemoveListener<Package>(GlobalEvent.UI_REQUEST_UNLOCK_NEXT_PACKAGE, BroadcastNextPackage);

		
		GlobalEventManager.RemoveListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, ApplyData);

        GlobalEventManager.RemoveListener<int, GetLevelFromIdCallback>(GlobalEvent.QUERY_LEVEL_FROM_ID, GetLevelFromId);

        GlobalEventManager.RemoveListener<float>(GlobalEvent.COMPETITION_SCORE_RECIEVED, UpdateCompetitionScore);

		GlobalEventManager.RemoveListener<ChallangeManager.ChallengeResult, int>(GlobalEvent.RTG_CHALLANGE_OVER, OnChallangeOver);
	}
	
	/// <summary>
	/// Package i is unlocked only if every earlier package is unlocked and finished, and package i
	/// is either saved as unlocked or needs no keys. For example, if package 0 is finished and
	/// package 1 needs keys and was never unlocked, packages 1 onward stay locked and package 0
	/// remains current.
	/// </summary>
	private void LoadLevelsData(){ 
		jsonData = SPersistanceManager.Instance.GetPersistedJSONValue(PersistanceConstants.LEVELS_PACKAGES, new JSONClass());
		
		string packagesFileContent = FileReader.ReadFile(PACKAGES_METADATA_FILE_NAME);
        JSONArray packages_md = JSONNode.Parse(packagesFileContent).AsArray;

		string levelsFileContent = FileReader.ReadFile(LEVELS_METADATA_FILE_NAME);
        JSONArray levels_md = JSONNode.Parse(levelsFileContent).AsArray;

        bool unlocked = true;

        foreach (JSONNode package_md in packages_md.Children)
        {
			Package package = new Package(package_md, levels_md);
			package.Update(jsonData[package.Id.ToString()]);

            unlocked = unlocked && (package.Unlocked || !package.NeedsKeys());
            if (unlocked)
            {
                currentPackage = package;
				jsonData[package.Id.ToString()] = package.JsonData;
            }

           package.Unlocked = unlocked;

            packages.Add(package);

            // After the first unfinished package, every later one is locked.
            unlocked = unlocked && package.IsFinished();
        }
	}

    private void OnLevelFinished(LevelEntity level, LevelStatus levelStatus)
    {
		// Challenge levels do not touch package progress.
		if(levelStatus.ChallangeLevel)
			return;
		
        // Package ids are used as indexes into packages, so ids must match list order.
        Package package = packages[level.PackageId];
        package.ApplyLevelChanges(level);
		SPersistanceManager.Instance.Persist(PersistanceConstants.LEVELS_PACKAGES, jsonData);

        // Finishing the last level of a finished package moves on to the next one, but only when
        // it lies beyond the current package. A package that needs keys starts the countdown, and
        // one that does not is unlocked at once.
        if (package.IsLastLevel(level) && package.IsFinished())
        {
            Package nextPackage = GetNextPackage(package);
            if (nextPackage != null && nextPackage.Id > currentPackage.Id)
            {
                if (nextPackage.NeedsKeys())
                {
                    UpdateFreeKeysStatus(nextPackage);
                }
                else
                {
                    currentPackage = nextPackage;
					jsonData[currentPackage.Id.ToString()] = currentPackage.JsonData;
                    currentPackage.Unlocked = true;
                }
            }
        }
		// The combined score is submitted only when the finished status is true.
		if(levelStatus.Status)
            SGameCenterManager.Instance.SubmitScore(System.Convert.ToInt64( competitionScore + LevelEntity.TotalScore));

        SNotificationManager.RequestNotificationsPerm();
    }

    private void OnRequestStartLevel(LevelEntity level)
    {
        // Levels in packages after the current one are refused. StartLevel still checks the level
        // itself.
        if (level.PackageId <= currentPackage.Id)
        {
            Package package = packages[level.PackageId];
            StartLevel(level, package);
        }
        else
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_ERROR_MESSAGE, "You cannot play the level that you have chosen");

        }
    }

    private void OnRequestStartNextLevel(LevelEntity level)
    {
        if (level.PackageId <= currentPackage.Id)
        {
            Package package = packages[level.PackageId];


            // At the end of a package this moves to the first level of the next one. A locked next
            // package that needs keys shows the key options instead.
            LevelEntity nextLevel = package.GetNextLevel(level);
            if (nextLevel == null)
            {
                package = GetNextPackage(package);
                if (package == null)
                {
                    GlobalEventManager.Broadcast(GlobalEvent.SHOW_ERROR_MESSAGE, "Sorry, there are no more levels to play. Stay tuned");

                }
                else
                {
                    if (!package.Unlocked && package.NeedsKeys())
                    {
                        SendNeedKeysEvent();
                    }
                    else
                    {
                        // Playing into a package with no key requirement makes it current and
                        // unlocked.
                        if (package.Id > currentPackage.Id)
                        {
                            currentPackage = package;
                            currentPackage.Unlocked = true;
                        }

                        nextLevel = package.Levels[0];
                        StartLevel(nextLevel, package);
                    }
                }
            }
            else
            {
                StartLevel(nextLevel, package);
            }
        }
        else
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_ERROR_MESSAGE, "You cannot play the level that you have chosen");
        }
    }

    private void OnRequestUnlockPackage(Package package)
    {
        if (package == null || package.Levels.Count == 0)
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_ERROR_MESSAGE, "Sorry, there are no more levels to play. Stay tuned");

        }
        else if (package.Id == currentPackage.Id + 1)
        {
			if (currentPackage.IsFinished())
			{
				SendNeedKeysEvent();
			}
			else
			{
				GlobalEventManager.Broadcast(GlobalEvent.SHOW_ERROR_MESSAGE, "You cannot play any level in this package");
			}
		}
        else
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_ERROR_MESSAGE, "You cannot play any level in this package");
        }
    }

    /// <summary>
    /// Checks the package's own rule for the level first, then the lives gate.
    /// </summary>
    private void StartLevel(LevelEntity level, Package package)
    {
        if (package.CanPlayLevel(level.Id))
        {
            if (hasLives)
            {
                //request start level...
                GlobalEventManager.Broadcast(GlobalEvent.START_LEVEL, level);
                
            }
            else
            {
                GlobalEventManager.Broadcast(GlobalEvent.NEED_LIVES);
            }
        }
        else
        {
            GlobalEventManager.Broadcast(GlobalEvent.SHOW_ERROR_MESSAGE, "You cannot play the level that you have chosen");
        }
    }

    /// <summary>
    /// Returns null past the last package or when the next one has no levels.
    /// </summary>
    private Package GetNextPackage(Package package)
    {
        if (package.Id + 1 >= this.packages.Count)
            return null;

        Package nextPackage = packages[package.Id + 1];
        if (nextPackage.Levels.Count == 0)
            return null;
        return nextPackage;
    }

    /// <summary>
    /// Unlike GetNextPackage, this broadcasts the next package even when it has no levels.
    /// </summary>
    private void BroadcastNextPackage(Package package)
    {
        if (package.Id + 1 >= this.packages.Count)
			return;
		
		GlobalEventManager.Broadcast(GlobalEvent.UI_UNLOCK_NEXT_PACKAGE,  packages[package.Id + 1]);
    }


    /// <summary>
    /// Hands the level, package, power-ups and challenge flag to the level scene through
    /// LevelGameObject's static fields before the load starts.
    /// </summary>
    private void OnLoadLevel(LevelEntity level, List<PowerUp.PowerUpTypes> powerUps, bool challangeLevel)
    {
        LevelGameObject.Level = level;
        LevelGameObject.LevelsPackage = packages[level.PackageId];
        LevelGameObject.PowerUps = powerUps;
		LevelGameObject.ChallangeLevel = challangeLevel;
		
        GlobalEventManager.Broadcast(GlobalEvent.ASYNC_LOAD_LEVEL, level.Id, challangeLevel);
    }
	
	private void OnLivesUpdated(int count, DateTime? time){
		hasLives = count > 0;
	}

	
	

	/// <summary>
	/// A purchase counts only while an unlock is pending.
	/// </summary>
	private void OnKeysPurchased(){
		if(!waitingForKeys)
			return;
		
		UnlockNextPackage();
	}

	/// <summary>
	/// Friend ids are kept as a semicolon-separated list. A gift that arrives when the list already
	/// holds MAX_KEYS - 1 ids unlocks the package instead of being stored. For example, with
	/// MAX_KEYS 3, the gifts store "a" and then "a;b", and the third gift unlocks. Repeated friend
	/// ids are appended again.
	/// </summary>
	private void OnSocialKeyGift(string requestId, string friendId)
	{
		if(!waitingForKeys)
			return;
		string ids = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.SOCIAL_KEYS_IDS, string.Empty);
		if(string.IsNullOrEmpty(ids))
		{
			SPersistanceManager.Instance.Persist(PersistanceConstants.SOCIAL_KEYS_IDS, friendId);
		}else{
			string[] split = ids.Split(';');
			if(split.Length >= GameProperties.MAX_KEYS - 1) {
				UnlockNextPackage();
			} else {
				ids += ';' + friendId;
				SPersistanceManager.Instance.Persist(PersistanceConstants.SOCIAL_KEYS_IDS, ids);
			}
		}
	}

	/// <summary>
	/// Clears every piece of key state (flag, timer, pending invoke, gift list) before advancing,
	/// so no other path can unlock a second package.
	/// </summary>
	private void UnlockNextPackage(){
		waitingForKeys = false;
		SPersistanceManager.Instance.DeleteKey(PersistanceConstants.KEYS_TIMER);
		CancelInvoke("AwardKeys");
		SPersistanceManager.Instance.DeleteKey(PersistanceConstants.SOCIAL_KEYS_IDS);
		
		Package next = GetNextPackage(currentPackage);
		if(next != null){
			currentPackage = next;
			jsonData[currentPackage.Id.ToString()] = currentPackage.JsonData;
			SPersistanceManager.Instance.Persist(PersistanceConstants.LEVELS_PACKAGES, jsonData);
			currentPackage.Unlocked = true;
			GlobalEventManager.Broadcast<Package>(GlobalEvent.PACKAGE_UNLOCKED, currentPackage);
		}
	}

	private void SendNeedKeysEvent(){
		List<string> socialKeysIDs;
		string idsString = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.SOCIAL_KEYS_IDS, string.Empty);
		// The UI gets an empty list when no gifts are stored yet.
		if(string.IsNullOrEmpty(idsString)) {
			socialKeysIDs = new List<string>();
		} else {
			socialKeysIDs = new List<string>(idsString.Split(';'));
		}
		
		GlobalEventManager.Broadcast<List<string>>(GlobalEvent.NEED_KEYS, socialKeysIDs);
		
	}

	private void PersistLatestLoggedInUser(){
		latestLoggedInSocialUserId = SocialGlobalData.Player.UserId;
		SPersistanceManager.Instance.Persist(PersistanceConstants.LATEST_LOGGED_IN_USER_SOCIAL_ID, latestLoggedInSocialUserId);
	}
	
	private string GetLatestLoggedInUserID(){
		latestLoggedInSocialUserId = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.LATEST_LOGGED_IN_USER_SOCIAL_ID, null);
		
		return latestLoggedInSocialUserId;
	}
	
	/// <summary>
	/// Searches packages in order and takes the first match. The callback runs synchronously, with
	/// null when nothing matches.
	/// </summary>
	private void GetLevelFromId(int levelId, GetLevelFromIdCallback callback)
    {
        LevelEntity level = null;

        for (int i = 0; i < this.packages.Count; i++)
        {
            Package package = packages[i];
            LevelEntity l = package.GetLevelFromId(levelId);
            if (l != null)
            {
                level = l;
                break;
            }
        }

        callback(level);
    }

	private void OnApplicationPause(bool paused)
	{
		// When the app is paused while a countdown is running, a local notification is scheduled
		// for the remaining whole seconds until the saved target.
		if(paused && waitingForKeys)
		{
			string keys_timer = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.KEYS_TIMER, string.Empty);
			if(!string.IsNullOrEmpty(keys_timer))
			{
				DateTime target = DateTime.Parse(keys_timer, CultureInfo.InvariantCulture);
				TimeSpan remainingTime = target - DateTime.Now;
				SNotificationManager.SetNotification(GameProperties.PACKAGE_UNLOCKED_TITLE, GameProperties.PACKAGE_UNLOCKED_REMINDER, (int)remainingTime.TotalSeconds);
			}
			
		}
	}
}
