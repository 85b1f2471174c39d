/*
 * Popup for incoming gifts and requests, driven by global events. Opening it while connected
 * resets selection and scroll, shows it and queries the requests, whose answer fills the
 * GiftsRequestsList; opening it while disconnected starts a connection instead. The select toggle
 * and the list stay in step through two events: the toggle broadcasts select-all or deselect-all,
 * and the list reports back whether every cell is selected. Accepting requests closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SocialRequestsPopup : BasePopup {

	private Text allText;
	private Text noneText;

	private Toggle selectBtn;
	private bool allSelected;

	private GiftsRequestsList list;
    private bool socialConnected;
	
	protected override void InstallListeners()
    {
        // Each listener added here is removed in DoExtraDestroy, so the two lists must stay
        // matched.
        GlobalEventManager.AddListener(GlobalEvent.UI_SOCIAL_REQUESTS_SHOW, OpenDialog);

		GlobalEventManager.AddListener<List<SocialRequest>>(GlobalEvent.SOCIAL_GIFTS_AND_REQUESTS, CreateRequestsCells);

		GlobalEventManager.AddListener<bool>(GlobalEvent.UI_REQUESTS_SELECTION_CHANGED, OnUISelectionChange);
		GlobalEventManager.AddListener(GlobalEvent.UI_REQUESTS_ACCEPTED, CloseDialog);

        GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialNetworkConnected);
	}

    public override void DoExtraDestroy()
    {
		GlobalEventManager.RemoveListener(GlobalEvent.UI_SOCIAL_REQUESTS_SHOW, OpenDialog);

		GlobalEventManager.RemoveListener<List<SocialRequest>>(GlobalEvent.SOCIAL_GIFTS_AND_REQUESTS, CreateRequestsCells);

		GlobalEventManager.RemoveListener<bool>(GlobalEvent.UI_REQUESTS_SELECTION_CHANGED, OnUISelectionChange);
		GlobalEventManager.RemoveListener(GlobalEvent.UI_REQUESTS_ACCEPTED, CloseDialog);

        GlobalEventManager.RemoveListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialNetworkConnected);
	}

    private void OnSocialNetworkConnected(string networkName, bool isManual, bool connectionStatus)
    {
        socialConnected = connectionStatus;
        // Losing the connection empties the list.
        if (!socialConnected)
        {
            list.RemoveAllCells();
        }
    }

	public void CheckValueChanged(){
		allSelected = !allSelected;
		// allText shows while not all cells are selected and noneText while all are, so the label
		// names the toggle's next action.
		this.allText.enabled = !allSelected;
		this.noneText.enabled = allSelected;

		GlobalEventManager.Broadcast<bool>(GlobalEvent.UI_REQUESTS_BUTTON_SELECTED, allSelected);
	}
	
	private void CreateRequestsCells(List<SocialRequest> requests){
        
		// The select toggle is disabled when there is nothing to select.
		selectBtn.interactable = (requests.Count > 0);
		list.SocialRequestsRecieved(requests);

	}

	private void OnUISelectionChange(bool isAll){
		allSelected = isAll;
		this.allText.enabled = !allSelected;
		this.noneText.enabled = allSelected;
	}

	private void OpenDialog()
    {
        if (socialConnected)
        {
            GlobalEventManager.Broadcast(GlobalEvent.OPEN_SOCIAL_POPUP);

            allSelected = false;
            this.allText.enabled = !allSelected;
            this.noneText.enabled = allSelected;
            list.ResetScroll();

            // Tells the list to deselect every cell, matching the reset toggle.
            GlobalEventManager.Broadcast<bool>(GlobalEvent.UI_REQUESTS_BUTTON_SELECTED, allSelected);

            ShowPopup();
            // Queried after the popup is shown; the answer arrives through
            // SOCIAL_GIFTS_AND_REQUESTS.
            GlobalEventManager.Broadcast(GlobalEvent.QUERY_SOCIAL_GIFTS_AND_REQUESTS);
        }
        else
        {
            GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_LOADING);
            GlobalEventManager.Broadcast<string>(GlobalEvent.CONNECT_SOCIAL_NETWORK, GameProperties.CURRENT_NETWORK);
        }
    }

	private void CloseDialog(){
		Close(true);
	}
	
	protected override void InstallContents ()
    {
        
        // Parts are found by child name, so the prefab needs Container holding Select (with All
        // and None) and ActionsObject.
        Transform backgroundTransform = transform.FindChild("Container");

		Transform selectBtnObj = backgroundTransform.FindChild("Select");
		this.selectBtn = selectBtnObj.GetComponent<Toggle>();
		allText = selectBtnObj.FindChild("All").GetComponent<Text>();
		noneText = selectBtnObj.FindChild("None").GetComponent<Text>();

		list = backgroundTransform.FindChild("ActionsObject").GetComponent<GiftsRequestsList>();
	}
}
