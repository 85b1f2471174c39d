/*
 * Drives two-player real-time challenges over iOS Game Center and forwards achievement and
 * leaderboard calls to it. InstallListeners wires Game Center invitation and match events to the
 * handlers below. Once a match starts, each side sends a random level number, the larger is
 * chosen, and that level is loaded and announced with an "sl_" message. Finished scores travel as
 * "<id>$*pj_<name>_<score>" strings, are recorded in challangeManager, and lead to a win, loss or
 * tie through the BroadCast methods. Inherited fields such as currentMatchingLevel,
 * levelFinishedStatus, LevelTerminated and ContenderDisconnected carry match state between
 * handlers, and LeaveMatch resets them when the main scene loads again.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public class IOSGameCenterManager : AbstractGameCenterManager
{
	/// <summary>
	/// Random level number this device proposed in its "wantedtostartlevel_" message. -1 means none
	/// has been sent yet, and StartActualGame runs only once both this and otherPlayerRand differ
	/// from -1.
	/// </summary>
	private int ourRand = -1;
	/// <summary>
	/// Level number proposed by the opponent, taken from a "wantedtostartlevel_" message whose
	/// sender id differs from the local one; -1 until one arrives.
	/// </summary>
	private int otherPlayerRand = -1;
	
	public IOSGameCenterManager()
	{
	}
	
	/// <summary>
	/// Game Center events reach this class only through these subscriptions, so this must run
	/// before any match activity; calling it twice adds each handler twice.
	/// </summary>
	public override void InstallListeners()
	{
		GameCenterInvitations.ActionPlayerRequestedMatchWithRecipients += HandleActionPlayerRequestedMatchWithRecipients;
		GameCenterInvitations.ActionInviteeResponse += HandleActionInviteeResponse;
		GameCenterInvitations.ActionPlayerAcceptedInvitation += HandleActionPlayerAcceptedInvitation;
		
		GameCenter_RTM.ActionMatchStarted += HandleActionMatchStarted;
		GameCenter_RTM.ActionMatchFailed += MatchFailed;
		GameCenter_RTM.ActionPlayerStateChanged += HandleActionPlayerStateChanged;
		
		GameCenter_RTM.ActionDataSendError += HandleActionDataSendError;
		GameCenter_RTM.ActionDataReceived += HandleActionDataReceived;
	}
	
	/// <summary>
	/// An accepted invite only broadcasts acceptance. Any other response closes the waiting dialog,
	/// and the rejection event fires only when challangeManager already holds at least one player.
	/// </summary>
	private void HandleActionInviteeResponse (GK_Player player, GK_InviteRecipientResponse invitationResponse)
	{
		Debug.Log (" ***** HandleActionInviteeResponse " + invitationResponse);
		if (invitationResponse == GK_InviteRecipientResponse.Accepted) {
			GlobalEventManager.Broadcast<string>(GlobalEvent.RTG_CHALLANGE_ACCEPTED, "IOS device");
		} else {
			HideWaitingDialog ();
			if (challangeManager.GetPlayersCount() > 0) {
				GlobalEventManager.Broadcast<string>(GlobalEvent.RTG_CHALLANGE_REJECTED, "IOS rejection");
			}
		}
	}
	
	void MatchFailed (ISN_Error error)
	{
		HideWaitingDialog ();
	}
	
	/// <summary>
	/// Matchmaking opens only when Game Center is both initialized and authenticated; otherwise a
	/// login message is shown instead.
	/// </summary>
	public override void ShowFindCompetitors()
	{
		if (!GameCenterManager.IsInitialized || !GameCenterManager.IsPlayerAuthenticated) {
			GlobalEventManager.Broadcast<string>(GlobalEvent.SHOW_ERROR_MESSAGE, "Login to Game Centre to enable multiplayer mode");
			return;
		}
		
		IOSShowUsersToPlayWith();
	}
	
	/// <summary>
	/// Opens the native matchmaker for exactly two players. When the friends list is non-empty,
	/// only its first entry is passed as a suggested invitee; otherwise an empty array is passed
	/// rather than null.
	/// </summary>
	public void IOSShowUsersToPlayWith() {
		int minPlayers = 2;
		int maxPlayers = 2;
		
		string message = "Lets play some Billiards ";
		
		string levelname = Application.loadedLevelName;
		if (levelname == GameProperties.LEVEL_SCENE) 
		{
			message = "Lets play some Billiards";
		}
		
		string [] friends = null;
		if(GameCenterManager.FriendsList.Count > 0)
		{
			friends = new [] {GameCenterManager.FriendsList[0]};
		}
		else
		{
			friends = new string[]{};
		}
		
		ISN_Singleton<GameCenter_RTM>.Instance.FindMatchWithNativeUI(minPlayers, maxPlayers, message, friends);
	}
	
	public void CancelSearch() {
		ISN_Singleton<GameCenter_RTM>.Instance.CancelMatchSeartch();
	}
	
	/// <summary>
	/// On success, this device first sends its own random level proposal so the opponent can
	/// compare numbers, and then announces the challenge locally. On failure, the error is logged
	/// and the waiting dialog closed.
	/// </summary>
	void HandleActionMatchStarted (GK_RTM_MatchStartedResult result)
	{
		if(result.IsSucceeded) {
			SendWantToStartLevel();
			Debug.Log ("****** Challange requested from IOS *********** sd ");
			GlobalEventManager.Broadcast<string>(GlobalEvent.RTG_CHALLANGE_REQUESTED, "Challange sent from IOS");
			if (result.Match.ExpectedPlayerCount == 0) {
			}
		} else { 
			Debug.Log("Match is creation failed with error: " + result.Error.Description);
			HideWaitingDialog();
		}
	}
	
	/// <summary>
	/// Handles a match requested with chosen recipients. For real-time matches the size is the
	/// recipient count plus the local player, so one recipient gives a minimum and maximum of 2.
	/// </summary>
	void HandleActionPlayerRequestedMatchWithRecipients (GK_MatchType matchType, string[] recepientIds, GK_Player[] recepients)
	{
		Debug.Log ("----HandleActionPlayerRequestedMatchWithRecipients  " + matchType);
		
		if(matchType == GK_MatchType.RealTime) {
			string message = "Lets play some Billiards " + GetPlayerName();
			string levelname = Application.loadedLevelName;
			
			if(levelname == GameProperties.LEVEL_SCENE) 
			{
				message = "Lets play some Billiards ";
			}
			
			ISN_Singleton<GameCenter_RTM>.Instance.FindMatch(recepientIds.Length + 1, recepientIds.Length + 1, message, recepientIds);
		}
	}
	
	/// <summary>
	/// Starts the invited real-time match. HandleInvite then ends any running level outside the
	/// main scene and shows the waiting dialog until the opponent's messages arrive.
	/// </summary>
	void HandleActionPlayerAcceptedInvitation (GK_MatchType type, GK_Invite invite)
	{
		Debug.Log ("Invitation recieved for player : calling method :HandleActionPlayerAcceptedInvitation " + type);
		
		if(type == GK_MatchType.RealTime) {
			ISN_Singleton<GameCenter_RTM>.Instance.StartMatchWithInvite(invite, true);
			
			HandleInvite();
		}
	}
	
	/// <summary>
	/// Once each side holds both numbers, taking the larger makes them query the same level: ours 3
	/// and theirs 7 gives 7, and equal values give that value. The level arrives in
	/// LevelDataAvailable.
	/// </summary>
	private void StartActualGame() {
		int random = ourRand;
		
		if (otherPlayerRand >= ourRand) {
			random = otherPlayerRand;
		}
		
		GlobalEventManager.Broadcast<int, LevelsManager.GetLevelFromIdCallback>(GlobalEvent.QUERY_LEVEL_FROM_ID, random, LevelDataAvailable);
	}
	
	private void HandleInvite() {
		
		string levelName = Application.loadedLevelName;
		if (levelName != GameProperties.LIVES_TEMPLATE_MAIN_SCENE) {
			GlobalEventManager.Broadcast(GlobalEvent.TERMINATE_LEVEL);
		}
		
		GlobalEventManager.Broadcast(GlobalEvent.RTG_SHOW_WAITING_FOR_DIALOG);
	}
	
	/// <summary>
	/// Returning to the main scene while a match level is set disconnects from the Game Center
	/// match and resets all match state through LeaveMatch.
	/// </summary>
	public void OnLevelWasLoaded (int level)
	{
		string levelName = Application.loadedLevelName;
		if (levelName == GameProperties.LIVES_TEMPLATE_MAIN_SCENE) {
			if(currentMatchingLevel != null) {
				ISN_Singleton<GameCenter_RTM>.Instance.Disconnect();
				LeaveMatch();
			}
		}
	}
	
	void HandleActionActivityResultReceived (GK_RTM_QueryActivityResult result)
	{
		
		if(result.IsSucceeded) {
			Debug.Log("Currently avaliable players: " + result.Activity);
		} else {
			Debug.Log(result.Error.Description);
		} 
	}
	
	
	/// <summary>
	/// Only a disconnect of a player other than the local one matters. Matchmaking is cancelled,
	/// then the result is shown at once if this device already finished its level. Otherwise
	/// ContenderDisconnected is set, so LevelFinishedForMe shows the result instead of waiting.
	/// </summary>
	void HandleActionPlayerStateChanged (GK_Player player, GK_PlayerConnectionState state, GK_RTM_Match match)
	{
		Debug.Log ("Player disconnected from the game if it works really : " + state);
		
		switch (state) {
			case GK_PlayerConnectionState.Connected:
				break;
			case GK_PlayerConnectionState.Disconnected:
				if (player.Id != GetPlayerId()) {
					CancelSearch();
					if(levelFinishedStatus != null) {
						DisplayChallengeResult();								
					} else if (currentMatchingLevel != null) {
						ContenderDisconnected = true;
					}
				}
				
				break;
		}
	}
	
	private void SendDataToPlayers(LevelEntity level) {
		string levelNumberString = (level.LevelIndex + 1).ToString ();
		
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (levelNumberString);
		ISN_Singleton<GameCenter_RTM>.Instance.SendDataToAll(bytes, GK_MatchSendDataMode.RELIABLE);
	}
	
	private void HandleActionDataSendError (ISN_Error error)
	{
		Debug.Log ("Data Send Error: " + error.Description);
	}
	
	/// <summary>
	/// Decodes each message as UTF-8 text and dispatches on its form: "sl_&lt;id&gt;" for the
	/// chosen level, text containing "*pj_" for a finished score, "wantedtostartlevel_&lt;n&gt;"
	/// for a level proposal and "terminategame" for a timeout on the other side. Anything else is
	/// only logged.
	/// </summary>
	private void HandleActionDataReceived (GK_Player player, byte[] data)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		string dataItem = encoding.GetString (data);
		
		if (dataItem.StartsWith ("sl")) {
			// Everything after the first '_' is the level id. The level is queried only if none is
			// set yet, so the device that already chose it ignores the echo; the waiting dialog
			// closes either way.
			string levelNumberString = dataItem.Substring (dataItem.IndexOf ('_') + 1);
			if (!string.IsNullOrEmpty(levelNumberString)) {
				int levelNumer = int.Parse(levelNumberString);
				if (currentMatchingLevel == null)
				{
					GlobalEventManager.Broadcast<int, LevelsManager.GetLevelFromIdCallback>(GlobalEvent.QUERY_LEVEL_FROM_ID, levelNumer, LevelDataAvailable);
				}
            }
			HideWaitingDialog ();
		} else if (dataItem.Contains ("*pj_")) {
			// After a terminategame message the result is already shown, so late scores are
			// dropped.
			if (LevelTerminated) {
				return;
			}
			
			// The sender's id precedes the first '$'; when present, it must equal the Game Center
			// sender's id or the score is ignored. A message with no '$' passes through and ends
			// up in the empty-id branch of HandleLevelFinishedData.
			int playerIdEnd = dataItem.IndexOf('$');
			if (playerIdEnd > 0 && (player == null || dataItem.Substring(0, playerIdEnd) != player.Id)) {
				Debug.Log("Ignoring finished level data whose player ID does not match its sender");
				return;
			}
			
			HandleLevelFinishedData(dataItem);
		} else if (dataItem.Contains("wantedtostartlevel_")) 
		{
			
			string levelNumberString = dataItem.Substring (dataItem.IndexOf ('_') + 1);
			int othersGenerated = int.Parse(levelNumberString);
			
			// A proposal carrying the local player's own id is not taken as the opponent's number.
			if (player.Id != GetPlayerId()) {
				Debug.Log ("Player sent me a message while I didn't initialize " + othersGenerated);
				otherPlayerRand = othersGenerated;
			}
			
			// The level starts when whichever proposal arrives second completes the pair; both
			// numbers must be set.
			if (ourRand != -1 && otherPlayerRand != -1) {
				StartActualGame();
			} 
		} else if (dataItem.StartsWith ("terminategame")) {
			LevelTerminated = true;
			DisplayChallengeResult();
		}
		
		Debug.Log(dataItem);
	}
	
	/// <summary>
	/// Parses "&lt;id&gt;$*pj_&lt;name&gt;_&lt;score&gt;": the id is the text before '$', the name
	/// lies between the first and the last '_', and the score follows the last '_'. For
	/// "A1$*pj_Ann_450" that yields id A1, name Ann and score 450.
	/// </summary>
	public override void HandleLevelFinishedData(string dataItem)
    {
        int index = dataItem.IndexOf('_') + 1;
        int lastIndexOf = dataItem.LastIndexOf('_');
		string playerId = dataItem.Substring(0, Math.Max(0, dataItem.IndexOf('$')));
        string playerName = dataItem.Substring(index, lastIndexOf - index);
        string scoreString = dataItem.Substring(dataItem.LastIndexOf('_') + 1);

        int score = 0;
        // With all three parts present, the contender is recorded; if that completes the match,
        // the outcome is decided here, otherwise the timer is shown while this device has not
        // finished. When a part is missing, only a contender-finished event is sent, with score 0.
        if (!string.IsNullOrEmpty(playerName) && !string.IsNullOrEmpty(scoreString) && !string.IsNullOrEmpty(playerId)) 
		{
            score = int.Parse(scoreString);
            Debug.Log("Info : Player ID is " + playerId + " Score : " + scoreString + " Player name is : " + playerName);
            challangeManager.AddContender(playerId, playerName, score);

            if (challangeManager.IsMatchFinished()) {
                bool winner = challangeManager.IsUserWinner(GetPlayerId());
                bool tie = challangeManager.IsTieChallange(GetPlayerId());
                CleanTimerComponent();
                if (!tie) {
                    if (winner) {
                        score = challangeManager.GetPlayerScore(GetPlayerId());
                        BroadCastChallangeWonToMe(GetPlayerName(), score, GetPlayerId());
                    } else {
                        BroadCastChallangeLostToMe();
                    }    
                } else {
                    BroadCastChallangeIsTie(score);
                }
            } else if (levelFinishedStatus == null) {
                GlobalEventManager.Broadcast(GlobalEvent.RTG_SHOW_CHALLANGE_TIMER);
            }
        } 
		else 
		{
			ChallangeStatus status = new ChallangeStatus(playerName, score, playerId);
			GlobalEventManager.Broadcast<LevelEntity, ChallangeStatus> (GlobalEvent.RTG_CONTENDER_FINISHED, currentMatchingLevel, status);
		}
	}
	
	private string GetPlayerId() {
		GK_Player player = GameCenterManager.Player;
		if (player != null) {
			return player.Id;
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Callback for QUERY_LEVEL_FROM_ID: stores the level as the match level before
	/// StartCurrentLevel uses it.
	/// </summary>
	public override void LevelDataAvailable(LevelEntity levelEntity)
    {
		currentMatchingLevel = levelEntity;
		StartCurrentLevel();
    }
	
	/// <summary>
	/// Announces the level id to the opponent first, then loads that level with an empty power-up
	/// list.
	/// </summary>
	public override void StartCurrentLevel() {
		SendStartPlayRequestToPlayers();
		List<PowerUp.PowerUpTypes> powerUps = new List<PowerUp.PowerUpTypes>();
		GlobalEventManager.Broadcast<LevelEntity, List<PowerUp.PowerUpTypes>, bool>(GlobalEvent.LOAD_LEVEL, currentMatchingLevel, powerUps, true);
    }
	
	private void SendTerminateMessage() {
		string toSend = "terminategame";
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (toSend);
		ISN_Singleton<GameCenter_RTM>.Instance.SendDataToAll(bytes, GK_MatchSendDataMode.RELIABLE);  
	}
	
	/// <summary>
	/// Sends GetPlayerName() followed by '_' and the score, producing the
	/// "&lt;id&gt;$*pj_&lt;name&gt;_&lt;score&gt;" text that HandleActionDataReceived and
	/// HandleLevelFinishedData parse.
	/// </summary>
	private void SendDataToIOSPlayCenter(LevelEntity level, bool done, int actualScore) {
		string message = GetPlayerName() + "_" + actualScore.ToString () + string.Empty;
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (message);
		ISN_Singleton<GameCenter_RTM>.Instance.SendDataToAll(bytes, GK_MatchSendDataMode.RELIABLE);         
	}
	
	private void SendStartPlayRequestToPlayers() {
		string levelNumberString = "sl_" + currentMatchingLevel.Id + string.Empty;
		
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (levelNumberString);
		ISN_Singleton<GameCenter_RTM>.Instance.SendDataToAll(bytes, GK_MatchSendDataMode.RELIABLE); 
	}
	
	private void SendIamConnectedData() {
		string message = "*pj_" + GetPlayerDisplayName();
		
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (message);
		ISN_Singleton<GameCenter_RTM>.Instance.SendDataToAll(bytes, GK_MatchSendDataMode.RELIABLE);  
	}
	
	private void SendCancelInvitationData() {
		string invitationDeclinedString = "*userdeclinedinvitation*";
		
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (invitationDeclinedString);
		ISN_Singleton<GameCenter_RTM>.Instance.SendDataToAll(bytes, GK_MatchSendDataMode.RELIABLE);  
	}
	
	/// <summary>
	/// Picks a fresh random level number, keeps it in ourRand for StartActualGame and sends it to
	/// every match player.
	/// </summary>
	private void SendWantToStartLevel() {
		ourRand = GetRandomeLevelNumber();
		
		string levelNumberString = "wantedtostartlevel_" + ourRand;
		
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (levelNumberString);
		ISN_Singleton<GameCenter_RTM>.Instance.SendDataToAll(bytes, GK_MatchSendDataMode.RELIABLE);  
	}
	
	private string GetPlayerDisplayName() {
		GK_Player player = GameCenterManager.Player;
		return player.DisplayName;
	}
	
	/// <summary>
	/// Returns every per-match field to its starting value, including the -1 markers that gate
	/// StartActualGame, and hides the timer dialogs, so a later match starts from scratch.
	/// </summary>
	private void LeaveMatch() {
		ourRand = -1;
		otherPlayerRand = -1;
		LevelTerminated = false;
		ContenderDisconnected = false;
		inviteId = null;
		currentMatchingLevel = null;
		levelFinishedStatus = null;
		challangeManager.ClearPlayers();
		CleanTimerComponent();
	}
	
	/// <summary>
	/// The returned "&lt;id&gt;$*pj_&lt;displayName&gt;" string is both the contender name added to
	/// challangeManager and the prefix of sent scores; the receiving side searches for its '$' and
	/// "*pj_" markers. Returns an empty string when no player is signed in.
	/// </summary>
	public override string GetPlayerName()
    {
        GK_Player player = GameCenterManager.Player;
		if (player != null) {
			
			string playerId = player.Id;
			return playerId + "$*pj_" + GameCenterManager.Player.DisplayName;
		}
		
		return string.Empty;
    }

	/// <summary>
	/// Acts only on challenge levels. It stores the status for DisplayChallengeResult, treats a
	/// score of -1 as 0, and records a failed level with score 0 on the match level. It then adds
	/// this player as a contender and sends the score. The result is shown at once if the match is
	/// complete or the opponent disconnected; otherwise the wait dialog appears.
	/// </summary>
	public override void LevelFinishedForMe(LevelEntity level, LevelStatus levelStatus)
    {
        if (levelStatus.ChallangeLevel) 
		{
            this.levelFinishedStatus = levelStatus;
			
			int score = 0;
			if (levelStatus.Score != -1) {
				score = levelStatus.Score;
			}

            currentMatchingLevel.Status = level.Status;
            if (!level.Status)
            {
                currentMatchingLevel.Score = 0;
            }
            else
            {
                currentMatchingLevel.Score = score;
            }

			challangeManager.AddContender(GetPlayerId(), GetPlayerName(), score);
			SendDataToIOSPlayCenter(level, levelStatus.Status, score);
			Debug.Log (levelStatus.Status);
			
			if (!challangeManager.IsMatchFinished() && !ContenderDisconnected) {
				GlobalEventManager.Broadcast(GlobalEvent.RTG_WAIT_FOR_OTHER_CONTENDER);
			} else {
				DisplayChallengeResult();
			}
			
		}
	}
	
	/// <summary>
	/// A tie takes precedence. Otherwise this player wins only if challangeManager names them the
	/// winner and their own level status is true; in every other case they lose. The score shown is
	/// the finished score clamped to at least 0.
	/// </summary>
	private void DisplayChallengeResult() {
	
		CleanTimerComponent();
		
		int scoreValue = levelFinishedStatus != null ? Math.Max(0, levelFinishedStatus.Score) : 0;
		bool winner = challangeManager.IsUserWinner(GetPlayerId());
		bool tie = challangeManager.IsTieChallange(GetPlayerId());
		Debug.Log ("IS winner " + winner + " Status is : " + currentMatchingLevel.Status + " Is Tie " + tie);
		if (!tie) {
			if (!winner || !levelFinishedStatus.Status) {
				BroadCastChallangeLostToMe();
			} else if (winner && levelFinishedStatus.Status) {
				BroadCastChallangeWonToMe(GetPlayerName(), scoreValue, GetPlayerId());
			}
		} else {
			BroadCastChallangeIsTie(scoreValue);
		}
	}
	
	/// <summary>
	/// A loss is reported with score 0 and the full player list, followed by a CHALLANGE_OVER event
	/// carrying LOSE and -1.
	/// </summary>
	public override void BroadCastChallangeLostToMe() {
		CleanTimerComponent();
		ChallangeStatus status = new ChallangeStatus(GetPlayerName(), 0, GetPlayerId());
		GlobalEventManager.Broadcast(GlobalEvent.RTG_HIDE_WAIT_FOR_OTHER_CONTENDER);
		List<ChallangePlayerEntry> players = challangeManager.GetPlayers();
		GlobalEventManager.Broadcast<LevelEntity, ChallangeStatus, List<ChallangePlayerEntry>>(GlobalEvent.RTG_CHALLANGE_LOST, currentMatchingLevel, status, players);
		GlobalEventManager.Broadcast<ChallangeManager.ChallengeResult, int>(GlobalEvent.RTG_CHALLANGE_OVER, ChallangeManager.ChallengeResult.LOSE, -1);
	}
	
	/// <summary>
	/// Both the displayed status and the total-score update use the score multiplied by
	/// COMPETITION_SCORE_FACTOR and truncated by the int cast, so a product of 337.5 becomes 337.
	/// </summary>
	public override void BroadCastChallangeWonToMe(string playerNameString, int scoreValue, string playerId) {
		CleanTimerComponent();
		GlobalEventManager.Broadcast(GlobalEvent.RTG_HIDE_WAIT_FOR_OTHER_CONTENDER);
		List<ChallangePlayerEntry> players = challangeManager.GetPlayers();
		ChallangeStatus status = new ChallangeStatus(playerNameString, (int) (scoreValue * GameProperties.COMPETITION_SCORE_FACTOR), playerId);
		
		GlobalEventManager.Broadcast<LevelEntity, ChallangeStatus, List<ChallangePlayerEntry>>(GlobalEvent.RTG_CHALLANGE_WON, currentMatchingLevel, status, players);
		scoreValue = (int) (scoreValue * GameProperties.COMPETITION_SCORE_FACTOR);
		// We add the competition score to the player Entry 
		LevelEntity.UpdateTotalScoreFromChallange(scoreValue);
		GlobalEventManager.Broadcast<ChallangeManager.ChallengeResult, int>(GlobalEvent.RTG_CHALLANGE_OVER, ChallangeManager.ChallengeResult.WIN, scoreValue);
	}
	
	public override void BroadCastChallangeIsTie(int scoreValue) {
		CleanTimerComponent();
		GlobalEventManager.Broadcast(GlobalEvent.RTG_HIDE_WAIT_FOR_OTHER_CONTENDER);
		GlobalEventManager.Broadcast<int>(GlobalEvent.RTG_CHALLANGE_TIE, scoreValue);
		GlobalEventManager.Broadcast<ChallangeManager.ChallengeResult, int>(GlobalEvent.RTG_CHALLANGE_OVER, ChallangeManager.ChallengeResult.TIE, scoreValue);
	}
	
	/// <summary>
	/// Hides both the challenge timer and the wait dialog, so neither stays on screen once a result
	/// path calls it.
	/// </summary>
	private void CleanTimerComponent() {
		GlobalEventManager.Broadcast(GlobalEvent.RTG_HIDE_CHALLANGE_TIMER);
		GlobalEventManager.Broadcast(GlobalEvent.RTG_HIDE_WAIT_FOR_OTHER_CONTENDER);
	}
	
	/// <summary>
	/// On timeout, this device shows its own result and then sends terminategame. The peer then
	/// shows its result and ignores later score messages.
	/// </summary>
	public override void TimeOut()
	{
		CleanTimerComponent();
		TerminateCompetition();
	}
	
	private void TerminateCompetition() {
		DisplayChallengeResult();
		SendTerminateMessage();
	}
	
	/// <summary>
	/// When the player is signed in, the achievement is reported as 100 percent complete under its
	/// iOS id; otherwise nothing happens.
	/// </summary>
	public override void SubmitAchievement(AchievementEntity entity)
    {
        if (!GameCenterManager.IsInitialized || !GameCenterManager.IsPlayerAuthenticated) {
		
		} else {
			GameCenterManager.SubmitAchievement(100f, entity.IOS_ID);
		}
    }

    public override void IncrementAchievement(AchievementEntity entity, int levelValue)
    {
		if (!GameCenterManager.IsInitialized || !GameCenterManager.IsPlayerAuthenticated) {
			return;
		}
    }

    public override void ShowAchievementsUI()
    {
        if (!GameCenterManager.IsInitialized || !GameCenterManager.IsPlayerAuthenticated)
        {
            GlobalEventManager.Broadcast<string>(GlobalEvent.SHOW_ERROR_MESSAGE, "Login to Game Centre to view achievements");
        }
        else
        {
			GameCenterManager.ShowAchievements();
        }
    }

    /// <summary>
    /// Scores are reported only when Game Center is ready and the player is authenticated;
    /// otherwise the score is dropped without a message.
    /// </summary>
    public override void SubmitScore(long score, string leaderbdID, string leaderbdName)
    {
        if (!GameCenterManager.IsInitialized || !GameCenterManager.IsPlayerAuthenticated)
        {
        }
        else
        {
			GameCenterManager.ReportScore(score, leaderbdID);
        }
    }

    /// <summary>
    /// Unlike score submission, a signed-out player gets an error message here.
    /// </summary>
    public override void ShowLeaderboard(string leaderbdID)
    {
        if (!GameCenterManager.IsInitialized || !GameCenterManager.IsPlayerAuthenticated)
        {
            GlobalEventManager.Broadcast<string>(GlobalEvent.SHOW_ERROR_MESSAGE, "Login to Game Centre to view leaderboards");
        }
        else
        {
			GameCenterManager.ShowLeaderboard(leaderbdID);
        }
    }
}
