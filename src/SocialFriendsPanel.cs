/*
 * Shows a friends leaderboard panel for the level being started or finished, driven entirely by
 * GlobalEventManager events. Awake finds the child objects and subscribes, and OnDestroy removes
 * the same listeners. The panel is shown by activating its GameObject or, when it is already
 * active, by setting the Animator's "Show" flag; the popup-closed events clear that flag. The
 * social-connected event toggles between the Facebook login button and the list container, and the
 * list is rebuilt from SocialGlobalData.UsersLevelsMap for the active level, with the player
 * always added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SocialFriendScore {
    
    public static SocialFriendScore CreateInstance(string ID, string Name, int Score, int Rank)
    {
        return new SocialFriendScore { ID = ID, Name = Name, Score = Score, Rank = Rank};
    }

    public string ID { get; set; }
    public string Name { get; set; }
    public int Score { get; set; }
    public int Rank { get; set; }
}

public class SocialFriendsPanel : MonoBehaviour {
    /// <summary>
    /// Orders by ascending Score and treats equal scores as equal.
    /// </summary>
    private class ScoreOrderingClass : IComparer<SocialFriendScore>
    {
        public int Compare(SocialFriendScore friend1, SocialFriendScore friend2)
        {
            if (friend1.Score > friend2.Score)
                return 1;
            if (friend2.Score > friend1.Score)
                return -1;
            
            return 0;
        }
    }

	private FriendsList list;
	private Transform container;    
	private Transform loginBtn;      
	private Animator anim;

	private bool socialConnected = false;

    //Level selected to be either started or finished..
    private LevelEntity activeLevel;
	/// <summary>
	/// Reused by GetFriendsList, which clears and refills it on every call, so the list it returns
	/// is this same shared instance.
	/// </summary>
	List<SocialFriendScore> friendsList = new List<SocialFriendScore>();

	void Awake () {
		// The child names "Container", "ActionsObject" and "LoginFB" must exist in the hierarchy,
		// or the lookups that follow dereference null.
		container = transform.FindChild("Container");
		list = container.FindChild("ActionsObject").GetComponent<FriendsList>();
		loginBtn = transform.FindChild("LoginFB");
		anim = gameObject.GetComponent<Animator>();

        GlobalEventManager.AddListener(GlobalEvent.SOCIAL_FRIENDS_DATA_UPDATED, this.UpdateContent);
        GlobalEventManager.AddListener<LevelEntity>(GlobalEvent.START_LEVEL, this.ShowForStart);
		GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, this.ShowForFinished);

		GlobalEventManager.AddListener(GlobalEvent.UI_START_LEVEL_POPUP_CLOSED, this.HideWithAnimation);
		GlobalEventManager.AddListener(GlobalEvent.UI_FINISHED_LEVEL_POPUP_CLOSED, this.HideWithAnimation);

		//If the friends displayed are from a login source...
		GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, this.OnSocialNetworkConnected);
	}

	void Start() {
		anim.SetBool ("Show", false);
	}

	void OnDestroy()
	{
        GlobalEventManager.RemoveListener(GlobalEvent.SOCIAL_FRIENDS_DATA_UPDATED, this.UpdateContent);
		GlobalEventManager.RemoveListener<LevelEntity>(GlobalEvent.START_LEVEL, this.ShowForStart);
        GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, this.ShowForFinished);

		GlobalEventManager.RemoveListener(GlobalEvent.UI_START_LEVEL_POPUP_CLOSED, this.HideWithAnimation);
		GlobalEventManager.RemoveListener(GlobalEvent.UI_FINISHED_LEVEL_POPUP_CLOSED, this.HideWithAnimation);

		GlobalEventManager.RemoveListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, this.OnSocialNetworkConnected);
	}


    /// <summary>
    /// Rebuilds the list for activeLevel when friend data changes, but only while the panel's
    /// GameObject is active.
    /// </summary>
    private void UpdateContent()
    {
        if (this.gameObject.activeSelf)
        {
            list.RemoveAllCells();
            list.ResetScroll();
            List<SocialFriendScore> friendScores = GetFriendsList(activeLevel);
            list.FriendsScores(friendScores);
        }
    }

	void ShowForStart(LevelEntity level) {
		activeLevel = level;
		// The list is refilled only when a social network is connected; otherwise the old cells
		// stay and only visibility changes.
		if (socialConnected) {
			list.RemoveAllCells();
			list.ResetScroll();
            List<SocialFriendScore> friendScores = GetFriendsList(level);
            list.FriendsScores(friendScores);
		}

		// An inactive panel is activated rather than animated; an active one is shown by setting
		// the "Show" flag.
		if (!this.gameObject.activeSelf) {
			this.gameObject.SetActive(true);
		} else {
			anim.SetBool("Show", true);
		}
	}

    void ShowForFinished(LevelEntity level, LevelStatus levelStatus)
    {
		// Challenge levels do not open the panel at all.
		if (levelStatus.ChallangeLevel)
			return;

		// The finished path records the level but does not rebuild the list.
		activeLevel = level;
        if (!this.gameObject.activeSelf)
        {
			this.gameObject.SetActive(true);
        }
		else
		{
			anim.SetBool("Show", true);
		}
    }

	private void HideWithAnimation() {
		anim.SetBool ("Show", false);
	}

	private void HidePanel() {
		if (this.gameObject.activeSelf) {
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A true connectionStatus hides the login button and shows the container, and a false one does
	/// the reverse.
	/// </summary>
	private void OnSocialNetworkConnected(string networkName, bool isManual, bool connectionStatus) {
		socialConnected = connectionStatus;

		loginBtn.gameObject.SetActive (!socialConnected);
		container.gameObject.SetActive (socialConnected);
	}

    /// <summary>
    /// Ranks follow the order of the level's list in UsersLevelsMap, not the scores; with three
    /// friends, ranks are 1 to 3.
    /// </summary>
    private List<SocialFriendScore> GetFriendsList(LevelEntity level)
    {
        friendsList.Clear();

        bool isContainPlayer = false;

        int location = 0;
        
        if (SocialGlobalData.UsersLevelsMap.ContainsKey(level.Id))
        {
            List<SocialUser> friends = SocialGlobalData.UsersLevelsMap[level.Id];
            
            for(location = 0; location < friends.Count; location++)
            {
                SocialUser currentFriend = friends[location];
                friendsList.Add(SocialFriendScore.CreateInstance(
                        currentFriend.UserId, currentFriend.FirstName, 
                        currentFriend.GetLevelScore(level.Id), 
                        location + 1
                        ));
                // Marks whether the player already appears among the level's users, so the player
                // is not added twice.
                isContainPlayer |= currentFriend.UserId == SocialGlobalData.Player.UserId;
            }
        }

        // When the player is missing, they are appended with score 0 and the next rank: 4 after
        // three friends, or 1 when the level has no entry in the map.
        if (!isContainPlayer)
        {
            friendsList.Add(SocialFriendScore.CreateInstance(SocialGlobalData.Player.UserId, 
                SocialGlobalData.Player.FirstName, 
                0, 
                location + 1));
        }
        
        return friendsList;
    }

	/// <summary>
	/// Shows the loading indicator first, then asks for a connection to the network named in
	/// GameProperties.CURRENT_NETWORK.
	/// </summary>
	public void ConnectToSocial() {
		GlobalEventManager.Broadcast (GlobalEvent.UI_SHOW_LOADING);
		GlobalEventManager.Broadcast<string>(GlobalEvent.CONNECT_SOCIAL_NETWORK, GameProperties.CURRENT_NETWORK);
	}
}
