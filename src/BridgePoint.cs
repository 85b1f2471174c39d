/*
 * Shows a lock point between map packages and keeps it in step with unlock events. Unlock sets the
 * point's look from previousPackage and Package. The two listeners react to broadcasts about this
 * point's Package, matched by Id, so Package must be assigned before those events arrive. They
 * either make the point the active lock, or hide it and pass the package's first level on through
 * UI_UNLOCK_LEVEL. A click asks for the unlock by broadcasting the package.
 */
using UnityEngine;
using UnityEngine.UI;

public class BridgePoint : MonoBehaviour
{
	public Package Package{ get; set;}
	public Package previousPackage;
	
	private Button unlockButton;
	private Image disabledLockImage;
	private Transform lockImage;
	private Transform currentLevelIndicator;

	private void Awake()
	{
		// Components and children are looked up once here, and Unlock and EnableAsCurrentActive
		// use all four.
		unlockButton = GetComponent<Button>();
		currentLevelIndicator = transform.FindChild("CurrentLevelIndicator");
		lockImage = transform.FindChild("LockImage");
		disabledLockImage = GetComponent<Image>();

		GlobalEventManager.AddListener<Package>(GlobalEvent.PACKAGE_UNLOCKED, PackageUnlocked);
		GlobalEventManager.AddListener<Package>(GlobalEvent.UI_UNLOCK_NEXT_PACKAGE, UnlockPackageRecieved);
	}

	private void PackageUnlocked(Package package)
	{
		if(package.Id == this.Package.Id)
		{
			gameObject.SetActive(false);
			GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.UI_UNLOCK_LEVEL, package.GetFirstLevel());
		}
	}

	private void UnlockPackageRecieved(Package package)
	{
		if(package.Id == this.Package.Id)
		{
			// A still-locked package that needs keys becomes the clickable current point and its
			// RectTransform is announced; any other case opens the first level at once and hides
			// the point.
			if(!package.Unlocked && package.NeedsKeys())
			{
				EnableAsCurrentActive();
				GlobalEventManager.Broadcast<RectTransform>(GlobalEvent.UI_NEW_POINT_UNLOCKED, GetComponent<RectTransform>());
			}
			else 
			{
				GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.UI_UNLOCK_LEVEL, package.GetFirstLevel());
				gameObject.SetActive(false);
			}
		}
	}

	private void OnDestroy()
	{
		GlobalEventManager.RemoveListener<Package>(GlobalEvent.UI_UNLOCK_NEXT_PACKAGE, UnlockPackageRecieved);
		GlobalEventManager.RemoveListener<Package>(GlobalEvent.PACKAGE_UNLOCKED, PackageUnlocked);
	}

	/// <summary>
	/// Returns true only when the previous package is finished and this one is still locked, the
	/// one case that makes this point the active lock. An unlocked package or a missing
	/// previousPackage hides the point, and a locked package behind an unfinished one shows a
	/// greyed, non-interactable lock.
	/// </summary>
	public bool Unlock()
	{
		var isNextElementUnlocked = false;
		if(previousPackage != null)
		{
			if(previousPackage.IsFinished() && !this.Package.Unlocked)
			{
				EnableAsCurrentActive();
				isNextElementUnlocked = true;
			}
			else 
			{
				if(this.Package.Unlocked)
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);
					unlockButton.interactable = false;
					currentLevelIndicator.gameObject.SetActive(false);
					lockImage.gameObject.SetActive(false);
					disabledLockImage.enabled = true;
				}
			}
		}
		else
		{
			gameObject.SetActive(false);
		}

		return isNextElementUnlocked;
	}

	private void EnableAsCurrentActive()
	{
		gameObject.SetActive(true);
		unlockButton.interactable = true;
		currentLevelIndicator.gameObject.SetActive(true);

		lockImage.gameObject.SetActive(true);
		disabledLockImage.enabled = false;
	}

	public void ButtonClicked()
	{
		GlobalEventManager.Broadcast<Package>(GlobalEvent.REQUEST_UNLOCK_PACKAGE, this.Package);
	}
}
