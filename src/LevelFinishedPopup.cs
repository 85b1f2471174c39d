using UnityEngine;
using UnityEngine.UI;

// The end of a level
public class LevelFinishedPopup : BasePopup
{
	private LevelEntity level;				// The finished level
	private StarsPanelWithEffects starsPanel;		// The star creator/shower
	private Text levelNumberText;	// The used text component for displaying level number
	private Text scoreText;		// Used text to show the score

	/// <summary>
	/// Adds listeners
	/// </summary>
	protected override void InstallListeners() 
	{
		GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, ShowPopupWithLevelData);
	}

    /// <summary>
    /// Popup has been destroyed, clean after yourself
    /// </summary>
    public override void DoExtraDestroy()
    {
		GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, ShowPopupWithLevelData);
    }

    /// <summary>
    /// Popus is opened when level is finished
	/// If it's a simple level and it's completed show the popup
    /// </summary>
    public void ShowPopupWithLevelData(LevelEntity level, LevelStatus levelStatus)
    {
		if (!levelStatus.ChallangeLevel && levelStatus.Status)
		{
			this.level = level;
			ShowPopup();
			UpdateContents(levelStatus.Score);
		}
    }

	/// <summary>
	/// Finds references inside the popup for the elements
	/// </summary>
	protected override void InstallContents() 
	{
		Transform container = this.transform.FindChild ("Container");
		starsPanel = container.FindChild ("StarsPanel").GetComponent<StarsPanelWithEffects> ();
		levelNumberText = container.FindChild ("LevelNumber").GetComponent<Text> ();
		Transform userProfilePanel = container.FindChild ("UserProfilePanel");
		Transform profilePanel = userProfilePanel.FindChild ("SimpleProfilePanel");
		scoreText = profilePanel.FindChild ("Text").GetComponent<Text> ();
	}

	/// <summary>
	/// Updates the contents.
	/// </summary>
	/// <param name="scoreValue"> score of the level in progress </param>
	private void UpdateContents(int scoreValue)
	{
		int stars = level.GetStarsFromScore (scoreValue);
		starsPanel.ShowActiveStars (stars);
		levelNumberText.text = level.GetDisplayNumber();
		scoreText.text = "Score " + scoreValue;
	}

    /// <summary>
    /// Called just after popup construct
	/// Triggers animation of stars panel
    /// </summary>
    public override void BeforeOpen()
    {
		starsPanel.ResetAnimation();
	}

	/// <summary>
	/// Unpause the level so that background music stops
	/// </summary>
	public override void BeforeClose()
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_FINISHED_LEVEL_POPUP_CLOSED);
	}

	/// <summary>
	/// Close the popup and request state change from Play to Menu
	/// </summary>
	/// <param name="withAnimation"> No animation for now</param>
	public override void Close(bool withAnimation)
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_LEAVE_LEVEL);
		base.Close(withAnimation);
	}

	/// <summary>
	/// Just close it and request a new level
	/// </summary>
	public void RestartLevel()
	{
		base.Close(false);
		GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.REQUEST_START_LEVEL, level);
	}

	/// <summary>
	/// Close the popup, proceed with next level
	/// </summary>
	public void RequestNextLevel()
	{
		base.Close(false);
		GlobalEventManager.Broadcast(GlobalEvent.REQUEST_START_NEXT_LEVEL, level);
	}
}
