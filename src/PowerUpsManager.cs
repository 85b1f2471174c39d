using UnityEngine;

/// <summary>
/// Handles PowerUps for both STARTGAME and INGAME
/// 
/// Features:
/// 1- Init powerUp counts
/// 2- Update counts uppon item purchasing
/// 3- Persist count when the game start
/// </summary>
public class PowerUpsManager : MonoBehaviour {
	/// <summary>
	/// Register events for when item is purchased
    /// power up used
	/// </summary>
    private void Awake()
    {        
        GlobalEventManager.AddListener<string>(GlobalEvent.ITEM_PURCHASED, PowerUpPurchased);
        GlobalEventManager.AddListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, PowerUpUsed);
        
        GlobalEventManager.AddListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, GetPrize);

        LoadPowerUps();
    }

    /// <summary>
    /// Unregister all previously registered events
    /// </summary>
	void OnDestroy()
	{
        GlobalEventManager.RemoveListener<string>(GlobalEvent.ITEM_PURCHASED, PowerUpPurchased);
        GlobalEventManager.RemoveListener<PowerUp.PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, PowerUpUsed);
        GlobalEventManager.RemoveListener<PrizesEnum>(GlobalEvent.COLLECT_SPIN_PRIZE, GetPrize);
    }

    void GetPrize(PrizesEnum prize)
    {
        string id = PowerUp.GetID(prize);
        if (id != null)
        {
            UpdateCountValue(id, 1);
        }        
    }
	
	/// <summary>
	/// Loads power up counts from persistance
	/// and broadcasts them
	/// </summary>
	void LoadPowerUps() {
        // Get list of all powerUps and broadcast their values
        // This might be useful when adding new powerUps (default values are used)
        PowerUp.PowerUpTypes[] values = (PowerUp.PowerUpTypes[])System.Enum.GetValues(typeof(PowerUp.PowerUpTypes));

        foreach(PowerUp.PowerUpTypes value in values)
        {
            string id = PowerUp.GetID(value);            
            int state = SPersistanceManager.Instance.GetPersistedIntValue(id, GameProperties.INITIAL_POWERUPS_COUNT);
            GlobalEventManager.Broadcast<string, int>(GlobalEvent.POWERUP_COUNT_CHANGED, id, state);
        }
	}
	
    /// <summary>
    /// Reward powerUp just purchased
    /// </summary>
    /// <param name="itemId">Product id</param>
	void PowerUpPurchased(string itemId) {
        // Does It start with PU
		if(itemId.StartsWith("PU_")) {
			// Persist new value
            UpdateCountValue(itemId, GameProperties.POWERUP_PACK_SIZE);     
		}								
	}

    void PowerUpUsed(PowerUp.PowerUpTypes type, string id, bool free)
    {
        if (!free)
        {
            UpdateCountValue(id, -1);
        }
    }

    void UpdateCountValue(string id, int by)
    {
        int val =  SPersistanceManager.Instance.GetPersistedIntValue(id, GameProperties.INITIAL_POWERUPS_COUNT);
        val += by;
        SPersistanceManager.Instance.Persist(id, val);
        GlobalEventManager.Broadcast<string, int>(GlobalEvent.POWERUP_COUNT_CHANGED, id, val);
    }
}
