using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static PowerUp;

// The beginning of a level
public class StartLevelPopup : BasePopup {
	private LevelEntity level;				// The level to start
	private StarsPanel starsPanel;		// The star creator/shower
	private Text levelNumberText;	// The used text component for displaying level number
	private Text scoreText;		// Used text to show the score

	List<PowerUpTypes> powerUps;  // Loaded powerups set

	/// <summary>
	/// Adds listeners
	/// </summary>
	protected override void InstallListeners() 
	{
		GlobalEventManager.AddListener<LevelEntity>(GlobalEvent.START_LEVEL, ShowPopupWithLevelData);	
	}

	/// <summary>
	/// Popup has been destroyed, clean after yourself
	/// </summary>
	public override void DoExtraDestroy()
	{
		GlobalEventManager.RemoveListener<LevelEntity>(GlobalEvent.START_LEVEL, ShowPopupWithLevelData);	
	}
	
	void ShowPopupWithLevelData (LevelEntity level) {
		this.level = level;
		UpdatePlayerScoreFromLevel ();
		ShowPopup ();
		UpdateContents ();
	}

	/// <summary>
	/// Finds references inside the popup for the elements
	/// </summary>
	protected override void InstallContents() 
	{
		Transform container = this.transform.FindChild ("Container");
		starsPanel = container.FindChild ("StarsPanel").GetComponent<StarsPanel> ();
		levelNumberText = container.FindChild ("LevelNumber").GetComponent<Text> ();
		Transform userProfilePanel = container.FindChild ("UserProfilePanel");
		Transform profilePanel = userProfilePanel.FindChild ("SimpleProfilePanel");
		scoreText = profilePanel.FindChild ("Text").GetComponent<Text> ();

		powerUps = new List<PowerUpTypes>();
	}
	
	private void UpdatePlayerScoreFromLevel () {
		SocialUser currentPlayer = SocialGlobalData.Player;
		if (level.IsLevelFinished ()) {
			if (SocialGlobalData.UsersLevelsMap.ContainsKey (level.Id)) {
				List<SocialUser> users = SocialGlobalData.UsersLevelsMap [level.Id];
				for (int i = 0; i < users.Count; i++) {
					int score = users [i].GetLevelScore (level.Id);
					if (score > currentPlayer.GetLevelScore (level.Id)) {
						scoreText.text = "Target " + score;
						return;
					}
				}
			}
			if (level.Stars < 2) {
				scoreText.text = "Target " + level.Target2Star;
			} else if (level.Stars < 3) {
				scoreText.text = "Target " + level.Target3Star;
			} else {
				scoreText.text = "Target " + level.Score;
			}
		} else {
			scoreText.text = "Target " + level.Target1Star;
		}
	}	

	/// <summary>
	/// Updates the contents.
	/// </summary>
	private void UpdateContents()
	{
		starsPanel.ShowActiveStars (level.Stars);
		levelNumberText.text = level.GetDisplayNumber();
	}

	/// <summary>
	/// Called when play level button is hit
	/// </summary>
	public void StartLevelClicked () {
		base.Close (false);
		GlobalEventManager.Broadcast (GlobalEvent.LOAD_LEVEL, level, powerUps, false);
	}

	/// <summary>
	/// Unpause the level so that background music stops
	/// </summary>
	public override void BeforeClose()
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_START_LEVEL_POPUP_CLOSED);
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
}
