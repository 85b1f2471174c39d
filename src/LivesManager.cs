using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Permanate storage of lifes number
/// Award lives periodically
/// </summary>
public class LivesManager : MonoBehaviour
{

    private int livesCount;

    void Awake()
    {
        GlobalEventManager.AddListener(GlobalEvent.LIVES_PURCHASED, LivesPurchased);
        GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_STARTED, LevelStarted);
        GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, LevelFinished);
        GlobalEventManager.AddListener<string, string>(GlobalEvent.SOCIAL_LIFE_GIFT, SocialLifeGifted);

        GlobalEventManager.AddListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, HandlePrizeRecieved);


        livesCount = SPersistanceManager.Instance.GetPersistedIntValue(PersistanceConstants.LIVES_NUMBER_KEY, GameProperties.MAX_LIVES);
        AwardLives();
    }

    void HandlePrizeRecieved(PrizesEnum prizeItem)
    {
        if (prizeItem == PrizesEnum.EXTRA_LIVES)
        {
            UpdateLivesCount(livesCount + 1);
        }
    }

    void LevelStarted(LevelEntity level, LevelStatus levelStatusBean)
    {
        if (!levelStatusBean.ChallangeLevel)
        {
            UpdateLivesCount(livesCount - 1);
        }
    }

    void LevelFinished(LevelEntity level, LevelStatus levelStatus)
    {
        if (levelStatus.Status )
        {
            // Update lives only for normal pack
            if (!levelStatus.ChallangeLevel)
            {
                UpdateLivesCount(livesCount + 1);
            }
        }
    }

    // Open for Social
    void SocialLifeGifted(String requestId, string fromId)
    {
        UpdateLivesCount(livesCount + 1);
    }

    //<summary>
    //Update lives count
    //Save new count to peristance
    //Handle lives timer
    //</summary>
    void UpdateLivesCount(int count)
    {        
        // Cancel old timer
        // will reschedule if new count is not full
        CancelInvoke("AwardLives");
        
        if(count >= GameProperties.MAX_LIVES)
        {
            SPersistanceManager.Instance.DeleteKey(PersistanceConstants.LIVES_TIMER);
            // Set to max no reason to go beyond that
            livesCount = GameProperties.MAX_LIVES;
        }else
        {
            // If lives number was full and new count is not so set the timer
            if(livesCount == GameProperties.MAX_LIVES && count < livesCount){
                DateTime timerFinish = DateTime.Now.AddSeconds(GameProperties.LIVES_UPDATE_TIME);
                SPersistanceManager.Instance.Persist(PersistanceConstants.LIVES_TIMER, timerFinish.ToString(CultureInfo.InvariantCulture));
            }
            livesCount = Math.Max(count,0);
        }
        
        DateTime? livesTime = GetNextAwardTime();        

        SPersistanceManager.Instance.Persist(PersistanceConstants.LIVES_NUMBER_KEY, livesCount);
        GlobalEventManager.Broadcast<int,DateTime?>(GlobalEvent.LIVES_UPDATED, livesCount, livesTime);        

        // Reschedule the timer in case life not full
        // This case the AwardLivesMethod will reschedule again
        if (livesTime != null)
        {
            TimeSpan timeSpan = (TimeSpan)(livesTime - DateTime.Now);
            Invoke("AwardLives", (float)timeSpan.TotalSeconds + 0.2f);
        }
    }

    // Check for life awarded and add accordingly        
    void AwardLives()
    {
        int newLivesToAward = 0;

        string lastAwardTimeStamp = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.LIVES_TIMER, string.Empty);
        // If there is last award time stamp check how much live we gain since last time we checked this method
        if (!string.IsNullOrEmpty(lastAwardTimeStamp))
        {
            DateTime now = DateTime.Now;
            DateTime lastAwardTime = DateTime.Parse(lastAwardTimeStamp, CultureInfo.InvariantCulture);

            while (now >= lastAwardTime)
            {
                newLivesToAward++;
                lastAwardTime = lastAwardTime.AddSeconds(GameProperties.LIVES_UPDATE_TIME);
            }

            // There is new live to award, update last choosen time
            if (newLivesToAward > 0)
            {
                SPersistanceManager.Instance.Persist(PersistanceConstants.LIVES_TIMER, lastAwardTime.ToString(CultureInfo.InvariantCulture));
            }
        }

        // Updates lives go the timer to the next choosen time in addition to persisting the new lives count
        UpdateLivesCount(livesCount + newLivesToAward);
    }

    // Calculate the time to add next live
    DateTime? GetNextAwardTime()
    {
        // return null if already max
        if (livesCount >= GameProperties.MAX_LIVES)
        {
            return null;
        }
        else
        {
            // Get the last livesAwardTime
            string lastAwardTimeStamp = SPersistanceManager.Instance.GetPersistedStringValue(PersistanceConstants.LIVES_TIMER, string.Empty);
            if (string.IsNullOrEmpty(lastAwardTimeStamp))
            {
                return null;
            }
            else
            {
                return DateTime.Parse(lastAwardTimeStamp, CultureInfo.InvariantCulture);
            }
        }
    }    

    void LivesPurchased()
    {
        UpdateLivesCount(GameProperties.MAX_LIVES);
    }

    void OnDestroy()
    {
        GlobalEventManager.RemoveListener(GlobalEvent.LIVES_PURCHASED, LivesPurchased);
        GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_STARTED, LevelStarted);
        GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, LevelFinished);
        GlobalEventManager.RemoveListener<string, string>(GlobalEvent.SOCIAL_LIFE_GIFT, SocialLifeGifted);

        GlobalEventManager.RemoveListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, HandlePrizeRecieved);
    }

    void OnApplicationPause(bool paused)
    {
        // Schedule notification for full lives in case the game will go to pasue
        if(paused){
            // Cancel any scheduled awards
            CancelInvoke("AwardLives");
            
            int livesToAward = GameProperties.MAX_LIVES - livesCount - 1;
            // Life is not full
            if (livesToAward >= 0)
            {
                DateTime? nextTimer = GetNextAwardTime();
                if (nextTimer != null)
                {
                    TimeSpan? spanToNextAward = (nextTimer - DateTime.Now);
                    int notificationTime = livesToAward * GameProperties.LIVES_UPDATE_TIME + (int)((TimeSpan)spanToNextAward).TotalSeconds;
                    // Set notification for lives full                   
                    SNotificationManager.SetNotification(GameProperties.LIVES_FULL_TITLE, GameProperties.LIVES_FULL_REMINDER, notificationTime);
                }
            }
        }else
        {

            // Load count from pesistance (in case it has been changed from the notification bar)
            livesCount = SPersistanceManager.Instance.GetPersistedIntValue(PersistanceConstants.LIVES_NUMBER_KEY, GameProperties.MAX_LIVES);
            // set lives according to current time (as app may been resumed then keep the timer up
            AwardLives();
        }
    }
}
