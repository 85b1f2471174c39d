using System;
using UnityEngine;
using UnityEngine.UI;

// Popup that displays when a user lacks the necessary spins to play the wheel
public class NeedMoreSpinsPopup : BasePopup {

	public Text timeTillNextSpin;			// The text used to display time
	public Button buyButton;		// Button to buy spins
	public Button askFriendsButton;	// Button to ask friends for spins
	public Button freeSpinButton; // Button to get a free spin

	private DateTime? time = null;

	/// <summary>
	/// Installs global listeners
	/// </summary>
	protected override void InstallListeners() {
		GlobalEventManager.AddListener(GlobalEvent.NEED_SPINS, ShowNeedSpinsDialog);
		GlobalEventManager.AddListener<int, DateTime?>(GlobalEvent.SPINS_UPDATED, SpinsUpdated);
		GlobalEventManager.AddListener<bool>(GlobalEvent.REWARD_VIDEO_AVALIABLE, ToggleFreeSpin);
	}

	/// <summary>
	/// Popup has been destroyed, clean after yourself
	/// </summary>
	public override void DoExtraDestroy() {
		GlobalEventManager.RemoveListener(GlobalEvent.NEED_SPINS, ShowNeedSpinsDialog);
		GlobalEventManager.RemoveListener<int, DateTime?>(GlobalEvent.SPINS_UPDATED, SpinsUpdated);
		GlobalEventManager.RemoveListener<bool>(GlobalEvent.REWARD_VIDEO_AVALIABLE, ToggleFreeSpin);
	}

	// Shows the need spins popus
	void ShowNeedSpinsDialog () {
		if (time != null) {
			InvokeRepeating ("GetNextAwardTimeAndUpdateText", 0.0f, 0.5f);	
		}
		ShowPopup ();
	}

	/// <summary>
	/// Finds references inside the popup for the popup elements
	/// </summary>
	protected override void InstallContents() {
		buyButton.onClick.AddListener (Buy);
		askFriendsButton.onClick.AddListener (AskFriends);
		freeSpinButton.onClick.AddListener (FreeSpin);
	}

	private void SpinsUpdated (int count, DateTime? nextTime) {
		CancelInvoke ("GetNextAwardTimeAndUpdateText");		
		time = nextTime;
		if (time == null) {
			timeTillNextSpin.text = "Full";	
		} else {
			timeTillNextSpin.text = string.Empty;
			if (gameObject.activeSelf) {
				InvokeRepeating ("GetNextAwardTimeAndUpdateText", 0.0f, 0.5f);
			}
		}
		
	}


	// Get time and update string to show tim left until next SpinsUpdated
	private void GetNextAwardTimeAndUpdateText () {
		if (time != null) {
			TimeSpan dateTimeDifference = time.Value - DateTime.Now;
			if (dateTimeDifference.Ticks <= 0) {
				timeTillNextSpin.text = "00:00:00";
			} else {
				timeTillNextSpin.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", 
					dateTimeDifference.Hours, dateTimeDifference.Minutes, dateTimeDifference.Seconds);
			}
		} else {
			timeTillNextSpin.text = "00:00:00";
		}
	}

	// Buy spins
	void Buy () {
		Close (true);
		SPurchaseManager.Instance.BuySpins ();
	}

	// Ask friends for spins
	void AskFriends () {
		Close (true);
		GlobalEventManager.Broadcast (GlobalEvent.REQUEST_SPIN);
	}

	void FreeSpin () {
		Close (true);
		GlobalEventManager.Broadcast (GlobalEvent.REQUEST_SHOW_REWARD_VIDEO, PrizesEnum.EXTRA_SPIN);
	}

	public override void BeforeOpen ()
	{
		ToggleFreeSpin (false);
		GlobalEventManager.Broadcast (GlobalEvent.ASK_REWARD_VIDEO_AVALIABLE);
	}

	private void ToggleFreeSpin (bool isOn)
	{
		freeSpinButton.gameObject.SetActive (isOn);
	}

	/// <summary>
	/// Cancel next spin delay
	/// </summary>
	public override void BeforeClose()
	{
		CancelInvoke ("GetNextAwardTimeAndUpdateText");
	}
}
