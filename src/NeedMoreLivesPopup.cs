using System;
using UnityEngine;
using UnityEngine.UI;

// Popup that displays when a user lacks the necessary lives to play next level
public class NeedMoreLivesPopup : BasePopup {
	public Text timeTillNextChalk;			// The text used to display time
	public Button buyButton;		// Button to buy lives
	public Button askFriendsButton;	// Button to ask friends for livessss
	public Button freeChalkButton; // Button to get more lives from vidio

	private DateTime? time = null;

	/// <summary>
	/// Installs global listeners
	/// </summary>
	protected override void InstallListeners() {
		GlobalEventManager.AddListener(GlobalEvent.NEED_LIVES, ShowBuyLivesPopup);
		GlobalEventManager.AddListener<int, DateTime?>(GlobalEvent.LIVES_UPDATED, LivesUpdated);
		GlobalEventManager.AddListener<bool>(GlobalEvent.REWARD_VIDEO_AVALIABLE, ToggleFreeChalk);
	}

	/// <summary>
	/// Popup has been destroyed, clean after yourself
	/// </summary>
	public override void DoExtraDestroy() {
		GlobalEventManager.RemoveListener(GlobalEvent.NEED_LIVES, ShowBuyLivesPopup);
		GlobalEventManager.RemoveListener<int, DateTime?>(GlobalEvent.LIVES_UPDATED, LivesUpdated);
		GlobalEventManager.RemoveListener<bool>(GlobalEvent.REWARD_VIDEO_AVALIABLE, ToggleFreeChalk);
	}

	// Shows the buy life popus
	void ShowBuyLivesPopup ()
	{
		if (time != null) {
			InvokeRepeating ("GetNextAwardTimeAndUpdateText", 0.0f, 0.5f);	
		}
		GlobalEventManager.Broadcast (GlobalEvent.UI_LEAVE_LEVEL);
		ShowPopup ();
	}

	// Called from the listener not limit number of chalks, and put the new ones
	private void LivesUpdated (int count, DateTime? nextTime) {
		CancelInvoke ("GetNextAwardTimeAndUpdateText");
		time = nextTime;
		if (time == null) {
			timeTillNextChalk.text = "Full";	
		} else {
			timeTillNextChalk.text = string.Empty;
			if (gameObject.activeSelf) {
				InvokeRepeating ("GetNextAwardTimeAndUpdateText", 0.0f, 0.5f);
			}
		}
	}


	// Get time and update string to show tim left until next chalk
	private void GetNextAwardTimeAndUpdateText () {
		if (time != null) {
			TimeSpan dateTimeDifference = time.Value - DateTime.Now;
			if (dateTimeDifference.Ticks <= 0) {
				timeTillNextChalk.text = "00:00";
			} else {
				timeTillNextChalk.text = string.Format ("{0:D2}:{1:D2}", dateTimeDifference.Minutes, dateTimeDifference.Seconds);
			}
		} else {
			timeTillNextChalk.text = "00:00";
		}
	}

	/// <summary>
	/// Finds references inside the popup for the popup elements
	/// </summary>
	protected override void InstallContents() 
	{
		buyButton.onClick.AddListener (Buy);
		askFriendsButton.onClick.AddListener (AskFriends);
		freeChalkButton.onClick.AddListener (FreeChalk);
	}

	/// <summary>
	/// Called when user selects the option to buy lives
	/// </summary>
	void Buy ()
	{
		Close (true);
		SPurchaseManager.Instance.BuyLives ();
	}

	/// <summary>
	/// Called when user selects to ask for loves
	/// </summary>
	void AskFriends ()
	{
		Close (true);
		GlobalEventManager.Broadcast (GlobalEvent.REQUEST_LIVE);
	}

	void FreeChalk () {
		Close (true);
		GlobalEventManager.Broadcast (GlobalEvent.REQUEST_SHOW_REWARD_VIDEO, PrizesEnum.EXTRA_LIVES);
	}

	/// <summary>
	/// Cancel next chalk delay
	/// </summary>
	public override void BeforeClose()
	{
		CancelInvoke ("GetNextAwardTimeAndUpdateText");
	}

	public override void BeforeOpen ()
	{
		ToggleFreeChalk (false);
		GlobalEventManager.Broadcast (GlobalEvent.ASK_REWARD_VIDEO_AVALIABLE);
	}

	private void ToggleFreeChalk (bool isOn)
	{
		freeChalkButton.gameObject.SetActive (isOn);
	}
}
