/*
 * Shows the player's score when a challenge is won, and announces leaving the level whenever the
 * popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChallangeWonPopup : BasePopup {
	
	private Text scoreText;
	private int scoreValue;
	
	
	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener<LevelEntity, ChallangeStatus, List<ChallangePlayerEntry>>(GlobalEvent.RTG_CHALLANGE_WON, ShowPopupWithLevelData);
	}

	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener<LevelEntity, ChallangeStatus, List<ChallangePlayerEntry>>(GlobalEvent.RTG_CHALLANGE_WON, ShowPopupWithLevelData);
	}
	
	private void ShowPopupWithLevelData(LevelEntity level, ChallangeStatus challangeStatus, List<ChallangePlayerEntry> contenders)
	{
		// The score is stored before opening and written to the label just after, so the label
		// reflects this challenge and not an earlier one.
		this.scoreValue = challangeStatus.Score;
		ShowPopup();
		UpdateContents();
	}
	
	protected override void InstallContents()
	{
		Transform contentsTran = this.transform.FindChild("Container");
		// Requires Container/ScoreValueLabel with a Text component; runs from the base Start
		// before the popup is first hidden.
		this.scoreText = contentsTran.FindChild("ScoreValueLabel").GetComponent<Text>();
	}
	
	private void UpdateContents()
	{
		this.scoreText.text = this.scoreValue.ToString();
	}

	public override void Close(bool withAnimation)
	{
		// Fires before the base close, including when another popup replaces this one.
		GlobalEventManager.Broadcast(GlobalEvent.UI_LEAVE_LEVEL);
		base.Close (withAnimation);
    }
}
