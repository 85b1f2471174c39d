/*
 * Sends gameplay, purchase, social and challenge events to Amplitude analytics. Awake initializes
 * the Amplitude instance and then subscribes one handler per GlobalEventManager event; OnDestroy
 * removes the same handlers with the same type arguments. Each handler turns its event into an
 * Amplitude event name, sometimes with a property dictionary, a revenue record or user properties,
 * through the small LogEvent, LogRevenue and SetUserProperties wrappers at the bottom. Event names
 * are the GlobalEvent value's ToString() text, except for a few literal names such as
 * SOCIAL_NETWORK_DISCONNECTED, CLOSE_GAME and OPEN_GAME.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;
public class KPIManager : MonoBehaviour 
{
    public KPIManager()
    {
    }

    void Awake()
    {
        // Initialization comes before every subscription, so no handler below can log to an
        // instance that has not been initialized.
        Amplitude.Instance.init(GameProperties.KPI_API_KEY);

        // The generic type arguments must match those used when the event is raised and those in
        // the matching RemoveListener call in OnDestroy.
        GlobalEventManager.AddListener<string>(GlobalEvent.ITEM_PURCHASED, OnItemsPurchased);
        GlobalEventManager.AddListener(GlobalEvent.KEYS_PURCHASED, OnKeysPurchased);
        GlobalEventManager.AddListener(GlobalEvent.LIVES_PURCHASED, OnLivesPurchased);
        GlobalEventManager.AddListener(GlobalEvent.SPINS_PURCHASED, OnSpinsPurchased);
        GlobalEventManager.AddListener<bool>(GlobalEvent.REMOVEADS_PURCHASED, OnRemoveAdsPurchased);

        GlobalEventManager.AddListener<LevelEntity, List<PowerUp.PowerUpTypes>,bool>(GlobalEvent.LOAD_LEVEL, OnLoadLevel);
        GlobalEventManager.AddListener<LevelEntity,LevelStatus>(GlobalEvent.LEVEL_FINISHED, OnLevelFinished);

        GlobalEventManager.AddListener(GlobalEvent.OPEN_SOCIAL_POPUP, OnOpenSocialPopup);
        GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialNetworkConnected);

        GlobalEventManager.AddListener<string,string>(GlobalEvent.SOCIAL_LIFE_GIFT, OnSocialLifeGift);
        GlobalEventManager.AddListener<string, string>(GlobalEvent.SOCIAL_KEY_GIFT, OnSocialKeyGift);

        GlobalEventManager.AddListener<string>(GlobalEvent.RTG_CHALLANGE_REJECTED, OnChallangeRejected);
        GlobalEventManager.AddListener<string>(GlobalEvent.RTG_CHALLANGE_ACCEPTED, OnChallangeAccepted);
        GlobalEventManager.AddListener<string>(GlobalEvent.RTG_CHALLANGE_REQUESTED, OnChallangeRequested);
        GlobalEventManager.AddListener<ChallangeManager.ChallengeResult,int>(GlobalEvent.RTG_CHALLANGE_OVER, OnChallangeOver);
    }

    /// <summary>
    /// Each line mirrors a subscription in Awake with the same event, type arguments and method. A
    /// mismatch would leave a handler registered on GlobalEventManager after this component is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        GlobalEventManager.RemoveListener<string>(GlobalEvent.ITEM_PURCHASED, OnItemsPurchased);
        GlobalEventManager.RemoveListener(GlobalEvent.KEYS_PURCHASED, OnKeysPurchased);
        GlobalEventManager.RemoveListener(GlobalEvent.LIVES_PURCHASED, OnLivesPurchased);
        GlobalEventManager.RemoveListener(GlobalEvent.SPINS_PURCHASED, OnSpinsPurchased);
        GlobalEventManager.RemoveListener<bool>(GlobalEvent.REMOVEADS_PURCHASED, OnRemoveAdsPurchased);

        GlobalEventManager.RemoveListener<LevelEntity,List<PowerUp.PowerUpTypes>,bool>(GlobalEvent.LOAD_LEVEL, OnLoadLevel);
        GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, OnLevelFinished);

        GlobalEventManager.RemoveListener(GlobalEvent.OPEN_SOCIAL_POPUP, OnOpenSocialPopup);
        GlobalEventManager.RemoveListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialNetworkConnected);      

        GlobalEventManager.RemoveListener<string,string>(GlobalEvent.SOCIAL_LIFE_GIFT, OnSocialLifeGift);
        GlobalEventManager.RemoveListener<string, string>(GlobalEvent.SOCIAL_KEY_GIFT, OnSocialKeyGift);

        GlobalEventManager.RemoveListener<string>(GlobalEvent.RTG_CHALLANGE_REJECTED, OnChallangeRejected);
        GlobalEventManager.RemoveListener<string>(GlobalEvent.RTG_CHALLANGE_ACCEPTED, OnChallangeAccepted);
        GlobalEventManager.RemoveListener<string>(GlobalEvent.RTG_CHALLANGE_REQUESTED, OnChallangeRequested);
        GlobalEventManager.RemoveListener<ChallangeManager.ChallengeResult,int>(GlobalEvent.RTG_CHALLANGE_OVER, OnChallangeOver);
    }

    /// <summary>
    /// The three request-style challenge handlers ignore their text argument and log only the event
    /// name.
    /// </summary>
    void OnChallangeRejected(string text)
    {
        LogEvent(GlobalEvent.RTG_CHALLANGE_REJECTED);
    }

    void OnChallangeAccepted(string text)
    {
        LogEvent(GlobalEvent.RTG_CHALLANGE_ACCEPTED);
    }

    void OnChallangeRequested(string text)
    {
        LogEvent(GlobalEvent.RTG_CHALLANGE_REQUESTED);
    }

    void OnChallangeOver(ChallangeManager.ChallengeResult result, int scoreValue)
    {
        Dictionary<string,object> property = new Dictionary<string, object>();
        // Keys are the literal property names recorded in Amplitude, so changing their spelling
        // changes what is reported. The score is converted to a string, so it is recorded as text,
        // not as a number.
        property.Add("Stauts", result.ToString());
        property.Add("ChallangeScore", scoreValue.ToString());
        LogEvent(GlobalEvent.RTG_CHALLANGE_OVER, property);
    }


    void OnItemsPurchased(string itemId)
    {
        Dictionary<string,object> property = new Dictionary<string, object>();
        property.Add("Item ID", itemId);
        LogEvent(GlobalEvent.ITEM_PURCHASED, property);
        // Revenue is logged under the item id with the fixed quantity and price set in LogRevenue.
        LogRevenue(itemId);
    }

    void OnKeysPurchased()
    {
        LogEvent(GlobalEvent.KEYS_PURCHASED);
        LogRevenue("KeysPurchased");
    }

    void OnLivesPurchased()
    {
        LogEvent(GlobalEvent.LIVES_PURCHASED);
        LogRevenue("LivesPurchased");
    }

    void OnSpinsPurchased()
    {
        LogEvent(GlobalEvent.SPINS_PURCHASED);
        LogRevenue("SpinsPurchased");
    }

    void OnRemoveAdsPurchased(bool isNew)
    {
        // A false isNew records nothing: no event and no revenue.
        if(isNew)
        {
            LogEvent(GlobalEvent.REMOVEADS_PURCHASED);
            LogRevenue("RemoveAdsPurchased");
        }
    }

    void OnLoadLevel(LevelEntity level, List<PowerUp.PowerUpTypes> powerUps, bool challangeLevel)
    {
        Dictionary<string,object> property = new Dictionary<string, object>();
        property.Add("Level ID", level.Id);
        // Power-up names are joined with commas. For example, a list holding two types A and B
        // becomes "A,B", and an empty list becomes an empty string.
        property.Add("Power Ups", string.Join(",", powerUps.ConvertAll(p => p.ToString()).ToArray()));
        LogEvent(GlobalEvent.LOAD_LEVEL, property);
    }

    void OnLevelFinished(LevelEntity level, LevelStatus levelStatus)
    {
        // Challenge levels are excluded, so they produce no LEVEL_FINISHED event at all.
        if(levelStatus.ChallangeLevel)
            return;
        int stars = level.GetStarsFromScore(levelStatus.Score);
        Dictionary<string, object> property = new Dictionary<string, object>
        {
            {"Level ID", level.Id},
            {"Status", levelStatus.Status},
            {"Score", levelStatus.Score},
            {"Stars", stars}
        };
        // The indexer adds the key. A successful level records the remaining hits, while a failed
        // one records the fail reason instead.
        if(levelStatus.Status)
            property["Hits"] = levelStatus.RemainingHits; 
        else
            property["FailReason"] = levelStatus.FailReason; 
        LogEvent(GlobalEvent.LEVEL_FINISHED, property);
    }

    void OnOpenSocialPopup()
    {
        LogEvent(GlobalEvent.OPEN_SOCIAL_POPUP);
    }    

    void OnSocialNetworkConnected(string networkName, bool isManual, bool connectionStatus)
    {
        // User properties are sent on every successful connection, whether manual or not. Only
        // manual connections log an event: manual and connected gives SOCIAL_NETWORK_CONNECTED,
        // manual and not connected gives SOCIAL_NETWORK_DISCONNECTED, and a non-manual call logs
        // nothing.
        if(connectionStatus)
        {
            Dictionary<string,object> userProperty = new Dictionary<string, object>
            {
                {"Network", networkName},
                {"Id", SocialGlobalData.Player.UserId},
                {"Name", SocialGlobalData.Player.Name},
                {"Email", SocialGlobalData.Player.Email}
            };
            SetUserProperties(userProperty);
        }
        if(isManual && connectionStatus)
        {
            LogEvent(GlobalEvent.SOCIAL_NETWORK_CONNECTED);
        }
        else if(isManual)
        {
            LogEvent("SOCIAL_NETWORK_DISCONNECTED");
        }
    }

    void OnSocialLifeGift(string requestId, string fromId)
    {
        LogEvent(GlobalEvent.SOCIAL_LIFE_GIFT);
    }

    void OnSocialKeyGift(string requestId, string fromId)
    {
        LogEvent(GlobalEvent.SOCIAL_KEY_GIFT);
    }

    /// <summary>
    /// The string and GlobalEvent overloads both end in a plain event name. For a string,
    /// ToString() returns the same text.
    /// </summary>
    void LogEvent(string evt)
    {
        Amplitude.Instance.logEvent(evt.ToString());
    }

    void LogEvent(GlobalEvent evt)
    {
        Amplitude.Instance.logEvent(evt.ToString());
    }

    void LogEvent(string evt, IDictionary<string, object> properties)
    {
        Amplitude.Instance.logEvent(evt, properties);
    }

    void LogEvent(GlobalEvent evt, IDictionary<string, object> properties)
    {
        Amplitude.Instance.logEvent(evt.ToString(), properties);
    }

    void LogRevenue(string productId)
    {
        // Every purchase is reported with quantity 1 and price 0.99, whatever the product id is.
        Amplitude.Instance.logRevenue(productId, 1, 0.99);
    }

    void SetUserProperties(IDictionary<string, object> properties)
    {
        Amplitude.Instance.setUserProperties(properties);
    }

    /// <summary>
    /// Unity calls this with true when the application is paused and with false when it resumes,
    /// giving a CLOSE_GAME or OPEN_GAME event for each change.
    /// </summary>
    void  OnApplicationPause (bool paused)
    {           
        if(paused)
        {
            LogEvent("CLOSE_GAME");
        }
        else 
        {
            LogEvent("OPEN_GAME");
        }
    }
}
