/*
 * Connects the game to Facebook and a GameSparks backend, keeping shared social state (users,
 * per-level leaderboards, cached pictures) in SocialGlobalData. Awake subscribes handlers to
 * GlobalEventManager events and starts SDK init. Login is a callback chain: Facebook login,
 * profile fetch, GameSparks authorization, progress sync, friends, then app requests. Any failure
 * broadcasts SOCIAL_NETWORK_CONNECTED with false flags. A repeating 3-second check enforces a
 * 120-second timeout on manual login. Level results are merged into per-level lists sorted by
 * score. Received gifts are consumed, and ask-for requests are answered one item type at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Facebook;
using Facebook.MiniJSON;
using Facebook.Unity;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class SocialManager : MonoBehaviour
{
	/// <summary>
	/// Read permissions passed to interactive login; filled in Awake before Init can start any
	/// login.
	/// </summary>
	private List<string> FBPermissions;
	/// <summary>
	/// True when login resumed an existing session. UserSynched passes !autoConnect so an automatic
	/// login does not show the login loading screen.
	/// </summary>
	private bool autoConnect;
	
	/// <summary>
	/// Seconds counted by CheckForConnection since a manual login began; reset by LoginFailed and
	/// Logout.
	/// </summary>
	private float connectionTimeOutValue = 0f;
	/// <summary>
	/// With a 3-second step the timeout fires on the 40th check (40 × 3 = 120).
	/// </summary>
	private float CONNECTION_TIME_OUT_MAX = 120f;

	// Use this for initialization
	void Awake () 
	{
		FBPermissions = new List<string>();
		FBPermissions.Add("email");
		FBPermissions.Add("user_friends");
		
		// Handlers are registered before Init so they exist once the login chain starts; OnDestroy
		// removes the same set.
		AddListenersToSocialManager();
		Init();
	}
	
	
	private void AddListenersToSocialManager()
	{
		GlobalEventManager.AddListener(GlobalEvent.REQUEST_LIVE, AskForLives);
		GlobalEventManager.AddListener(GlobalEvent.REQUEST_SPIN, AskForSpins);
		GlobalEventManager.AddListener(GlobalEvent.REQUEST_KEY, AskForKeys);
		GlobalEventManager.AddListener(GlobalEvent.QUERY_SOCIAL_GIFTS_AND_REQUESTS, LoadAllRequests);
		
		GlobalEventManager.AddListener<string>(GlobalEvent.DISCONNECT_SOCIAL_NETWORK, Logout);
		GlobalEventManager.AddListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, LevelFinished);
		
		GlobalEventManager.AddListener<string>(GlobalEvent.CONNECT_SOCIAL_NETWORK, ConnectToSocial);
		GlobalEventManager.AddListener<LevelEntity>(GlobalEvent.SYNC_LEVEL_TO_SOCIAL, SyncLevelEntityToSocial);
		GlobalEventManager.AddListener<List<SocialRequest>>(GlobalEvent.REPLY_TO_SOCIAL_REQUEST, AcceptSocialRequests);
		GlobalEventManager.AddListener<string>(GlobalEvent.SOCIAL_USER_PROGRESS_RESULT, UpdateSocialLevelList);
		GlobalEventManager.AddListener<string, int, LoadPictureCallback>(GlobalEvent.SOCIAL_LOAD_PICTURE, LoadPicture);
		
		GlobalEventManager.AddListener<float>(GlobalEvent.UPDATE_COMPETITION_SCORE, UpdateCompetitionScore);
	}

	/// <summary>
	/// Adds one user's scores to UsersLevelsMap. Each level in LevelData gets a list if missing,
	/// but the user joins it only with a score above -1, meaning a completed level. Lists sort by
	/// that level's score, highest first, and the local player wins ties: scores 300, 500 (player),
	/// 500 sort as player, other 500, 300.
	/// </summary>
	private void UpdateSocialLevelList(string socialUserId)
	{
		SocialUser socialUser = SocialGlobalData.GetSocialUser(socialUserId);
		foreach (KeyValuePair<int, int> entry in socialUser.LevelData)
		{
			if (!SocialGlobalData.UsersLevelsMap.ContainsKey(entry.Key))
			{
				SocialGlobalData.UsersLevelsMap[entry.Key] = new List<SocialUser>();
			}
			if (socialUser.GetLevelScore(entry.Key) > -1)
			{
				List<SocialUser> friendsLevelsData = SocialGlobalData.UsersLevelsMap[entry.Key];
				// Removing before adding keeps each user at most once per level list when progress
				// arrives more than once.
				friendsLevelsData.Remove(socialUser);
				friendsLevelsData.Add(socialUser);
			
				friendsLevelsData.Sort((SocialUser userX, SocialUser userY) => { 
	               	if(userX == userY) 
					{
						return 0;                
					}
					if (userX.GetLevelScore(entry.Key) > userY.GetLevelScore(entry.Key))
					{
						return -1;
					}
					if (userX.GetLevelScore(entry.Key) < userY.GetLevelScore(entry.Key))
					{
						return 1;
					}
					if(userX.UserId == SocialGlobalData.Player.UserId)
					{
						return -1;
					}
					if(userY.UserId == SocialGlobalData.Player.UserId)
					{
						return 1;
					}
		            return 0; 
		        });
			}
		}
		GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_FRIENDS_DATA_UPDATED);
	}
	
	
	/// <summary>
	/// Invoke calls AutoLogin by its name string after a 0.5-second delay, so renaming that method
	/// breaks this call without a compile error.
	/// </summary>
	private void Init()
	{
		if (!FB.IsInitialized) 
		{
            FB.Init(OnInitCallback, null);
        }
		else
		{
			Invoke("AutoLogin", 0.5f);
		}
	}
	
	void OnInitCallback()
	{
		if(FB.IsInitialized)
		{
			Invoke("AutoLogin", 0.5f);
		}
		else
		{
			// An SDK init failure is reported like a failed login: not connected, no loading
			// screen.
			autoConnect = false;
			GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_NETWORK_CONNECTED, GameProperties.CURRENT_NETWORK, false, false);
		}
	}
	
	/// <summary>
	/// Only resumes an existing Facebook session and never shows a login dialog. GameSparksUnity is
	/// added before the profile fetch so the backend component exists for the authorization step.
	/// </summary>
	private void AutoLogin()
	{
		FB.ActivateApp();
		if(FB.IsLoggedIn)
		{
			autoConnect = true;
			gameObject.AddComponent<GameSparksUnity>();
			GetLoggedInUserInformation();
			return;
		}
		else
		{
			autoConnect = false;
			GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_NETWORK_CONNECTED, GameProperties.CURRENT_NETWORK, false, false);
		}
	}	

	private void ConnectToSocial(string network)
	{
		ConnectToFB();
	}
	
	/// <summary>
	/// The repeating check is stopped by LoginFailed, UserSynched or Logout; calling this again
	/// while a check runs starts a second repeat.
	/// </summary>
	private void ConnectToFB()
	{
		FB.LogInWithReadPermissions(FBPermissions, FBConnected);
		InvokeRepeating("CheckForConnection", 3f, 3f);
	}

	/// <summary>
	/// Once the counter reaches 120, LoginFailed resets it and cancels this repeat.
	/// </summary>
	private void CheckForConnection()
	{
		connectionTimeOutValue += 3f;

		if(connectionTimeOutValue >= CONNECTION_TIME_OUT_MAX)
		{
			LoginFailed();
		}
	}

	/// <summary>
	/// A null, cancelled, failed or empty result ends in Logout with manual false; only a non-empty
	/// raw result continues. The component is added only if missing, since AutoLogin may already
	/// have added it.
	/// </summary>
	private void FBConnected(IResult result)
	{
		if(result == null)
		{
			Logout(GameProperties.CURRENT_NETWORK, false);
			return;
		}

		if(result.Cancelled || !string.IsNullOrEmpty(result.Error))
		{
			Logout(GameProperties.CURRENT_NETWORK, false);
		}
		else if(!string.IsNullOrEmpty(result.RawResult))
		{
			if(gameObject.GetComponent<GameSparksUnity>() == null)
			{
				gameObject.AddComponent<GameSparksUnity>();
			}
			GetLoggedInUserInformation();
		}
		else
		{			
			Logout(GameProperties.CURRENT_NETWORK, false);
		}
	}
	
	private void GetLoggedInUserInformation()
	{
        FB.API("me?fields=id,name,email", HttpMethod.GET, LoggedInUserInfoResult);
	}
	
	/// <summary>
	/// Builds the player from name, id and optional email. An existing SocialUsers entry with the
	/// same id is kept, but Player is set to the new object. GameSparks authorization then
	/// continues in UserAuthrized or ends in LoginFailed.
	/// </summary>
	private void LoggedInUserInfoResult(IResult result)
	{
		if(!result.Cancelled && string.IsNullOrEmpty(result.Error))
		{	
			Dictionary<string, object> dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			SocialUser currentUser = new SocialUser();
			currentUser.Name = dict["name"].ToString();
			currentUser.UserId = dict["id"].ToString();
			if(dict.ContainsKey("email"))
			{
				currentUser.Email = dict["email"].ToString();
			}
			if(!SocialGlobalData.SocialUsers.ContainsKey(currentUser.UserId))
			{
				SocialGlobalData.SocialUsers.Add(currentUser.UserId, currentUser);
			}
			SocialGlobalData.Player = currentUser;
			SGameSparkManagr.Instance.AuthorizePlayer(UserAuthrized, LoginFailed);
		}
		else
		{
			LoginFailed();
		}
	}
	
	/// <summary>
	/// Continues only when the returned id is not "TAKEN" and equals Player.ExtraId; any other
	/// value fails the login.
	/// </summary>
	private void UserAuthrized(string gsUserIdReturned)
	{
		if(gsUserIdReturned != "TAKEN" && gsUserIdReturned == SocialGlobalData.Player.ExtraId)
		{
			SGameSparkManagr.Instance.GetUserProgress(gsUserIdReturned, SocialGlobalData.Player, UserSynched, LoginFailed);
			return;
		}
		LoginFailed();
	}
	
	private void LoginFailed()
	{
		autoConnect = false;
		connectionTimeOutValue = 0f;
		CancelInvoke("CheckForConnection");
		GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_NETWORK_CONNECTED, GameProperties.CURRENT_NETWORK, false, false);
	}

	/// <summary>
	/// Cancels the timeout, announces the connection, requests the competition score and starts the
	/// friends fetch. It then broadcasts SOCIAL_USER_PROGRESS_RESULT, which UpdateSocialLevelList
	/// handles to place the player in the level lists.
	/// </summary>
	private void UserSynched(string userId)
	{
		CancelInvoke("CheckForConnection");
		GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_NETWORK_CONNECTED, GameProperties.CURRENT_NETWORK, !autoConnect, true); // in case of auto connect there is no need to show the login loading screen
		SGameSparkManagr.Instance.GetUserCompetitionScore();
		// get fb friends
		GetFriends();
		GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_USER_PROGRESS_RESULT, userId);
	}
	
	private void GetFriends()
	{
		FB.API("/me/friends/", HttpMethod.GET, FriendsResult);
	}
	
	/// <summary>
	/// Each friend is stored in SocialUsers if new and queried on GameSparks under its "fb_" name.
	/// LoadAllRequests runs even when the friends call fails.
	/// </summary>
	private void FriendsResult(IResult result)
	{
        if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
        {
			Dictionary<string, object> dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			List<object> data = (List<object>)(dict["data"]);
			for(int i = 0; i < data.Count; ++i)
			{
				Dictionary<string, object> d = (Dictionary<string, object>)(data[i]);
				SocialUser friend = new SocialUser();
				friend.Name = d["name"].ToString();
				friend.UserId = d["id"].ToString();
				if(!SocialGlobalData.SocialUsers.ContainsKey(friend.UserId))
				{
					SocialGlobalData.SocialUsers.Add(friend.UserId, friend);
				}
				SGameSparkManagr.Instance.QueryPlayerFromSocial(friend.GetGameSparkCreatedName(), friend);
			}
        }
		LoadAllRequests();
	}
	
	private void Logout(string network)
	{
		Logout(network, true);
	}
	
	/// <summary>
	/// Clears users, leaderboards and timeout state; manual is forwarded as the loading-screen
	/// flag. The one-argument overload, used by the disconnect event, passes true.
	/// </summary>
	private void Logout(string network, bool manual = true)
	{
        FB.LogOut();
		SocialGlobalData.SocialUsers.Clear();
		SocialGlobalData.UsersLevelsMap.Clear();
		autoConnect = false;
		connectionTimeOutValue = 0f;
		CancelInvoke("CheckForConnection");
		GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_NETWORK_CONNECTED, GameProperties.CURRENT_NETWORK, manual, false); // in case of auto connect there is no need to show the login loading screen
	}	
	
	/// <summary>
	/// Ignored when logged out, when level.Status is false, or for challenge levels. AddLevelData
	/// keeps the player's best score, so a worse replay does not lower the player's place in the
	/// sort below.
	/// </summary>
	private void LevelFinished(LevelEntity level, LevelStatus levelStatus)
	{
		if(!FB.IsLoggedIn || !level.Status || levelStatus.ChallangeLevel)
		{
			return;
		}
		SGameSparkManagr.Instance.UpdateUserProgressSpark(level);
		
		if(!SocialGlobalData.UsersLevelsMap.ContainsKey(level.Id))
		{
			SocialGlobalData.UsersLevelsMap[level.Id] = new List<SocialUser>();
		}
		SocialGlobalData.Player.AddLevelData(level.Id, level.Score);
		List<SocialUser> friendsLevelsData = SocialGlobalData.UsersLevelsMap[level.Id];
		if(friendsLevelsData.Contains(SocialGlobalData.Player))
		{
			friendsLevelsData.Remove(SocialGlobalData.Player);
		}
		friendsLevelsData.Add(SocialGlobalData.Player);
		
		friendsLevelsData.Sort((SocialUser userX, SocialUser userY) => { 
               if(userX == userY) 
				{
					return 0;                
				}
				if (userX.GetLevelScore(level.Id) > userY.GetLevelScore(level.Id))
				{
					return -1;
				}
				if (userX.GetLevelScore(level.Id) < userY.GetLevelScore(level.Id))
				{
					return 1;
				}
				if(userX.UserId == SocialGlobalData.Player.UserId)
				{
					return -1;
				}
				if(userY.UserId == SocialGlobalData.Player.UserId)
				{
					return 1;
				}
	            return 0; 
	        });
		GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_FRIENDS_DATA_UPDATED);
	}
	
	private void SyncLevelEntityToSocial(LevelEntity level)
	{
		if(!FB.IsLoggedIn)
		{
			return;
		}
		SGameSparkManagr.Instance.UpdateUserProgressSpark(level);
	}
	
	void ProgressSent(IResult result)
	{
		Debug.Log(result.RawResult);
		Debug.Log(result.Error);
	}
	
	private void AskForLives ()
	{
		AskItemFromAll(GameProperties.ASK_FOR_LIFE, GameProperties.LIFE_ID, GameProperties.ASK_FRIENDS_FOR_LIFE_TITLE);
	}
	
	private void AskForSpins()
	{
		AskItemFromAll(GameProperties.ASK_FOR_SPIN, GameProperties.SPIN_ID, GameProperties.ASK_FRIENDS_FOR_SPIN_TITLE);
	}
	
	private void AskForKeys()
	{
		AskItemFromAll(GameProperties.ASK_FOR_KEY, GameProperties.KEY_ID, GameProperties.ASK_FRIENDS_FOR_KEY_TITLE);
	}
	
	/// <summary>
	/// When logged out this starts a login instead, and the ask is not sent by this call once login
	/// completes.
	/// </summary>
	private void AskItemFromAll(string message, string itemId, string dialogTitle)
	{
		if(IsSocialNetworkReady())
		{
			FB.AppRequest(message, OGActionType.ASKFOR, itemId, null, itemId, dialogTitle , null);
		}
		else
		{
			ConnectToFB();
		}
	}

	private bool IsSocialNetworkReady()
	{
		return FB.IsLoggedIn;
	}
	
	/// <summary>
	/// Queries pending app requests; when logged out it starts a login instead.
	/// </summary>
	private void LoadAllRequests()
	{
		if(IsSocialNetworkReady())
		{
			FB.API("me/apprequests?fields=id,from,action_type,data,message,object", HttpMethod.GET, 
				(IGraphResult result) =>
				{
					RequestsReceived(result);
				}
			);
		}
		else
		{
			ConnectToFB();
		}
	}
	
	/// <summary>
	/// GIFTS_COUNT carries the total number of requests of every action type. A failed query
	/// broadcasts SOCIAL_RESPONSE_ERROR with an empty string.
	/// </summary>
	private void RequestsReceived(IResult result)
	{
		if(!result.Cancelled && string.IsNullOrEmpty(result.Error))
		{
			Dictionary<string, object> dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			List<object> data = dict["data"] as List<object>;
			GlobalEventManager.Broadcast(GlobalEvent.GIFTS_COUNT, data.Count);
			List<SocialRequest> requests = new List<SocialRequest>();
			for(int i = 0; i < data.Count; ++i)
			{
				dict = data[i] as Dictionary<string, object>;
				SocialRequest request = new SocialRequest(dict);
				requests.Add(request);
			}
			GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_GIFTS_AND_REQUESTS, requests);
		}
		else
		{
			GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_RESPONSE_ERROR, string.Empty);
		}
	}
	
	/// <summary>
	/// "send" requests are received gifts. Each is deleted on Facebook, and on success the matching
	/// gift event is broadcast. An unknown item id is deleted without a broadcast. Every other
	/// action type is grouped by ObjectID and answered through ReplyToSocialRequests.
	/// </summary>
	public void AcceptSocialRequests(List<SocialRequest> requests)
	{
		Dictionary<string, List<SocialRequest>> requestsByObjectType = new Dictionary<string, List<SocialRequest>>();
		// loop through all requests
		foreach(SocialRequest request in requests)
		{
			if(request.ActionType.Equals("send"))
			{
				// delete the request then add item
				FB.API("/" + request.ID, HttpMethod.DELETE, 
					(IGraphResult result) =>
					{
						if(!result.Cancelled && string.IsNullOrEmpty(result.Error))
						{
							if(request.ObjectID.Equals(GameProperties.LIFE_ID))
							{
								GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_LIFE_GIFT, request.ID, request.FromUserID);
							}
							else if(request.ObjectID.Equals(GameProperties.KEY_ID))
							{
								GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_KEY_GIFT, request.ID, request.FromUserID);
							}
							else if(request.ObjectID.Equals(GameProperties.SPIN_ID))
							{
								GlobalEventManager.Broadcast(GlobalEvent.SOCIAL_SPIN_GIFT, request.ID, request.FromUserID);
							}
						}
					}
				);
			}
			else
			{
				if(!requestsByObjectType.ContainsKey(request.ObjectID))
				{
					requestsByObjectType.Add(request.ObjectID, new List<SocialRequest>());
				}
				requestsByObjectType[request.ObjectID].Add(request);
			}
		}
		ReplyToSocialRequests(requestsByObjectType);
	}
	
	/// <summary>
	/// Handles one item type per call. It takes the first key and sends one SEND dialog to everyone
	/// who asked for that item. On success it deletes their requests. It then removes the key and
	/// recurses from the callback, so dialogs appear one after another. A cancelled dialog still
	/// moves on but leaves those requests in place.
	/// </summary>
	private void ReplyToSocialRequests(Dictionary<string, List<SocialRequest>> requestsByObjectType)
	{
		if(requestsByObjectType.Count == 0)
		{
			return;
		}
		
		string objectId;
		Dictionary<string, List<SocialRequest>>.KeyCollection.Enumerator objectIdEnum = requestsByObjectType.Keys.GetEnumerator();
		objectIdEnum.MoveNext();			
		objectId = objectIdEnum.Current;
		
		List<SocialRequest> requests = requestsByObjectType[objectId];
		List<string> ids = new List<string>();
		foreach(SocialRequest s in requests)
		{
			ids.Add(s.FromUserID);
		}
		FB.AppRequest(GameProperties.SEND_GIFTS_FOR_FRIENDS, OGActionType.SEND, objectId, ids, objectId, GameProperties.SEND_GIFTS_FOR_FRIENDS_TITLE,
			(IAppRequestResult result) =>
			{
				if(!result.Cancelled && string.IsNullOrEmpty(result.Error))
				{
					foreach(SocialRequest r in requests)
					{
						FB.API("/" + r.ID, HttpMethod.DELETE, null);
					}
				}
				requestsByObjectType.Remove(objectId);
				ReplyToSocialRequests(requestsByObjectType);
			}
		);
	}
	
	private void GenericShare(string message)
	{
		if(IsSocialNetworkReady())
		{
			FB.AppRequest(message, null, null, null, null, string.Empty, string.Empty , null);
		}
		else
		{
			ConnectToFB();
		}
	}
	
	void OnDestroy()
	{
		RemoveListenerFromSocialManager();
	}
	
	private void UpdateCompetitionScore(float score)
	{
		if(IsSocialNetworkReady())
		{
			SGameSparkManagr.Instance.UpdateUserCompetitionScoreSpark(score);
		}
	}
	
	private void RemoveListenerFromSocialManager()
	{
		GlobalEventManager.RemoveListener(GlobalEvent.REQUEST_LIVE, AskForLives);
		GlobalEventManager.RemoveListener(GlobalEvent.REQUEST_SPIN, AskForSpins);
		GlobalEventManager.RemoveListener(GlobalEvent.REQUEST_KEY, AskForKeys);
		GlobalEventManager.RemoveListener(GlobalEvent.QUERY_SOCIAL_GIFTS_AND_REQUESTS, LoadAllRequests);
		
		GlobalEventManager.RemoveListener<string>(GlobalEvent.DISCONNECT_SOCIAL_NETWORK, Logout);
		GlobalEventManager.RemoveListener<LevelEntity, LevelStatus>(GlobalEvent.LEVEL_FINISHED, LevelFinished);
		
		GlobalEventManager.RemoveListener<string>(GlobalEvent.CONNECT_SOCIAL_NETWORK, ConnectToSocial);
		GlobalEventManager.RemoveListener<LevelEntity>(GlobalEvent.SYNC_LEVEL_TO_SOCIAL, SyncLevelEntityToSocial);
		GlobalEventManager.RemoveListener<List<SocialRequest>>(GlobalEvent.REPLY_TO_SOCIAL_REQUEST, AcceptSocialRequests);
		GlobalEventManager.RemoveListener<string>(GlobalEvent.SOCIAL_USER_PROGRESS_RESULT, UpdateSocialLevelList);
		GlobalEventManager.RemoveListener<string, int, LoadPictureCallback>(GlobalEvent.SOCIAL_LOAD_PICTURE, LoadPicture);
		
		GlobalEventManager.RemoveListener<float>(GlobalEvent.UPDATE_COMPETITION_SCORE, UpdateCompetitionScore);
	}
	
	
	#region FB Pictures
	public delegate void LoadPictureCallback(Texture texture, string friendId);
	/// <summary>
	/// A cached texture is returned at once. Otherwise the Graph picture query with redirect=false
	/// returns JSON holding the image url, which the coroutine downloads. A Graph error calls back
	/// with a null texture.
	/// </summary>
	private void LoadPicture(string friendId, int dimension, LoadPictureCallback callback)
	{
		if(SocialGlobalData.CachedImages.ContainsKey(friendId))
		{
			callback.Invoke(SocialGlobalData.CachedImages[friendId], friendId);
		}
		else
		{
			string url = GetPictureURL(friendId, dimension, dimension, null);
			FB.API(url, HttpMethod.GET, 
				(IGraphResult result) =>
				{
					if(result.Error != null)
					{
						callback.Invoke(null, friendId);
						return;
					}
					string imageUrl = DeserializePictureURLString(result.RawResult);
					StartCoroutine(LoadPictureEnumerator(friendId, imageUrl, url, callback));
				}
			);	
		}
	}
	
	/// <summary>
	/// The texture is cached only when the download has no error and no entry exists yet. The
	/// callback receives the texture even after a download error.
	/// </summary>
	private  IEnumerator LoadPictureEnumerator(string friendId, string url, string queredUrl, LoadPictureCallback callback)
	{
        WWW www = new WWW(url);
        yield return www;

		Texture2D texture = www.texture;
		if(string.IsNullOrEmpty(www.error) && !SocialGlobalData.CachedImages.ContainsKey(friendId))
		{
			SocialGlobalData.CachedImages.Add(friendId, texture);
		}
		www.Dispose();
		callback(texture, friendId);
	}
	
	/// <summary>
	/// For fbid "123" and size 50 the result is
	/// "/123/picture?g&amp;width=50&amp;height=50&amp;redirect=false". The query always contains
	/// redirect=false, so it is never empty.
	/// </summary>
	static string GetPictureURL(string fbid, int? width = null, int? height = null, string type = null)
    {
        string url = string.Format("/{0}/picture", fbid);
        string query = width != null ? "&width=" + width.ToString() : "";
        query += height != null ? "&height=" + height.ToString() : "";
        query += type != null ? "&type=" + type : "";
        query += "&redirect=false";

        if (query != "") url += ("?g" + query);
        return url;
    }
	
	public static string DeserializePictureURLString(string response)
    {
        return DeserializePictureURLObject(Json.Deserialize(response));
    }

    /// <summary>
    /// Expects an object whose "data" entry is an object; returns its "url" or null when absent.
    /// </summary>
    public static string DeserializePictureURLObject(object pictureObj)
    {
        object urlH;
        var picture = (Dictionary<string, object>)(((Dictionary<string, object>)pictureObj))["data"];
        if (picture.TryGetValue("url", out urlH))
        {
            return (string)urlH;
        }

        return null;
    }
	#endregion
}

public class SocialRequest
{
	/// <summary>
	/// Reads id, action_type, from.id and data, which holds the item id; a missing key throws.
	/// </summary>
	public SocialRequest (Dictionary<string, object> dict)
	{
		ID = dict["id"].ToString();
		ActionType = dict["action_type"].ToString();
		Dictionary<string, object> fromDict = dict["from"] as Dictionary<string, object>;
		FromUserID = fromDict["id"].ToString();
		ObjectID = dict["data"].ToString();
	}
	
	public string ID {get; set;}
	public string FromUserID {get; set;}
	public string ActionType {get; set;}
	public string ObjectID {get; set;}
}

public class SocialUser
{
	/// <summary>
	/// Level id mapped to best score; an incomplete level parsed by PraseLevel is stored as -1.
	/// </summary>
	public Dictionary<int, int> LevelData = new Dictionary<int, int>();

	public string UserId {get; set;}
	public string Name {get; set;}
	public string FirstName{get{return Name.Split(' ')[0];}}
	public string Email {get; set;}
	public int LatestLevelId{get; private set;}
	public string ExtraId {get; set;}
	
	/// <summary>
	/// Keeps the higher score: with 300 stored, 200 leaves 300 and 450 replaces it.
	/// </summary>
	public void AddLevelData(int id, int score)
	{
		if(LevelData.ContainsKey(id))
		{
			if(LevelData[id] < score)
			{
				LevelData[id] = score;
			}
		}
		else
		{
			LevelData[id] = score;
		}
	}
	
	/// <summary>
	/// -1 means no data; leaderboard code treats it as not on the list.
	/// </summary>
	public int GetLevelScore(int levelId)
	{
		if(LevelData.ContainsKey(levelId))
		{
			return LevelData[levelId];
		}
		return -1;
	}
	
	/// <summary>
	/// Name under which GameSparks is queried for this user in FriendsResult.
	/// </summary>
	public string GetGameSparkCreatedName()
	{
		return "fb_" + UserId;
	}
	
	/// <summary>
	/// The level number is the text after the first underscore, so "level_12" gives 12; without an
	/// underscore the whole name is parsed. The score counts only when "complete" is "1", otherwise
	/// -1 is stored. LatestLevelId keeps the highest number seen.
	/// </summary>
	public void PraseLevel(string levelName, Dictionary<string, object> itemData)
	{
		int levelNumber = System.Convert.ToInt32(levelName.Substring(levelName.IndexOf('_') + 1));
		if(levelNumber > LatestLevelId)
		{
			LatestLevelId = levelNumber;
		}
		
		string complete = string.Empty;
		string score = "0";
		foreach(KeyValuePair<string, object> entry in itemData)
		{
			if(entry.Key.Equals("complete"))
			{
				complete = entry.Value.ToString();
			}
			if(entry.Key.Equals("score"))
			{
				score = entry.Value.ToString();
			}
		}
		int finalScore = -1;
		if(complete == "1")
		{
			finalScore = System.Convert.ToInt32(score);
		}
		AddLevelData(levelNumber, finalScore);
	}
}
