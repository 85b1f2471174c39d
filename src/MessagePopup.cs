using UnityEngine;
using UnityEngine.UI;

// Popup that displays an error. Any module calls show errormesage and could have a reference and replace texts
public class MessagePopup : BasePopup 
{

    private Text title;		// The second text displayed
    private Text body;        // The first text displayed

    /// <summary>
	/// Installs global listeners
	/// For showing the error
	/// </summary>
    protected override void InstallListeners()
    {
		GlobalEventManager.AddListener<string>(GlobalEvent.SHOW_ERROR_MESSAGE, ShowPopupWithMessage);
    }

    /// <summary>
    /// Finds  references inside the popup for the popup elements
    /// </summary>
    protected override void InstallContents()
    {
		Transform container = this.transform.FindChild ("Container");
		title = container.FindChild ("Title").GetComponent<Text>();
		body = container.FindChild ("Body").GetComponent<Text>();
    }

    /// <summary>
    /// Popup has been destroyed, clean after yourself
    /// </summary>
    public override void DoExtraDestroy()
    {
		GlobalEventManager.RemoveListener<string>(GlobalEvent.SHOW_ERROR_MESSAGE, ShowPopupWithMessage);
    }

	/// <summary>
	/// Shows the popup with an error message
	/// </summary>
	private void ShowPopupWithMessage(string msg)
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_LEAVE_LEVEL);
		UpdateTexts("Error", msg);
		ShowPopup();
	}

    /// <summary>
    /// Used by show popup with message to assign the value to the text components
    /// </summary>
    /// <param name="titleText"> The value for the first text</param>
    /// <param name="bodyText"> The value for the second text</param>
    private void UpdateTexts(string titleText, string bodyText)
    {
        title.text = titleText;
        body.text = bodyText;
    }
}
