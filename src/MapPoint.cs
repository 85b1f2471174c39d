using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level marker on the map. MapView creates it, assigns its package and then its level, which
/// fills in the number, sprite, stars and locked or unlocked state. Every marker listens for
/// level-finished and unlock events and reacts only when the level id matches its own. A successful
/// finish refreshes the marker and broadcasts an unlock for the next level, or a request for the
/// next package when none remains. The unlock broadcast then reaches the next marker, which
/// refreshes and announces its new position.
/// </summary>
public class MapPoint : MonoBehaviour {

	private static Color enabledLevelNumberColor;
	private static Color disabledLevelNumberColor;

	/// <summary>
	/// Loaded once and shared by every marker; indexed by each level's LevelIndex, so that index
	/// must fall within the loaded sprites.
	/// </summary>
	private static Sprite[] levelSprites;

	private LevelEntity level;
	private Package package;
	
	private MapUsersContainer friendsContainer;
	private Transform enabledState;
	private Transform disabledState;
	private Image enabledImage;
	private Text levelNumber;
	private Transform currentLevelIndicator;
	private StarsPanel starsPanel;

	void Awake()
	{
		this.friendsContainer = transform.FindChild("UsersContainer").GetComponent<MapUsersContainer>();
		this.enabledState = transform.FindChild("EnabledState");
		this.disabledState = transform.FindChild("DisabledState");
		this.enabledImage = this.enabledState.FindChild("Button").GetComponent<Image> ();
		this.levelNumber = transform.FindChild("LevelNumber").GetComponent<Text> ();
		this.currentLevelIndicator = enabledState.FindChild ("CurrentLevelIndicator");
        this.starsPanel = enabledState.FindChild("StarsPanel").GetComponent<StarsPanel>();


        if (levelSprites == null)
		{
			// The colours are set in the same one-time block, so they are ready before any marker
			// applies them.
			levelSprites = Resources.LoadAll<Sprite>("Images/Map/balls");
			enabledLevelNumberColor = new Color(0.23f, 0.23f, 0.23f);
			disabledLevelNumberColor = new Color(0, 0, 0, 0.47f);
		}
		
		GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, this.LevelFinished);
		GlobalEventManager.AddListener<LevelEntity> (GlobalEvent.UI_UNLOCK_LEVEL, this.UnlockLevel);
	}

	void OnDestroy() 
	{
		GlobalEventManager.RemoveListener<LevelEntity, LevelStatus> (GlobalEvent.LEVEL_FINISHED, this.LevelFinished);
		GlobalEventManager.RemoveListener<LevelEntity> (GlobalEvent.UI_UNLOCK_LEVEL, this.UnlockLevel);
	}
	
	public LevelEntity LevelToPlay 
	{
		get
		{
			return this.level;
		}
		set 
		{
			this.level = value;
			// Ids count from zero on screen plus one; for example id 0 shows as 1.
			this.levelNumber.text = (this.level.Id + 1).ToString();
			this.enabledImage.sprite = MapPoint.levelSprites [this.level.LevelIndex];
			
			// UpdateContents reads the package, so PackageIn must be set before this setter runs.
			this.UpdateContents();
		}
	}
	
	public Package PackageIn
	{
		get
		{
			return this.package;
		}
		set
		{
			this.package = value;
		}
	}

	public void AddNewUser(SocialUser user)
	{
        friendsContainer.AddUser(user, transform);
	}


	private void LevelFinished(LevelEntity levelToCheckWith, LevelStatus levelStatus)
	{
		if (levelStatus.ChallangeLevel)
		{
			// Challenge results never change map progress.
			return;
		}

		if (this.level.Id == levelToCheckWith.Id)
		{
			// level is finished 
			if (levelStatus.Status)
			{
				this.UpdateContents();
				
				LevelEntity nextLevel = this.package.GetNextLevel(this.level);
				if (nextLevel != null)
				{
					// The matching marker's UnlockLevel handler picks this up.
					GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.UI_UNLOCK_LEVEL, nextLevel);
				}
				else
				{
					GlobalEventManager.Broadcast<Package>(GlobalEvent.UI_REQUEST_UNLOCK_NEXT_PACKAGE, this.package);
				}
			}
		}
	}


	private void UnlockLevel(LevelEntity level)
	{
		if (this.level.Id == level.Id)
		{
			// Levels already finished are skipped so that replaying them does not re-announce
			// their position or sync again.
			if (level.IsLevelFinished())
			{
				return;
			}

			this.UpdateContents();
			// MapView records this transform as the latest point to centre on.
			GlobalEventManager.Broadcast<RectTransform>(GlobalEvent.UI_NEW_POINT_UNLOCKED, this.GetComponent<RectTransform>());
			GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.SYNC_LEVEL_TO_SOCIAL, level);
		}
	}
	
	private void UpdateContents()
	{
        // Zero stars hides them all; any positive count shows that many as active.
        if (this.level.Stars > 0)
        {
            this.starsPanel.ShowActiveStars(this.level.Stars);
        }
        else
        {
            this.starsPanel.HideAllStars();
        }



        if (this.package.CanPlayLevel(this.level.Id))
		{		
			// The current-level indicator shows only on playable levels that are not yet finished.
			this.currentLevelIndicator.gameObject.SetActive(!this.level.IsLevelFinished());
			
			this.enabledState.gameObject.SetActive(true);
	        this.disabledState.gameObject.SetActive(false);
	        this.levelNumber.color = MapPoint.enabledLevelNumberColor;			
		}
		else
		{
			this.enabledState.gameObject.SetActive(false);
	        this.disabledState.gameObject.SetActive(true);
	        this.levelNumber.color = MapPoint.disabledLevelNumberColor;			
		}
	}

	public void ButtonClicked()
	{
		// Clicks on locked levels do nothing.
		if (this.package.CanPlayLevel(this.level.Id))
		{
			// lunch level
			GlobalEventManager.Broadcast<LevelEntity>(GlobalEvent.REQUEST_START_LEVEL, this.level);
		}
	}
}
