/*
 * Base behaviour for modal popups, with at most one popup tracked as open through a shared static
 * slot. Awake measures the popup, finds its Container child, attaches an Animator and lets the
 * subclass subscribe to events. Start fills in contents and then hides the object, so a popup
 * stays inactive until one of its event handlers calls ShowPopup. Opening closes any tracked popup
 * first, then activates this one and claims the slot. Closing either plays the animator's hide
 * state or deactivates at once, and in both cases clears the slot.
 */
using UnityEngine;

public class BasePopup : MonoBehaviour {

	/// <summary>
	/// The popup that last opened and has not closed since, or null when none is tracked; cleared
	/// on close and on destroy.
	/// </summary>
	public static BasePopup OpenedPopup;

    /// <summary>
    /// Loaded once on the first Awake and shared by every popup's Animator.
    /// </summary>
    private static RuntimeAnimatorController animController;

	private RectTransform containerTransform;
	private float height;
	protected Animator anim;


	
	void Awake()
	{
		this.height = this.GetComponent<RectTransform>().rect.height;
		// Requires a child named Container with a RectTransform; subscriptions made on the next
		// lines stay registered while the popup sits inactive after Start.
		this.containerTransform = this.transform.FindChild("Container").GetComponent<RectTransform>();
		this.anim = this.gameObject.AddComponent<Animator>();
        if (animController == null)
        {
            animController = Resources.Load("Animations/TogglePopup") as RuntimeAnimatorController;
        }
        this.anim.runtimeAnimatorController = animController;
		this.InstallListeners();
	}

	void OnDestroy()
	{
		if (BasePopup.OpenedPopup == this)
			BasePopup.OpenedPopup = null;
		this.DoExtraDestroy();
	}


	public virtual void DoExtraDestroy()
	{

	}

	void Start () 
	{
		this.InstallContents();
		// Every popup begins hidden once its contents are looked up.
		this.HidePopup();
	}

	
	protected virtual void ShowPopup()
	{
		// If this popup is itself the tracked one, it is closed without animation and deactivated
		// here, so the block below re-activates it from its reset position.
		BasePopup.CloseOpenedPopup();
		this.BeforeOpen();
		if (!this.gameObject.activeSelf)
		{
			// The container is moved up by the popup's own height before activation;
			// POPUP_APPEARED fires only when the object was inactive.
			this.containerTransform.anchoredPosition = new Vector2(0, this.height);
			this.gameObject.SetActive(true);
            GlobalEventManager.Broadcast(GlobalEvent.POPUP_APPEARED);
		}
		BasePopup.OpenedPopup = this;
	}
	
	public virtual void Close(bool withAnimation)
	{
		this.BeforeClose();
		// The animated path only flips the Show parameter and leaves the object active; the
		// immediate path deactivates without broadcasting POPUP_DISAPPEARED.
		if (withAnimation)
		{
			this.anim.SetBool("Show", false);
            GlobalEventManager.Broadcast(GlobalEvent.POPUP_DISAPPEARED);
		}
		else
		{
			this.HidePopup();
		}
		BasePopup.OpenedPopup = null;
	}

	public virtual void BeforeClose()
	{

	}

	public virtual void BeforeOpen()
	{
	}

	public virtual void CloseRemotely(bool withAnimation)
	{
		this.Close(withAnimation);
	}
	
	protected virtual void HidePopup()
	{
		if (gameObject.activeSelf)
		{
			this.gameObject.SetActive(false);
		}
	}
	
	private static void CloseOpenedPopup()
	{
		if (BasePopup.OpenedPopup == null)
		{
			return;
		}
		BasePopup popup = BasePopup.OpenedPopup;
		// The slot is cleared before Close runs; Close is virtual, so subclass overrides such as
		// leave-level broadcasts also run when another popup replaces this one.
		BasePopup.OpenedPopup = null;
		
		popup.Close(false);		        
	}

	public static void CloseOpenedPopupRemotely()
	{
		// Popups whose IsClosable returns false stay open; any other tracked popup closes with
		// animation through CloseRemotely.
		if (BasePopup.OpenedPopup == null || !BasePopup.OpenedPopup.IsClosable())
		{
			return;
		}
		
		BasePopup popup = BasePopup.OpenedPopup;
		BasePopup.OpenedPopup = null;
		
		popup.CloseRemotely(true);
	}

	protected virtual bool IsClosable()
	{
		return true;
	}
	

	protected virtual void InstallListeners()
	{

	}
	
	protected virtual void InstallContents()
	{
				
	}

}
