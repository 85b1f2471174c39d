using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Popup that displays when a user lacks the necessary keys to play next level
public class NeedKeysPopup : BasePopup {

	public List<SocialKeyCell> cells;		// The Social cells, used to show first N friends needing keys

	/// <summary>
	/// Installs global listeners
	/// </summary>
	protected override void InstallListeners() {
		GlobalEventManager.AddListener<List<string>>(GlobalEvent.NEED_KEYS, ShowNeedKeysPopup);
	}

	/// <summary>
	/// Popup has been destroyed, clean after yourself
	/// </summary>
	public override void DoExtraDestroy() {
		GlobalEventManager.RemoveListener<List<string>>(GlobalEvent.NEED_KEYS, ShowNeedKeysPopup);
	}

	/// <summary>
	/// Called when NEED_KEYS global event is triggered
	/// </summary>
	private void ShowNeedKeysPopup(List<string> friendsIds)
	{
		GlobalEventManager.Broadcast (GlobalEvent.UI_LEAVE_LEVEL);
		ShowPopup ();
		for (int i = 0; i < friendsIds.Count && i < cells.Count; i++) {
			cells [i].LoadPicture (friendsIds[i]);
		}
		for (int i = friendsIds.Count; i < cells.Count; i++) {
			cells [i].ShowEmpty ();
		}
	}

	/// <summary>
	/// Request buying
	/// </summary>
	public void Buy () {
		Close (true);
		SPurchaseManager.Instance.BuyKeys ();
	}

	/// <summary>
	/// Ask friends for keys
	/// </summary>
	public void AskFriends () {
		Close (true);
		GlobalEventManager.Broadcast (GlobalEvent.REQUEST_KEY);
	}
}
