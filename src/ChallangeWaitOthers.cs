/*
 * Waiting popup opened and closed purely by the two waiting-dialog events; because it reports
 * itself as not closable, remote closes leave it up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallangeWaitOthers : BasePopup {

	private LevelEntity level;
	private int scoreValue;

	
	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener(GlobalEvent.RTG_SHOW_WAITING_FOR_DIALOG, ShowPopup);
		GlobalEventManager.AddListener(GlobalEvent.RTG_HIDE_WAITING_FOR_DIALOG, HideDialog);
	}

	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.RTG_SHOW_WAITING_FOR_DIALOG, ShowPopup);
		GlobalEventManager.RemoveListener(GlobalEvent.RTG_HIDE_WAITING_FOR_DIALOG, HideDialog);
	}
	
	private void HideDialog()
	{
        // Closes with animation, so the object stays active and only the animator's Show flag
        // changes.
        this.Close(true);
	}

	protected override bool IsClosable()
	{
		return false;
	}
}
