using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a normal level ends in failure; it displays the level number and lets the player
/// leave or restart. Challenge levels and successful finishes are ignored. Closing normally
/// broadcasts both the finished-popup-closed and leave-level events. Restarting closes through the
/// base method, so only the finished-popup-closed event fires before the same level is requested
/// again.
/// </summary>
public class LevelFailedPopup : BasePopup {
	
	private LevelEntity level;
	
	private Text levelNumberText;
	
	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, this.ShowDialog);
	}

	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, this.ShowDialog);
	}
	
	public void ShowDialog(LevelEntity level, LevelStatus levelStatus)
	{
		if (levelStatus.ChallangeLevel)
		{
			return;
		}

		if (!levelStatus.Status)
		{
            // The level is stored before opening so UpdateContents has something to display.
            this.level = level;
            this.ShowPopup();
            this.UpdateContents ();
		}
    }
	
	protected override void InstallContents()
	{
		Transform contentsTran = this.transform.FindChild("Container");
		this.levelNumberText = contentsTran.FindChild("LevelNumber").GetComponent<Text>();
	}
	
	private void UpdateContents()
	{
		this.levelNumberText.text = level.GetDisplayNumber();
	}

	public override void BeforeClose()
	{
		// Runs from inside the base Close, on both the normal close and the restart path.
		GlobalEventManager.Broadcast(GlobalEvent.UI_FINISHED_LEVEL_POPUP_CLOSED);
	}

	public override void Close (bool withAnimation)
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_LEAVE_LEVEL);
		base.Close (withAnimation);
    }

	public void RestartLevel()
	{
		// Calling the base close skips this class's leave-level broadcast, though BeforeClose
		// still runs because it is virtual.
		base.Close(false);
		GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.REQUEST_START_LEVEL, this.level);
    }
}
