/*
 * Drives one power-up button. Awake maps the inspector's PowerUpType to a product ID, and the
 * button then listens for count and status broadcasts filtered to that ID or type. A click with no
 * stock and no free flag starts a purchase through SPurchaseManager. Otherwise the click
 * broadcasts UI_POWER_UP_CLICKED with the type, ID and free flag for other listeners to act on.
 * The static GetID overloads map both power-up types and spin prizes onto the same six
 * GameProperties IDs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUp : MonoBehaviour
{
    public enum PowerUpTypes
    {
        IP1,
        IP2,
        IP3,
        SP1,
        SP2,
        SP3
    }

    public PowerUpTypes PowerUpType;
        
    private Image textContainer;
    private Text countText;
    public string ID { get; private set; }
    Button button;
    int count = 0;
    /// <summary>
    /// Set by status broadcasts; while true, clicks never purchase and the counter badge is hidden.
    /// </summary>
    bool free = false;

	// Use this for initialization
	void Awake () {
        count = 0;
        // ID must be set here before any POWERUP_COUNT_CHANGED arrives, since UpdatePowerUpCount
        // drops messages whose ID differs.
        ID = GetID(PowerUpType);
        textContainer = transform.FindChild("Counter").GetComponent<Image>(); 
        countText = textContainer.transform.FindChild("Text").GetComponent<Text>();        
        button = GetComponent<Button>();

        GlobalEventManager.AddListener<string, int>(GlobalEvent.POWERUP_COUNT_CHANGED, UpdatePowerUpCount);
        GlobalEventManager.AddListener<PowerUpTypes, bool, bool>(GlobalEvent.POWERUP_CHANGE_STATUS, UpdatePowerUpStatus);
    }

    void OnDestroy()
    {
        GlobalEventManager.RemoveListener<string, int>(GlobalEvent.POWERUP_COUNT_CHANGED, UpdatePowerUpCount);
        GlobalEventManager.RemoveListener<PowerUpTypes, bool, bool>(GlobalEvent.POWERUP_CHANGE_STATUS, UpdatePowerUpStatus);
    }

    void UpdatePowerUpCount(string powerUpId, int count)
    {
        if (powerUpId != ID) return;

        this.count = count;
        // A count of zero or less shows "+" instead of a number, matching OnClick, which buys in
        // that same case.
        if(count > 0)
        {
            countText.text = count.ToString();
        }
        else
        {
            countText.text = "+";
        }
    }

    void UpdatePowerUpStatus(PowerUpTypes type, bool status, bool free)    
    {
        if (PowerUpType == type)
        {
            button.interactable = status;
            this.free = free;
            // The badge takes the button's normal or disabled tint so it matches the button's
            // interactable state.
            textContainer.color = status ? button.colors.normalColor : button.colors.disabledColor;
            textContainer.gameObject.SetActive(!free);
        }
    }

    void PurchasePowerUp()
    {
        SPurchaseManager.Instance.BuyItem(ID);
    }

    /// <summary>
    /// On button clicked
    /// </summary>
    public void OnClick()
    {
        // With count 0 and free false the click buys; with count 2, or with free true and count 0,
        // it broadcasts the click instead.
        if (!free && count <= 0)
        {
            PurchasePowerUp();
        }else
        {            
            GlobalEventManager.Broadcast<PowerUpTypes, string, bool>(GlobalEvent.UI_POWER_UP_CLICKED, PowerUpType, ID, free);
        }
    }

    public static string GetID(PowerUpTypes type)
    {
        switch(type)
        {
            case PowerUpTypes.IP1:
                return GameProperties.IN_GAME_P1_ID;
            case PowerUpTypes.IP2:
                return GameProperties.IN_GAME_P2_ID;
            case PowerUpTypes.IP3:
                return GameProperties.IN_GAME_P3_ID;
            case PowerUpTypes.SP1:
                return GameProperties.START_GAME_P1_ID;
            case PowerUpTypes.SP2:
                return GameProperties.START_GAME_P2_ID;
            case PowerUpTypes.SP3:
                return GameProperties.START_GAME_P3_ID;
            default:
                return null;
        }
    }

    public static string GetID(PrizesEnum type)
    {
        switch (type)
        {
            case PrizesEnum.IN_GAME_POWERUP_1:
                return GameProperties.IN_GAME_P1_ID;
            case PrizesEnum.IN_GAME_POWERUP_2:
                return GameProperties.IN_GAME_P2_ID;
            case PrizesEnum.IN_GAME_POWERUP_3:
                return GameProperties.IN_GAME_P3_ID;
            case PrizesEnum.START_GAME_POWERUP_1:
                return GameProperties.START_GAME_P1_ID;
            case PrizesEnum.START_GAME_POWERUP_2:
                return GameProperties.START_GAME_P2_ID;
            case PrizesEnum.START_GAME_POWERUP_3:
                return GameProperties.START_GAME_P3_ID;
            // Prizes that are not power-ups, such as EXTRA_LIVES, give null, which prize handlers
            // check before updating any count.
            default:
                return null;
        }
    }
}
