/*
 * Shows the base popup when a challenge is lost and, on any close, announces leaving the level
 * before the base close runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChallangeLostPopup : BasePopup {
	
	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener<LevelEntity, ChallangeStatus, List<ChallangePlayerEntry>>(GlobalEvent.RTG_CHALLANGE_LOST, ShowPopupWithLevelData);
	}

	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener<LevelEntity, ChallangeStatus, List<ChallangePlayerEntry>>(GlobalEvent.RTG_CHALLANGE_LOST, ShowPopupWithLevelData);
	}
	
	/// <summary>
	/// The level, status and contender list are received but not used; the popup only opens.
	/// </summary>
	private void ShowPopupWithLevelData(LevelEntity level, ChallangeStatus challangeStatus, List<ChallangePlayerEntry> contenders)
	{
		ShowPopup();
	}

	public override void Close(bool withAnimation)
	{
		// Broadcast ahead of the base close, so it also fires when another popup displaces this
		// one through the static close path.
		GlobalEventManager.Broadcast(GlobalEvent.UI_LEAVE_LEVEL);
		base.Close (withAnimation);
    }
}
