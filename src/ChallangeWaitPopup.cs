/*
 * Countdown popup that shows the time left for other contenders once the local player finishes.
 * Opening sets a deadline a fixed number of seconds from now and starts a half-second repeating
 * timer that refreshes the label. The hide event cancels the timer before an animated close. It
 * refuses remote closes, so only its own hide event removes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// This popup is used when the current player finished the challange and is
/// waiting the other to finish or expire
/// </summary>
public class ChallangeWaitPopup : BasePopup {

	private Text remainingTimeTextComponent;
	
	/// <summary>
	/// Absolute deadline in local time, set each time the popup opens.
	/// </summary>
	private DateTime time;
	
	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener(GlobalEvent.RTG_WAIT_FOR_OTHER_CONTENDER, ShowPopupWithLevelData);
		GlobalEventManager.AddListener(GlobalEvent.RTG_HIDE_WAIT_FOR_OTHER_CONTENDER, CloseViaListener);
	}

	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.RTG_WAIT_FOR_OTHER_CONTENDER, ShowPopupWithLevelData);
		GlobalEventManager.RemoveListener(GlobalEvent.RTG_HIDE_WAIT_FOR_OTHER_CONTENDER, CloseViaListener);
	}
	
	protected override void InstallContents()
	{
		Transform contentsTran = this.transform.FindChild("Container");
		this.remainingTimeTextComponent = contentsTran.FindChild("RemainingTimeLabel").GetComponent<Text>();
	}
	
	private void ShowPopupWithLevelData()
	{
		this.ShowPopup();
		
		// Cancels any timer left from an earlier opening so only one repeating update runs.
		CancelInvoke("UpdateTimeNext");
		
		this.time = DateTime.Now.AddSeconds(GameProperties.COMPETITION_WAIT_FOR_PLAYER_TO_FINISH);
		
		// Cleared first because the first timer tick happens immediately.
		this.remainingTimeTextComponent.text = string.Empty;
		InvokeRepeating("UpdateTimeNext", 0.0f, 0.5f);
		
	}

	private void CloseViaListener()
	{
		CancelInvoke ("UpdateTimeNext");
		Close (true);
	}
	
	private void UpdateTimeNext()
	{
		TimeSpan diff = time - DateTime.Now;
		
		
		// After the deadline, every tick broadcasts RTG_CHALLANGE_TIMEOUT and keeps the label at
		// 00:00 until the timer is cancelled.
		if (diff.Ticks <= 0)
		{
			// time's up
			GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_TIMEOUT);
			this.remainingTimeTextComponent.text = "Remaining time : 00:00";
			return;
		}
		
		// Only the Minutes and Seconds parts are shown; for example 95 seconds left shows as
		// 01:35.
		this.remainingTimeTextComponent.text = "Remaining time : " + string.Format("{0:D2}:{1:D2}", diff.Minutes, diff.Seconds);
		
	}
	
	protected override bool IsClosable()
	{
		return false;
	}
}
