/*
 * Popup opened when a challenge is rejected; its close never animates.
 */
using UnityEngine;

public class PlayerRejectedChallangePopup : BasePopup {

	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener<string>(GlobalEvent.RTG_CHALLANGE_REJECTED, ShowRejectionPopup);
	}
	
	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener<string>(GlobalEvent.RTG_CHALLANGE_REJECTED, ShowRejectionPopup);
	}
	
	private void ShowRejectionPopup(string userName)
	{
		// The user name passed with the event is not used.
		ShowPopup();
		
	}

	public override void Close(bool withAnimation)
	{
		// Ignores the flag, so the popup is deactivated at once and POPUP_DISAPPEARED is not
		// broadcast.
		base.Close (false);
    }
}
