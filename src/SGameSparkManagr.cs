/*
 * Links the player's Facebook login to a GameSparks account, then reads and writes per-level
 * progress and a competition score through GameSparks log events. AuthorizePlayer waits until
 * GameSparks is available and sends a Facebook connect request. If the server does not recognise
 * the user, RegisterUser creates an account, or looks up the existing account when the username is
 * taken. Each successful path stores the returned id in SocialGlobalData.Player.ExtraId before it
 * calls the success handler. Progress and competition queries parse nested dictionaries from the
 * response's ScriptData and hand the results to SocialUser objects or broadcast them through
 * GlobalEventManager.
 */
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using Facebook.Unity;
using System;
using System.Collections.Generic;

public class SGameSparkManagr {

	private SGameSparkManagr() { }
	public static SGameSparkManagr Instance { get { return instance; } }

	/// <summary>
	/// Key looked for in each entry of the "player" list that the findPlayer event returns.
	/// </summary>
	private static string PLAYER_ID = "playerId";
	/// <summary>
	/// Created by the static initializer, and the private constructor blocks any other instance, so
	/// every caller shares this one through Instance.
	/// </summary>
	private static readonly SGameSparkManagr instance = new SGameSparkManagr ();

	public void AuthorizePlayer(Action<string> successHandler, Action failHandler) {
		if (GS.Available) {
			SendAuthenticationRequest (successHandler, failHandler);
		} else {
			// When the SDK is not ready yet, authentication waits for the availability callback; a
			// false status goes straight to the fail handler.
			GS.GameSparksAvailable += ((status) => {
				// Setting the event to null removes every subscriber, this lambda included, so it
				// runs once and a later availability change cannot authenticate again.
				GS.GameSparksAvailable = null;
				if(status) {
					SendAuthenticationRequest(successHandler, failHandler);
				} else {
					failHandler.Invoke();	
				}

			});
		}
	}

	private void SendAuthenticationRequest(Action<string> successHandler, Action failHandler) {
		FacebookConnectRequest authenticationRequest = new FacebookConnectRequest ();
		// Reads the token from the Facebook SDK's current session, so a Facebook login must be
		// complete before this runs.
		authenticationRequest.SetAccessToken (AccessToken.CurrentAccessToken.TokenString);
		authenticationRequest.Send ((AuthenticationResponse response)=> {
			if(response.HasErrors) {
				GSData errorData = response.JSONData["error"] as GSData;

				// Only an "UNRECOGNISED" DETAILS error leads to registration; any other error
				// calls failHandler.
				if(errorData.ContainsKey("DETAILS") && errorData.GetString("DETAILS") == "UNRECOGNISED") {
					RegisterUser(successHandler, failHandler);
				} else {
					failHandler.Invoke();
				}
			} else {
				SocialGlobalData.Player.ExtraId = response.UserId;
				successHandler(response.UserId);
			}
		});
	}

	public void QueryPlayerFromSocial(string displayName, SocialUser socialUser) {
		LogEventRequest_findPlayer findPlayerRequest = new LogEventRequest_findPlayer();
		findPlayerRequest.Set_displayName (displayName);
		findPlayerRequest.Send (delegate (LogEventResponse response) {
			// A missing ScriptData or a missing "player" list ends the callback silently, with
			// neither FriendUpdated nor FriendUpdatedFailed called.
			List<object> data = response.ScriptData == null ? null : response.ScriptData.GetObjectList("player");
			if (data == null) {
				return;
			}
			for (int index = 0; index < data.Count; index ++) {
				object temp = data[index];
				if( temp is Dictionary<string, object> ) {
					foreach (KeyValuePair<string, object> kvp in temp as Dictionary<string, object>)
					{
						if(kvp.Key == PLAYER_ID) {
							// Each matching entry starts its own progress request, and all of them
							// fill the same socialUser; two matches mean two requests and two
							// FriendUpdated calls.
							GetUserProgress(kvp.Value.ToString(), socialUser, FriendUpdated, FriendUpdatedFailed);
						}
					}	
				}
			}
		}
		);
	}

	/// <summary>
	/// Receives the id that GetUserProgress reports and broadcasts the progress result only when
	/// that id is registered in SocialGlobalData.SocialUsers.
	/// </summary>
	void FriendUpdated (string socialUserId) {
		SocialUser socialUser = SocialGlobalData.GetSocialUser (socialUserId);

		if (socialUser != null) {
			GlobalEventManager.Broadcast (GlobalEvent.SOCIAL_USER_PROGRESS_RESULT, socialUserId);
		}
	}


	void FriendUpdatedFailed () {
	}

	private void RegisterUser(Action<string> successHandler, Action failHandler) {
		RegistrationRequest regRequest = new RegistrationRequest();
		regRequest.SetDisplayName(SocialGlobalData.Player.Name);
		// The username is the Facebook user id with an "FB_" prefix, so a player with id 123
		// registers as "FB_123".
		regRequest.SetUserName("FB_"+SocialGlobalData.Player.UserId);
		regRequest.SetPassword(SocialGlobalData.Player.Email);
		regRequest.Send((response) => {
			if(response.HasErrors) {
				GSData errorData = response.JSONData["error"] as GSData;
				// A USERNAME error means the account already exists, so an AccountDetailsRequest
				// fetches its id rather than failing.
				if(errorData.ContainsKey("USERNAME")) {
					AccountDetailsRequest acRequest = new AccountDetailsRequest();
					acRequest.Send ((AccountDetailsResponse responseTwo) => {
						if(responseTwo.HasErrors) {
							failHandler();
						} else {
							SocialGlobalData.Player.ExtraId = responseTwo.UserId;
							successHandler(responseTwo.UserId);
						}
					});
				} else {
					failHandler();
				}
			} else {
				SocialGlobalData.Player.ExtraId = response.UserId;
				successHandler(response.UserId);
			}
		});
    }

	public void GetUserProgress(string userId, SocialUser socialUser, Action<string> successCallBackHandler, Action failCallBack) {
		LogEventRequest_PROGRESS_QUERY logEventRequest = new LogEventRequest_PROGRESS_QUERY ();
		// The player's own id is sent as an empty string instead of the id itself.
		if (userId == SocialGlobalData.Player.UserId)
			logEventRequest.Set_UserId (string.Empty);
		else
			logEventRequest.Set_UserId (userId);

		logEventRequest.Set_PATH (string.Empty);
		logEventRequest.Send ((response) => {
			if(response.HasErrors) {
				failCallBack();
			} else {

				List<object> data = response.ScriptData.GetObjectList("data");
				for (int index = 0; index < data.Count; index ++) {
					object temp = data[index];
					if (temp is Dictionary<string, object>) {
						foreach (KeyValuePair<string, object> kvp in temp as Dictionary<string, object>)
						{
							// Only nested dictionaries under keys that start with "LEVEL" go to
							// PraseLevel; other keys and non-dictionary values are skipped.
							if(kvp.Value is Dictionary<string, object> && kvp.Key.StartsWith("LEVEL")) {
								socialUser.PraseLevel(kvp.Key, kvp.Value as Dictionary<string, object>);
							}
						}	
					}
				}
				// Reports socialUser.UserId, not the userId that was queried, so FriendUpdated
				// looks up the SocialUser object.
				successCallBackHandler(socialUser.UserId);
			}
		});
	}



    public void UpdateUserProgressSpark(LevelEntity level) {
		Dictionary<string, object> levelData = new Dictionary<string, object>();
		// The status becomes "1" or "0"; level 7 that is completed with score 500 is sent as path
		// "LEVEL_7" with {complete:"1", score:500}.
		levelData["complete"] = level.Status ? "1" : "0";
		levelData["score"] = level.Score;

		GSData data = new GSData (levelData);

		LogEventRequest_PROG_UPDATE progUpdateEvent = new LogEventRequest_PROG_UPDATE ();
		// The "LEVEL_" prefix matches the "LEVEL" filter that GetUserProgress applies to the keys
		// it reads back.
		progUpdateEvent.Set_PATH ("LEVEL_" + level.Id);
		progUpdateEvent.Set_VAL (data);

		progUpdateEvent.Send ((response) => {
			if(response.HasErrors) {
				PPLogger.e("Failed to update user progress on game spark");
			}

		});
	}

	public void UpdateUserCompetitionScoreSpark(float competitionScore) {
		Dictionary<string, object> levelData = new Dictionary<string, object>();
		levelData["competitionScore"] = competitionScore;

		GSData data = new GSData (levelData);

		LogEventRequest_COMP_SCORE_UPDATE progUpdateEvent = new LogEventRequest_COMP_SCORE_UPDATE ();
		// The competition score is written under the fixed path "COMPETITION_" as
		// {competitionScore: value}.
		progUpdateEvent.Set_PATH ("COMPETITION_");
		progUpdateEvent.Set_VALUE (data);

		progUpdateEvent.Send ((response) => {
			if(response.HasErrors) {
				PPLogger.e("Failed to update user progress on game spark");
			}

		});
	}

	public void GetUserCompetitionScore() {
		LogEventRequest_COMP_SCORE_QUERY logEventRequest = new LogEventRequest_COMP_SCORE_QUERY ();
		logEventRequest.Set_PATH (string.Empty);
		logEventRequest.Send ((response) => {
			// An error response is dropped with no log and no event.
			if(!response.HasErrors) {
				List<object> data = response.ScriptData.GetObjectList("data");
				foreach (object currentData in data) { 
					if (currentData is Dictionary<string, object>) {
						foreach (KeyValuePair<string, object> kvp in currentData as Dictionary<string, object>)
						{
							// Every nested dictionary is parsed whatever its key; the key is
							// passed along as the level name.
							if(kvp.Value is Dictionary<string, object> ) {
								ParseCompetitionData(kvp.Key, kvp.Value as Dictionary<string, object>);
							}
						}
					}
				}
			}
		});
	}



	private void ParseCompetitionData(string levelName, Dictionary<string, object> itemData) {
		// When the dictionary has no "competitionScore" entry, the default "0" stays, so a score
		// of 0 is broadcast.
		string rawScore = "0";
		foreach (KeyValuePair<string, object> kvp in itemData)
		{
			if(kvp.Key.Equals("competitionScore")) {
				rawScore = kvp.Value.ToString();
			}
		}

		float score = -1;
		// The event is broadcast only if the conversion succeeds; for "12.5" it carries 12.5f, and
		// a value that cannot be parsed is logged with no broadcast.
		try {
			score = System.Convert.ToSingle(rawScore);
			GlobalEventManager.Broadcast<float>(GlobalEvent.COMPETITION_SCORE_RECIEVED, score);
		} catch (Exception e) {
			PPLogger.e("Error happened while parsing the value of the competition score " + e.ToString());
		}

        
	}
}
