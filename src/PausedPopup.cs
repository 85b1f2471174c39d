using UnityEngine;
using UnityEngine.UI;

// Popup that displays when the game is paused. Adds motion blur for the actual game view
public class PausedPopup : BasePopup 
{
    // References to the images to show and hide
    private Image soundOnImage;
    private Image soundOffImage;
    private Image musicOnImage;
    private Image musicOffImage;

    // Current values from persisted values
    private bool soundOn;
    private bool musicOn;
    /// <summary>
    /// Installs global listeners
    /// Handled here the show logic because a back button staes on top, displays credits twice
    /// </summary>
    protected override void InstallListeners()
    {
        GlobalEventManager.AddListener(GlobalEvent.UI_PAUSE, ShowPopup);
    }

	/// <summary>
	/// Popup has been destroyed, clean after yourself
	/// </summary>
	public override void DoExtraDestroy()
	{
        GlobalEventManager.RemoveListener(GlobalEvent.UI_PAUSE, ShowPopup);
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
	/// Close the popup and request state change from Play to Menu
	/// </summary>
	/// <param name="withAnimation"> No animation for now</param>
	public override void CloseRemotely(bool withAnimation)
	{
		HidePopup();
		GlobalEventManager.Broadcast(GlobalEvent.TERMINATE_LEVEL);
	}
}
