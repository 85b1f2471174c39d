/*
 * Landing screen buttons broadcast play, social connect and credits requests, and the social
 * connection result lays out the screen.
 */
using UnityEngine;


public class UILandingView : MonoBehaviour
{
	public GameObject socialPanel;
	public RectTransform playButtonRect;

	private void Awake()
	{
		GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialConnsectionStatus);
	}

	private void OnDestroy()
	{
		GlobalEventManager.RemoveListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialConnsectionStatus);
	}

	public void PlayGame()
	{
		GlobalEventManager.Broadcast(GlobalEvent.GO_MAP);
	}


	public void ConnectToSocial()
	{
		// The loading view is shown before the connect request for the network set in
		// GameProperties.
		GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_LOADING);
		GlobalEventManager.Broadcast<string>(GlobalEvent.CONNECT_SOCIAL_NETWORK, GameProperties.CURRENT_NETWORK);
	}

	public void ShowCreditsPopup()
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_LANDING_PAGE_SHOW_CRDITS_POPUOP);
	}

	private void OnSocialConnsectionStatus(string network, bool manual, bool connectionStatus)
	{
		// Without a connection the social panel shows and the play button moves right, to x
		// anchors 0.57 to 0.8. Once connected, the panel hides and the button, at the same 0.23
		// width, centres on 0.385 to 0.615. network and manual are not read.
		if(!connectionStatus)
		{
			socialPanel.SetActive(true);

			playButtonRect.anchorMin = new Vector2(0.57f, playButtonRect.anchorMin.y);
			playButtonRect.anchorMax = new Vector2(0.8f, playButtonRect.anchorMax.y);
		}
		else if(connectionStatus)
		{
			socialPanel.SetActive(false);

			playButtonRect.anchorMin = new Vector2(0.385f, playButtonRect.anchorMin.y);
			playButtonRect.anchorMax = new Vector2(0.615f, playButtonRect.anchorMax.y);
		}
	}
}
