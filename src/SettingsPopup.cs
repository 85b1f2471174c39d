using UnityEngine;
using UnityEngine.UI;

// Popup that displays when player press settings button in main menu. Adds motion blur for the view on the back
public class SettingsPopup : BasePopup 
{
	// References to the images to show and hide
	private Image soundOnImage;
	private Image soundOffImage;
	private Image musicOnImage;
	private Image musicOffImage;

    private Transform loginButton;
    private Transform logoutButton;

	// Current values from persisted values
	private bool soundOn;
	private bool musicOn;

	/// <summary>
	/// Installs global listeners
	/// Handled here the show logic because a back button staes on top, displays credits twice
	/// </summary>
	protected override void InstallListeners()
	{
		GlobalEventManager.AddListener(GlobalEvent.UI_SETTINGS_PAGE_SHOW_CRDITS_POPUOP, ShowPopup);
        GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialNetworkConnected);
	}

	/// <summary>
	/// Popup has been destroyed, clean after yourself
	/// </summary>
	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.UI_SETTINGS_PAGE_SHOW_CRDITS_POPUOP, ShowPopup);
        GlobalEventManager.RemoveListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, OnSocialNetworkConnected);
	}

	/// <summary>
	/// Finds  references inside the popup for the popup elements
	/// </summary>
	protected override void InstallContents()
	{
		Transform container = this.transform.FindChild ("Container");

		Transform soundMenu = container.FindChild ("Sound");
		soundOnImage = soundMenu.FindChild ("SoundOn").GetComponent<Image> ();
		soundOffImage = soundMenu.FindChild ("SoundOff").GetComponent<Image> ();

		Transform musicMenu = container.FindChild ("Music");
		musicOnImage = musicMenu.FindChild ("MusicOn").GetComponent<Image> ();
		musicOffImage = musicMenu.FindChild ("MusicOff").GetComponent<Image> ();

        loginButton = container.FindChild("LoginFB");
        logoutButton = container.FindChild("LogoutFB");
	}

    /// <summary>
    /// Shows popup - applies values as well
    /// </summary>
    protected override void ShowPopup()
    {
        base.ShowPopup();
        ApplyValues();
    }

    /// <summary>
    /// Applies the settings values (getting them from persisted manager)
    /// </summary>
    private void ApplyValues()
    {
		int value = SPersistanceManager.Instance.GetPersistedIntValue (PersistanceConstants.SOUND_ON_OFF_KEY, 1);
		soundOn = value == 1;
		soundOnImage.enabled = !soundOn;
		soundOffImage.enabled = soundOn;

		value = SPersistanceManager.Instance.GetPersistedIntValue (PersistanceConstants.MUSICS_ON_OFF_KEY, 1);
		musicOn = value == 1;
		musicOnImage.enabled = !musicOn;
		musicOffImage.enabled = musicOn;
    }

	/// <summary>
	/// Changes the sound settings, applys first (changes view), then sets and notifies
	/// </summary>
	public void ChangeSoundSettings()
	{
		soundOn = !soundOn;

		soundOnImage.enabled = !soundOn;
		soundOffImage.enabled = soundOn;

		GlobalEventManager.Broadcast<bool>(GlobalEvent.SOUND_SETTINGS_CHANGED, soundOn);
	}

	/// <summary>
	/// Changes the music settings, applys first (changes view), then sets and notifies
	/// </summary>
	public void ChangeMusicSettings()
	{
		musicOn = !musicOn;

		musicOnImage.enabled = !musicOn;
		musicOffImage.enabled = musicOn;

		GlobalEventManager.Broadcast<bool>(GlobalEvent.MUSIC_SETTINGS_CHANGED, musicOn);
	}

    /// <summary>
    /// Method called when social network has connected on not
    /// Shows or hides the login button
    /// </summary>
    /// <param name="networkName">The name of the network</param>
    /// <param name="isManual">Is the login Manual or up on open</param>
    /// <param name="connectionStatus">The status of the connection, true for connected and false for disconnected</param>
    private void OnSocialNetworkConnected(string networkName, bool isManual, bool connectionStatus)
    {
        loginButton.gameObject.SetActive(!connectionStatus);
        logoutButton.gameObject.SetActive(connectionStatus);
    }

    public void ConnectToSocial()
    {
        GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_LOADING);
        GlobalEventManager.Broadcast<string>(GlobalEvent.CONNECT_SOCIAL_NETWORK, GameProperties.CURRENT_NETWORK);
        Close(true);
    }

    public void DisconnectFromSocial()
    {
        GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_LOADING);
        GlobalEventManager.Broadcast<string>(GlobalEvent.DISCONNECT_SOCIAL_NETWORK, GameProperties.CURRENT_NETWORK);
        Close(true);
    }

    public void RestorePurchases()
    {
        SPurchaseManager.Instance.RestorePurchases();
        Close(true);
    }
}
