/*
 * Opens the base popup whenever the landing page requests the credits.
 */
using UnityEngine;

public class CreditsPopup : BasePopup {

	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener(GlobalEvent.UI_LANDING_PAGE_SHOW_CRDITS_POPUOP, this.ShowPopup);
	}


	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.UI_LANDING_PAGE_SHOW_CRDITS_POPUOP, this.ShowPopup);
	}


}
