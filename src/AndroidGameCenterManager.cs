/*
 * Runs two-player real-time challenges over Google Play real-time rooms and forwards achievement
 * and leaderboard calls to the Google Play plugin. InstallListeners wires up invitation and room
 * events. Once a room turns active, OnRoomUpdated picks a random level, and the peers agree on it
 * through short UTF-8 text packets ("sl_", "amsl_", score reports and "terminategame") that
 * OnGCDataReceived parses. Each side records both scores in challangeManager as players finish,
 * and the result is shown once two contenders are known, a peer disconnects or the timer runs out.
 * Per-match flags live in fields shared with the base class and are reset in PlayerLeftRoom.
 */
using System;
using System.Text;
using UnityEngine;
using UnionAssets.FLE;
using System.Collections;
using System.Collections.Generic;

public class AndroidGameCenterManager : AbstractGameCenterManager
{
    /// <summary>
    /// True when the current room was filled by auto-matching rather than by invitation; it decides
    /// which start packet SendStartPlayRequests sends.
    /// </summary>
    private bool fromAutoMatchingUsers;
    /// <summary>
    /// Set the first time the room reports active, so later room updates do not pick and announce
    /// another level; cleared when the room is left.
    /// </summary>
    private bool connected;

    /// <summary>
    /// Subscribes to invitation and room events, then loads achievements. Invitation listening is
    /// registered through OnPlayerConnected, either right away when already connected or once the
    /// "player_connected" event fires.
    /// </summary>
    public override void InstallListeners()
    {
        GooglePlayInvitationManager.ActionInvitationReceived += OnInvite;
        GooglePlayInvitationManager.ActionInvitationAccepted += ActionInvitationAccepted;
        GooglePlayRTM.ActionInvitationBoxUIClosed += UIBoxClosed;
        GooglePlayRTM.ActionRoomUpdated += OnRoomUpdated;
        GooglePlayRTM.ActionDataRecieved += OnGCDataReceived;
        GooglePlayRTM.ActionPeerDeclined += Removed;
        GooglePlayRTM.ActionPeersDisconnected += PeersDisconnected;
        GooglePlayRTM.ActionLeftRoom += PlayerLeftRoom;


        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            OnPlayerConnected();

        }
        else
        {
            GooglePlayConnection.instance.addEventListener("player_connected", OnPlayerConnected);
        }


        GooglePlayManager.instance.addEventListener("achievements_loaded", OnAchievementsLoaded);
        GooglePlayManager.instance.LoadAchievements();
    }

    /// <summary>
    /// If this player has already finished, the result is shown now because no score will come from
    /// the departed peer. Otherwise, during a match, the flag makes LevelFinishedForMe show the
    /// result at once instead of waiting.
    /// </summary>
    private void PeersDisconnected(string[] peers)
    {
        if (levelFinishedStatus != null)
        {
            DisplayChallengeResult();
        }
        else
        {
            if (currentMatchingLevel != null && peers.Length > 0)
            {
                ContenderDisconnected = true;
            }
        }
    }

    /// <summary>
    /// Fires when the invitation UI opened by ShowFindCompetitors closes; only a successful close
    /// shows the waiting dialog and reports the request.
    /// </summary>
    void UIBoxClosed(AndroidActivityResult result)
    {
        if (result.IsSucceeded)
        {
            GlobalEventManager.Broadcast(GlobalEvent.RTG_SHOW_WAITING_FOR_DIALOG);
            GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_REQUESTED, "Challange sent from android");
        }
    }

    /// <summary>
    /// Handles only real-time invites. It stores the invite id for the dialog and warns that
    /// accepting abandons the level when one is being played; OnInvManageDialogComplete acts on the
    /// answer.
    /// </summary>
    void OnInvite(GP_Invite invitation)
    {
        if (invitation.InvitationType != GP_InvitationType.TYPE_REAL_TIME)
        {
            //ignore for non real time match invites
            return;
        }
        string message = "You have new invite from " + invitation.Participant.DisplayName;

        string screenName = Application.loadedLevelName;
        //we need to know if our playe is playing the level and inform him that he is going to lose this level if he accept invitation
        if (screenName == GameProperties.LEVEL_SCENE)
        {
            message = "You have new invite from " + invitation.Participant.DisplayName + " \n Plase remember that you will lose this game if you accept.";
        }

          
        // Kept so the dialog callback can accept or decline it; a non-null id also marks this
        // device as the invited side in SendStartPlayRequests.
        inviteId = invitation.Id;
        AndroidDialog dialog = AndroidDialog.Create("Invite", message, "Accept", "Deny");
           dialog.OnComplete += OnInvManageDialogComplete;
    }

    /// <summary>
    /// Unity calls this after a scene loads. Being back on the main scene while a match level is
    /// still set means the match was abandoned, so the room is left.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        string screenName = Application.loadedLevelName;
        if (screenName == GameProperties.LIVES_TEMPLATE_MAIN_SCENE && currentMatchingLevel != null)
        {
            GooglePlayRTM.instance.LeaveRoom();

        }
    }


    /// <summary>
    /// Accept goes through HandleInvite, and Deny declines and clears the stored id. Any other
    /// result leaves the invite pending.
    /// </summary>
    void OnInvManageDialogComplete(AndroidDialogResult result)
	{

        switch (result)
        {
            case AndroidDialogResult.YES:
                HandleInvite();
                break;

            case AndroidDialogResult.NO:
                GooglePlayRTM.instance.DeclineInvitation(inviteId);
                inviteId = null;
                break;

            default:
                break;
        }
      
	}

    /// <summary>
    /// Accepting from inside a level first broadcasts termination of that level, then joins and
    /// shows the waiting dialog until the room becomes active.
    /// </summary>
    private void HandleInvite()
    {
        string screenName = Application.loadedLevelName;
        if (screenName != GameProperties.LIVES_TEMPLATE_MAIN_SCENE)
        {
            //force the user to leave the game
            GlobalEventManager.Broadcast(GlobalEvent.TERMINATE_LEVEL);
        }
        GooglePlayRTM.instance.AcceptInvitation(inviteId);
        GlobalEventManager.Broadcast(GlobalEvent.RTG_SHOW_WAITING_FOR_DIALOG);
    }

    /// <summary>
    /// Bound to the peer-declined event. With no contender recorded yet the match never started, so
    /// the waiting dialog is hidden and the first declined id is reported.
    /// </summary>
    void Removed(string[] invitations)
    {
        if (challangeManager.GetPlayersCount() <= 0)
        {
            HideWaitingDialog();
            GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_REJECTED, invitations[0]);
        }
    }

    /// <summary>
    /// Handles invitations accepted outside the in-game dialog. Storing the id makes this device
    /// wait for the inviter's "sl_" packet instead of sending one.
    /// </summary>
    void ActionInvitationAccepted(GP_Invite invitation)
    {
        if (invitation.InvitationType != GP_InvitationType.TYPE_REAL_TIME)
        {
            //ignore for non real time match invites
            return;
        }
        inviteId = invitation.Id;
        GooglePlayRTM.instance.AcceptInvitation(invitation.Id);
        GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_ACCEPTED, "Android device");
    }


    /// <summary>
    /// Reads the status from GooglePlayRTM's current room, not from the argument. The waiting
    /// states record how the room was formed and clear the terminated flag. The first active status
    /// picks a random level and queries it, with LevelDataAvailable as the callback.
    /// </summary>
    void OnRoomUpdated(GP_RTM_Room room)
    {
        //User joined the room by auto matching
        if (GooglePlayRTM.instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING)
        {
            fromAutoMatchingUsers = true;
            LevelTerminated = false;
        }
        //User joined a room by invitation
        else if (GooglePlayRTM.instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_INVITING)
        {
            fromAutoMatchingUsers = false;
            LevelTerminated = false;
        }
        //all users connected to current room and can start exchanging data
        else if (GooglePlayRTM.instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE && !connected)
        {
            connected = true;
            int id = GetRandomeLevelNumber();
            GlobalEventManager.Broadcast(GlobalEvent.QUERY_LEVEL_FROM_ID, id, new LevelsManager.GetLevelFromIdCallback(LevelDataAvailable));
        }
    }

    /// <summary>
    /// Stores the randomly chosen level and starts the start handshake; the level itself is not
    /// loaded here.
    /// </summary>
    public override void LevelDataAvailable(LevelEntity levelEntity)
    {
        currentMatchingLevel = levelEntity;
        StartCoroutine(SendStartPlayRequests());
    }

    /// <summary>
    /// After a half-second delay, auto-matched players send "amsl_" with their level id and start
    /// only when the peer's packet arrives. The inviter, the side with no invite id, sends "sl_"
    /// and starts its level at once. The invited side sends nothing and waits for that "sl_".
    /// </summary>
    private IEnumerator SendStartPlayRequests()
    {
        yield return new WaitForSeconds(0.5f);
        if (fromAutoMatchingUsers)
        {
            SendStartPlayAutoMatchingRequest();
        }
        else if (inviteId == null)
        {
            SendStartPlayInviteRequest();
            HideWaitingDialog();
            StartCurrentLevel();
        }
    }

    /// <summary>
    /// Callback for level queries triggered by received start packets; loads the agreed level.
    /// </summary>
    void StartLevel(LevelEntity levelEntity)
    {
        currentMatchingLevel = levelEntity;
        HideWaitingDialog();
        StartCurrentLevel();
    }

    /// <summary>
    /// Challenge levels always load with an empty power-up list.
    /// </summary>
    public override void StartCurrentLevel()
    {
        var powerUps = new List<PowerUp.PowerUpTypes>();
        GlobalEventManager.Broadcast(GlobalEvent.LOAD_LEVEL, currentMatchingLevel, powerUps, true);
    }

    /// <summary>
    /// Unsubscribes itself so later "player_connected" events do not register the invitation
    /// listener again.
    /// </summary>
    void OnPlayerConnected()
    {
        GooglePlayConnection.instance.removeEventListener("player_connected", OnPlayerConnected);
        GooglePlayInvitationManager.instance.RegisterInvitationListener();
    }

    /// <summary>
    /// Dispatches on the text prefix of each packet. "sl" is tested first, and "amsl" packets do
    /// not start with "sl", so they reach their own branch.
    /// </summary>
    void OnGCDataReceived(GP_RTM_Network_Package package)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        string dataItem = encoding.GetString(package.buffer);

        if (dataItem.StartsWith("sl"))
        {
            // Everything after the first underscore is the level id, so "sl_12" gives 12; ids that
            // do not parse are ignored.
            string id = dataItem.Substring(dataItem.IndexOf('_') + 1);
            int levelId;
            if (!Int32.TryParse(id, out levelId))
            {
                return;
            }
            GlobalEventManager.Broadcast(GlobalEvent.QUERY_LEVEL_FROM_ID, levelId, new LevelsManager.GetLevelFromIdCallback(StartLevel));
        }
        else if (dataItem.Contains("*pj_"))
        {
            // After a "terminategame" packet the result has already been shown, so late score
            // reports are dropped.
            if (LevelTerminated)
            {
                return;
            }
            HandleLevelFinishedData(dataItem);
        }
        else if (dataItem.StartsWith("amsl"))
        {
            string id = dataItem.Substring(dataItem.IndexOf('_') + 1);
            int levelId;
            if (!Int32.TryParse(id, out levelId) || currentMatchingLevel == null)
            {
                return;
            }
            // Both auto-matched peers chose a random level, so each keeps the lower id. For
            // example, this side holds 12 and receives "amsl_7", so it loads level 7; the peer
            // holding 7 receives "amsl_12" and starts its own 7.
            if (currentMatchingLevel.Id > levelId)
            {
                GlobalEventManager.Broadcast(GlobalEvent.QUERY_LEVEL_FROM_ID, levelId, new LevelsManager.GetLevelFromIdCallback(StartLevel));
            }
            else
            {
                StartLevel(currentMatchingLevel);
            }

        }
        else if (dataItem.StartsWith("terminategame"))
        {
            // The peer ended the match on timeout. The flag keeps TerminateCompetition from
            // answering with another terminate packet and blocks later score packets.
            LevelTerminated = true;
            DisplayChallengeResult();
        }
    }

    /// <summary>
    /// Only challenge levels are handled, and a score of -1 counts as 0. This player is added as a
    /// contender and the score is sent to the peer. The result is shown immediately when both
    /// scores are known or the peer has disconnected; otherwise a wait screen is shown.
    /// </summary>
    public override void LevelFinishedForMe(LevelEntity level, LevelStatus levelStatus)
    {
        if (levelStatus.ChallangeLevel)
        {
            levelFinishedStatus = levelStatus;
            int actualScore = 0;
            if (levelStatus.Score != -1)
            {
                actualScore = levelStatus.Score;
            }
            challangeManager.AddContender(GooglePlayManager.instance.player.playerId, GooglePlayManager.instance.player.name, actualScore);
            SendDataToGooglePlayCenter(level, levelStatus.Status, actualScore);
            if (!challangeManager.IsMatchFinished() && !ContenderDisconnected)
            {
                GlobalEventManager.Broadcast(GlobalEvent.RTG_WAIT_FOR_OTHER_CONTENDER);
            }
            else
            {
                DisplayChallengeResult();
            }
        }
    }

    /// <summary>
    /// Shows the outcome from challangeManager's records. A tie is checked first and ignores
    /// whether the level was completed; otherwise a win needs both the highest score and a
    /// completed level. The own score is clamped to at least 0 before it is broadcast for a win or
    /// a tie.
    /// </summary>
    private void DisplayChallengeResult()
    {
        CleanTimerComponent();
        int actualScore = levelFinishedStatus != null ? Math.Max(0, levelFinishedStatus.Score) : 0;
        bool challangeWinner = challangeManager.IsUserWinner(GooglePlayManager.instance.player.playerId);
        bool tieChallange = challangeManager.IsTieChallange(GooglePlayManager.instance.player.playerId);
        if (!tieChallange)
        {
            if (!challangeWinner || !levelFinishedStatus.Status)
            {
                BroadCastChallangeLostToMe();
            }
            else if (challangeWinner && levelFinishedStatus.Status)
            {
                BroadCastChallangeWonToMe(GooglePlayManager.instance.player.name,
                                   actualScore, GooglePlayManager.instance.player.playerId);
            }
        }
        else
        {
            BroadCastChallangeIsTie(actualScore);
        }
    }

    /// <summary>
    /// Sends "&lt;id&gt;$*pj_&lt;name&gt;_&lt;score&gt;", for example "p1$*pj_Ann_40", reliably to
    /// all peers; HandleLevelFinishedData parses it on the other side.
    /// </summary>
    void SendDataToGooglePlayCenter(LevelEntity level, bool done, int actualScore)
        {
            string data = GetPlayerName() + "_" + actualScore + string.Empty;
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] bytes = encoding.GetBytes(data);
        GooglePlayRTM.instance.SendDataToAll(bytes, GP_RTM_PackageType.RELIABLE);
        }

    /// <summary>
    /// The inviter's start packet, such as "sl_12"; the receiver loads that level unconditionally.
    /// </summary>
    void SendStartPlayInviteRequest()
    {
        string data = "sl_" + currentMatchingLevel.Id + string.Empty;
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] bytes = encoding.GetBytes(data);
        GooglePlayRTM.instance.SendDataToAll(bytes, GP_RTM_PackageType.RELIABLE);
    }

    /// <summary>
    /// The auto-match start packet; the receiver compares this id with its own choice and keeps the
    /// lower one.
    /// </summary>
    void SendStartPlayAutoMatchingRequest()
    {
        string data = "amsl_" + currentMatchingLevel.Id + string.Empty;
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] bytes = encoding.GetBytes(data);
        GooglePlayRTM.instance.SendDataToAll(bytes, GP_RTM_PackageType.RELIABLE);
    }

    /// <summary>
    /// Tells peers to show their result; sent after a local timeout.
    /// </summary>
    void SendTerminateMessage()
    {
        string data = "terminategame";
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] bytes = encoding.GetBytes(data);
        GooglePlayRTM.instance.SendDataToAll(bytes, GP_RTM_PackageType.RELIABLE);
    }

    /// <summary>
    /// The "$*pj_" marker identifies score packets in OnGCDataReceived and separates the id from
    /// the name.
    /// </summary>
    public override string GetPlayerName()
    {
        string playerId = GooglePlayManager.instance.player.playerId;
        return playerId + "$*pj_" + GooglePlayManager.instance.player.name;
    }

    /// <summary>
    /// Parses "&lt;id&gt;$*pj_&lt;name&gt;_&lt;score&gt;". The id runs up to '$', the name from
    /// just after the first '_' to the last '_', and the score follows the last '_'. For
    /// "p1$*pj_Ann_40" the name spans indices 7 to 10, giving "Ann" and 40, and a name containing
    /// underscores stays whole. Packets without a '$' or a second '_' are dropped.
    /// </summary>
    public override void HandleLevelFinishedData(string dataItem)
    {
        int firstDelimiter = dataItem.IndexOf('_') + 1;
        int lastDelimiter = dataItem.LastIndexOf('_');
        int idDelimiter = dataItem.IndexOf('$');
        if (idDelimiter < 0 || lastDelimiter < firstDelimiter)
        {
            return;
        }
        string playerId = dataItem.Substring(0, idDelimiter);
        string playerName = dataItem.Substring(firstDelimiter, lastDelimiter - firstDelimiter);
        string score = dataItem.Substring(dataItem.LastIndexOf('_') + 1);
        int numScore = 0;
        if (!string.IsNullOrEmpty(playerName) && !string.IsNullOrEmpty(score) && !string.IsNullOrEmpty(playerId))
        {
            if (!Int32.TryParse(score, out numScore))
            {
                return;
            }
            challangeManager.AddContender(playerId, playerName, numScore);
            // With both scores known, the result is broadcast. Otherwise the challenge timer is
            // shown, but only when this player has not finished yet.
            if (challangeManager.IsMatchFinished())
            {
                bool challangeWinner = challangeManager.IsUserWinner(GooglePlayManager.instance.player.playerId);
                bool tieChallange = challangeManager.IsTieChallange(GooglePlayManager.instance.player.playerId);
                CleanTimerComponent();
                if (!tieChallange)
                {
                    if (challangeWinner)
                    {
                        numScore = challangeManager.GetPlayerScore(GooglePlayManager.instance.player.playerId);
                        BroadCastChallangeWonToMe(GooglePlayManager.instance.player.name, numScore, GooglePlayManager.instance.player.playerId);
                    }
                    else
                    {
                        BroadCastChallangeLostToMe();
                    }
                }
                else
                {
                    // On a tie the received score equals this player's own score.
                    BroadCastChallangeIsTie(numScore);
                }
            }
            else
            {
                if (levelFinishedStatus == null)
                {
                    GlobalEventManager.Broadcast(GlobalEvent.RTG_SHOW_CHALLANGE_TIMER);
                }
            }
        }
        else
        {
            // A packet with an empty id, name or score is not recorded; it is only announced as a
            // finished contender with score 0.
            ChallangeStatus challangeStatus = new ChallangeStatus(playerName, numScore, playerId);
            GlobalEventManager.Broadcast(GlobalEvent.RTG_CONTENDER_FINISHED, currentMatchingLevel, challangeStatus);
        }
    }

    /// <summary>
    /// Resets every per-match field and the contender list so the next room starts from scratch.
    /// </summary>
    void PlayerLeftRoom(GP_RTM_Result resuleCode)
    {
        LevelTerminated = false;
        ContenderDisconnected = false;
        fromAutoMatchingUsers = false;
        connected = false;
        inviteId = null;
        currentMatchingLevel = null;
        levelFinishedStatus = null;
        challangeManager.ClearPlayers();
        CleanTimerComponent();
    }

    /// <summary>
    /// A loss reports score 0 for this player and -1 as the score change.
    /// </summary>
    public override void BroadCastChallangeLostToMe()
    {
        CleanTimerComponent();
        ChallangeStatus challangeStatus = new ChallangeStatus(GooglePlayManager.instance.player.name, 0, GooglePlayManager.instance.player.playerId);
        List<ChallangePlayerEntry> challangePlayerEntries = challangeManager.GetPlayers();
        GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_LOST, currentMatchingLevel, challangeStatus, challangePlayerEntries);
        GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_OVER, ChallangeManager.ChallengeResult.LOSE, -1);
    }

    /// <summary>
    /// The score is scaled by COMPETITION_SCORE_FACTOR and truncated to int, so a factor of 1.5
    /// would turn 41 into 61. The scaled value is added to the total score.
    /// </summary>
    public override void BroadCastChallangeWonToMe(string playerNameString, int scoreValue, string playerId)
    {
        CleanTimerComponent();
        List<ChallangePlayerEntry> challangePlayerEntries = challangeManager.GetPlayers();
        ChallangeStatus challangeStatus = new ChallangeStatus(playerNameString, (int)(scoreValue * GameProperties.COMPETITION_SCORE_FACTOR), playerId);
        GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_WON, currentMatchingLevel, challangeStatus, challangePlayerEntries);
        scoreValue = (int)(scoreValue * GameProperties.COMPETITION_SCORE_FACTOR);
        LevelEntity.UpdateTotalScoreFromChallange(scoreValue);
        GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_OVER, ChallangeManager.ChallengeResult.WIN, scoreValue);
    }

    /// <summary>
    /// A tie adds the unscaled score to the total.
    /// </summary>
    public override void BroadCastChallangeIsTie(int scoreValue)
    {
        CleanTimerComponent();
        GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_TIE, scoreValue);
        LevelEntity.UpdateTotalScoreFromChallange(scoreValue);
        GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_OVER, ChallangeManager.ChallengeResult.TIE, scoreValue);
    }

    /// <summary>
    /// Hides both the challenge timer and the wait-for-contender screen; called before every result
    /// broadcast.
    /// </summary>
    private void CleanTimerComponent()
    {
        GlobalEventManager.Broadcast(GlobalEvent.RTG_HIDE_CHALLANGE_TIMER);
        GlobalEventManager.Broadcast(GlobalEvent.RTG_HIDE_WAIT_FOR_OTHER_CONTENDER);
    }

    /// <summary>
    /// Called when the challenge timer expires.
    /// </summary>
    public override void TimeOut()
    {
        CleanTimerComponent();
        TerminateCompetition();
    }

    /// <summary>
    /// Shows the local result and then tells the peer to do the same; skipped when the peer has
    /// already sent "terminategame".
    /// </summary>
    private void TerminateCompetition()
    {
        if (!LevelTerminated)
        {
            DisplayChallengeResult();
            SendTerminateMessage();
        }
    }

    /// <summary>
    /// When not connected, only a state check is triggered and no UI opens. A minimum and maximum
    /// of one opponent make every match one against one.
    /// </summary>
    public override void ShowFindCompetitors()
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.CheckState();
            return;
        }
        int minP = 1;
        int maxP = 1;
        GooglePlayRTM.instance.OpenInvitationBoxUI(minP, maxP);

    }

    /// <summary>
    /// One-shot listener that removes itself, then logs each achievement's fields when loading
    /// succeeded.
    /// </summary>
    void OnAchievementsLoaded(CEvent e)
    {
        GooglePlayManager.instance.removeEventListener("achievements_loaded", OnAchievementsLoaded);
        GooglePlayResult response = e.data as GooglePlayResult;
        if (response.isSuccess)
        {
            foreach (string achievementId in GooglePlayManager.instance.achievements.Keys)
            {
                GPAchievement ach =  GooglePlayManager.instance.GetAchievement(achievementId);
                Debug.Log(ach.id);
                Debug.Log(ach.name);
                Debug.Log(ach.description);
                Debug.Log(ach.type);
                Debug.Log(ach.state);
                Debug.Log(ach.currentSteps);
                Debug.Log(ach.totalSteps);
            }
        }
    }

    /// <summary>
    /// Unlocks the achievement and then increments it by the entity's points; does nothing while
    /// disconnected.
    /// </summary>
    public override void SubmitAchievement(AchievementEntity entity)
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            return;
        }
        GooglePlayManager.instance.UnlockAchievementById(entity.GP_ID);
        GooglePlayManager.instance.IncrementAchievementById(entity.GP_ID, entity.Points);
    }

    /// <summary>
    /// Adds one step per call while connected.
    /// </summary>
    public override void IncrementAchievement(AchievementEntity entity, int levelValue)
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            return;
        }
       GooglePlayManager.instance.IncrementAchievementById(entity.GP_ID, 1);
    }

    /// <summary>
    /// As in the other Show methods, a disconnected state triggers a connection check instead of
    /// opening the UI.
    /// </summary>
    public override void ShowAchievementsUI()
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.CheckState();
            return;
        }
        GooglePlayManager.instance.ShowAchievementsUI();
        SA_StatusBar.text = "Showing Achievements UI";
    }

    /// <summary>
    /// Scores are submitted under leaderbdName; nothing is sent while disconnected.
    /// </summary>
    public override void SubmitScore(long score, string leaderbdID, string leaderbdName)
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            return;
        }
        GooglePlayManager.instance.SubmitScore(leaderbdName, score);
    }

    public override void ShowLeaderboard(string leaderbdID)
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.CheckState();
            return;
        }
        GooglePlayManager.instance.ShowLeaderBoardById(leaderbdID);
    }
}
