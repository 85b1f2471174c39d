/*
 * Shows the score when a challenge ends in a tie, and announces leaving the level whenever the
 * popup closes.
 */
using UnityEngine;
using UnityEngine.UI;


public class TieChallange : BasePopup {

	private Text scoreText;
	
	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener<int>(GlobalEvent.RTG_CHALLANGE_TIE, this.ShowChallangeDialog);
	}

	protected override void InstallContents()
	{
		Transform container = transform.FindChild("Container");
        this.scoreText = container.FindChild("ScoreValueLabel").GetComponent<Text>();
	}

	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener<int>(GlobalEvent.RTG_CHALLANGE_TIE, this.ShowChallangeDialog);
	}

    private void ShowChallangeDialog(int score)
    {
        // The label is written before opening; InstallContents must have run in Start, or
        // scoreText is still unset.
        this.scoreText.text = score.ToString();
        this.ShowPopup();
    }

	public override void Close(bool withAnimation)
	{
		// Fires ahead of the base close, also when another popup replaces this one.
		GlobalEventManager.Broadcast(GlobalEvent.UI_LEAVE_LEVEL);
		base.Close (withAnimation);
	}

}
