using UnityEngine;

/// <summary>
/// PersitanceConstants
/// serves as a central place for all preference keys in the game for easier maintanance
/// 
/// Contants are  public to be accessed out of class scope and static so there is no means for accessing it
/// through object instance, any accessor to constant should access it via class name
/// </summary>
public class PersistanceConstants {
	/// Different Keys for persisting / retrieving values to/from Android's and iOS's Shared Storage (PlayerPrefs)
	public static string LIVES_NUMBER_KEY        = "LivesNumberKey";
	public static string SCORE_KEY               = "ScoreKey";
	public static string SPINS_NUMBER_KEY        = "SpinsNumberKey";
	
	public static string ADS_PURCHASED 			 = "AdsPurchased";
	
	public static string SPINS_TIMER 			 = "SpinsTimer";
    public static string LIVES_TIMER             = "LivesTimer";
    public static string KEYS_TIMER              = "KeysTimer";

	public static string MUSICS_ON_OFF_KEY 		 = "MusicOnOff";
	public static string SOUND_ON_OFF_KEY 		 = "SoundOnOff";

	public static string LEVELS_PACKAGES 		 = "LevelsPackages";
    public static string SOCIAL_KEYS_IDS         = "SocialKeysCount";
	//no competition till now
	public static string PLAYER_SCORE			 = "PlayerScore";
	

	public static string PLAYER_SOCIAL_ID		 = "PlayerSocialID";
	public static string PLAYER_NAME 			 = "PlayerName";
	public static string PLAYER_COMPETITION_SCORE= "PlayerCompetitionScore"	;

	public static string LEVELS_PLAYED_COUNT     = "LevelsPlayedCount"       ;
	

	public static string LATEST_LOGGED_IN_USER_SOCIAL_ID = "LatestLoggedInUserId";


    public static string ADS_SHOWEN_NUMBER = "AdsShownNumber";

}
