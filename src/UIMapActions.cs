/*
 * Button handlers for the map screen. Some forward to the purchase and game centre managers
 * through their shared instances, and the rest broadcast global events that other components
 * handle, such as the spins popup, social requests, settings and competitor search.
 */
using UnityEngine;

public class UIMapActions : MonoBehaviour 
{

	public void AddLife()
	{
		SPurchaseManager.Instance.BuyLives();
	}

	public void ShowWOFAction()
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_SPINS_POPUP);
	}

	public void ShowGiftsAction()
	{
		GlobalEventManager.Broadcast (GlobalEvent.UI_SOCIAL_REQUESTS_SHOW);
    }
	
	public void ShowSettingsPanel()
	{
		// The settings button sends this event, the one named for the credits popup.
		GlobalEventManager.Broadcast(GlobalEvent.UI_SETTINGS_PAGE_SHOW_CRDITS_POPUOP);
	}

    public void ShowLeaderBoard()
    {
        SGameCenterManager.Instance.ShowLeaderboard();
    }

    public void ShowAchievements()
    {
        SGameCenterManager.Instance.ShowAchievementsUI();
    }

    public void StartMultiplayerMode()
    {
        GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_FIND_COMPETITOS);
    }

	public void RemoveAds()
	{
		SPurchaseManager.Instance.RemoveAds();
    }

	public void RestorePurchases()
	{
		SPurchaseManager.Instance.RestorePurchases();
    }
}
