/*
 * Holds the game's shared settings as public static fields and fills three collections once, in
 * the static constructor. GameConfiguration maps key strings to boxed values, WOF_PRIZES lists
 * SystemPrize entries in a fixed order, and AchievementsDictionary maps each achievement enum
 * value to its entity. Several string fields are not settings themselves but keys into
 * GameConfiguration, so such a setting is read by indexing the dictionary with the field. Other
 * components read these fields directly, and Initializer writes ANDROID_DEVICE_ID once the device
 * id arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static, so each value is shared by the whole process and read without an
/// instance; none is readonly or const, so any caller can reassign them at runtime.
/// </summary>
public class GameProperties
{
	//main configuration structure
	public static Dictionary<String, System.Object> GameConfiguration = new Dictionary<String, System.Object>();

	//package name is sent to server [MUST BE SET BY DEVELOPER]
	public static String PACKAGE = "me.quaridex.billiradsmaster";

	//global parameters that are used to build the game
	public static String CURRENT_NETWORK = "fb";
	public static String LIFE_ID = "YOUR_FB_LIFE_OBJECT_ID";
	public static String SPIN_ID = "YOUR_FB_SPIN_OBJECT_ID";
	public static String KEY_ID = "YOUR_FB_KEY_OBJECT_ID";
	/// <summary>
	/// Upper limits for the three stocks; nothing in this class clamps a value against them, so any
	/// bound check happens where they are read.
	/// </summary>
	public static int MAX_LIVES = 15;
	public static int MAX_SPINS = 5;
	public static int MAX_KEYS = 3;
	public static float ADS_RECURRENCE = 2;
	/// <summary>
	/// 3600 seconds is one hour per spin update step, twice the 1800-second (30 minute) step used
	/// for lives.
	/// </summary>
	public static int SPINS_UPDATE_TIME = 3600; //time in seconds between each useStockInt update
	public static int LIVES_UPDATE_TIME = 1800; //time in seconds between each useStockInt update
	/// <summary>
	/// Filled in list order by the static constructor, so index 0 is the Extra Spin prize and index
	/// 4 the Direction Hint; the third SystemPrize argument runs 0 to 4 alongside that order.
	/// </summary>
	public static List<SystemPrize> WOF_PRIZES = new List<SystemPrize>();
	/// <summary>
	/// Reminder texts come in pairs with the titles below: LIVES_FULL_* for a full chalk count,
	/// SPINS_FULL_* for full spins and PACKAGE_UNLOCKED_* for free tickets.
	/// </summary>
	public static String LIVES_FULL_REMINDER = "Your chalk box is full, come back and play";
	public static String SPINS_FULL_REMINDER = "Wheel of fortune spins are full, come back and try your luck";
	public static String PACKAGE_UNLOCKED_REMINDER = "It seems you didn't get enough tickets, collect these free tickets to continue playing";
	public static String LIVES_FULL_TITLE = "Full Chalks";
	public static String SPINS_FULL_TITLE = "Full Spins";
	public static String PACKAGE_UNLOCKED_TITLE = "Free Tickets";

	//misc
	public static String IOS_APP_ID = "IOS_APP_ID";

	//Score WEIGHTS
	public static int BALL_SCORE = 1000;
	public static int EXTRA_HIT_SCORE = 1000;
	public static int EXTRA_SECOND_SCORE = 5;

	//competition properties
	public static int COMPETITION_WAIT_FOR_PLAYER_TO_FINISH = 60;
	public static int COMPETITION_TIME_TO_FINISH = 55;
	public static float COMPETITION_SCORE_FACTOR = 1.5f;

	//Achievements properties
	public static Dictionary<AchievementsManager.AchievementEnum, AchievementEntity> AchievementsDictionary = new Dictionary<AchievementsManager.AchievementEnum, AchievementEntity>();

	/// <summary>
	/// Like IOS_APP_ID, each of these strings equals its own field name and serves only as a key
	/// into GameConfiguration; the actual value is stored under it in the static constructor.
	/// Reassigning one of these fields afterwards makes later lookups use a key that was never
	/// added, and the indexer then throws KeyNotFoundException.
	/// </summary>
	public static String NOTIFICATION_TIME_THRESHOLD = "NOTIFICATION_TIME_THRESHOLD";
	public static String IOS_LEADERBOARD_ID = "IOS_LEADERBOARD_ID";
	public static String ANDROID_LEADERBOARD_ID = "ANDROID_LEADERBOARD_ID";
	public static String ANDROID_LEADERBOARD_NAME = "ANDROID_LEADERBOARD_NAME";

	public static String KPI_API_KEY = "YOUR_KPI_API_KEY";
	/// <summary>
	/// Request texts come as message and dialog-title pairs for spins, chalks and tickets, followed
	/// by one pair for sending gifts.
	/// </summary>
	public static String ASK_FOR_SPIN = "Can you send me a free spin?";
	public static String ASK_FRIENDS_FOR_SPIN_TITLE = "Ask your friends for free spins";
	public static String ASK_FOR_LIFE = "Can you send me a free chalk?";
	public static String ASK_FRIENDS_FOR_LIFE_TITLE = "Ask your friends for free chalks";
	public static String ASK_FOR_KEY = "Can you send me a ticket?";
	public static String ASK_FRIENDS_FOR_KEY_TITLE = "Ask your friends for tickets";
	public static String SEND_GIFTS_FOR_FRIENDS = "Here is a gift for you";
	public static String SEND_GIFTS_FOR_FRIENDS_TITLE = "Send gifts to your friends";
	
	public static String LEVEL_ENTRY = "EntryScene";
	public static String LIVES_TEMPLATE_MAIN_SCENE = "HomeScene";
	public static String LEVEL_SCENE = "LevelScene";
	/// <summary>
	/// Stays null until Initializer.OnAndroidIdLoaded stores the id, so a reader running early in
	/// startup can still see null.
	/// </summary>
	public static String ANDROID_DEVICE_ID = null;
	public static string GOOGLE_ADVERTISMENT_ID = null;
	
	
	//in-game, external power-ups
	public static string IN_GAME_P1_ID = "PU_InGameUndo"; //UNDO hit
	/// <summary>
	/// The three in-game power-up ids follow the same order as the IN_GAME_POWERUP_1 to 3 prizes in
	/// WOF_PRIZES: undo, spin hint, direction hint.
	/// </summary>
	public static string IN_GAME_P2_ID = "PU_InGameSpinHint";  
	public static string IN_GAME_P3_ID = "PU_InGameDirHint"; 
	
	public static string START_GAME_P1_ID = "PU_"; 
	public static string START_GAME_P2_ID = "PU_"; 
	public static string START_GAME_P3_ID = "PU_"; 

	public static int INITIAL_POWERUPS_COUNT = 3; //number of each power-up initially
	public static int POWERUP_PACK_SIZE = 3;
	
	
	/// <summary>
	/// Runs once, before the first access to any GameProperties member and after every static field
	/// initializer, so the key strings and empty collections already exist when Add is called. Add
	/// throws ArgumentException on a repeated key, and an exception here fails the type initializer
	/// and leaves the whole class unusable, so every key must stay distinct.
	/// </summary>
	static GameProperties()
	{
	
		// Initializer reads this entry with a direct string cast, so the stored value has to
		// remain a string.
		GameConfiguration.Add(GameProperties.IOS_APP_ID, "YOUR_IOS_APP_ID");
		// Stored as a boxed int 10, unlike the string values around it, so a reader must unbox it
		// as int; a string cast on it throws InvalidCastException.
		GameConfiguration.Add(GameProperties.NOTIFICATION_TIME_THRESHOLD, 10);
		GameConfiguration.Add(GameProperties.IOS_LEADERBOARD_ID, "me.quaridex.billiradsmaster.leaderboard");
		GameConfiguration.Add(GameProperties.ANDROID_LEADERBOARD_ID, "YOUR_ANDROID_LEADERBOARD_ID");
		GameConfiguration.Add(GameProperties.ANDROID_LEADERBOARD_NAME, "leaderboard_top_scores");

		//When changing these make sure you also change the lookup dictionaries
		WOF_PRIZES.Add(new SystemPrize(PrizesEnum.EXTRA_SPIN, 5, 0, "Extra Spin"));
		WOF_PRIZES.Add(new SystemPrize(PrizesEnum.EXTRA_LIVES, 6, 1, "Extra Chalk"));
		WOF_PRIZES.Add(new SystemPrize(PrizesEnum.IN_GAME_POWERUP_1, 3, 2, "Undo Powerup"));
		WOF_PRIZES.Add(new SystemPrize(PrizesEnum.IN_GAME_POWERUP_2, 3, 3, "Spin Hint"));
		WOF_PRIZES.Add(new SystemPrize(PrizesEnum.IN_GAME_POWERUP_3, 3, 4, "Direction Hint"));
		
		//When changing these make sure you also change the data in AchievementsManager
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.BEGINNER, 
			new AchievementEntity(AchievementsManager.AchievementEnum.BEGINNER, 5, "Beginner", "Score any ball", true, "YOUR_ANDROID_ACHIEVEMENT_BEGINNER_ID", "achievement_beginner", "me_quaridex_billiradsmaster_beginner", "me.quaridex.billiradsmaster.beginner"));
		// Each AchievementEntity repeats its dictionary key as its first argument, and the two
		// should stay equal so a lookup by enum returns the entity for that same enum.
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.WONDERING_CUE, 
			new AchievementEntity(AchievementsManager.AchievementEnum.WONDERING_CUE, 5, "Wondering Cue", "A hit without touching any ball", true, "YOUR_ANDROID_ACHIEVEMENT_WONDERING_CUE_ID", "achievement_wondering_cue", "me_quaridex_billiradsmaster_wonderingcue", "me.quaridex.billiradsmaster.wonderingcue"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.CUE_LOVER, 
			new AchievementEntity(AchievementsManager.AchievementEnum.CUE_LOVER, 5, "Cue Lover", "Score Cue", true, "YOUR_ANDROID_ACHIEVEMENT_CUE_LOVER_ID", "achievement_cue_lover", "me_quaridex_billiradsmaster_cuelover", "me.quaridex.billiradsmaster.cuelover"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.CHALLENGER, 
			new AchievementEntity(AchievementsManager.AchievementEnum.CHALLENGER, 5, "Challenger", "Start a multiplayer game", false, "YOUR_ANDROID_ACHIEVEMENT_CHALLENGER_ID", "achievement_challenger", "me_quaridex_billiradsmaster_challenger", "me.quaridex.billiradsmaster.challenger"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.MR_ENGLISH, 
			new AchievementEntity(AchievementsManager.AchievementEnum.MR_ENGLISH, 5, "Mr. English", "Hit with side spin", true, "YOUR_ANDROID_ACHIEVEMENT_MR_ENGLISH_ID", "achievement_mr._english", "me_quaridex_billiradsmaster_mrenglish", "me.quaridex.billiradsmaster.mrenglish"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.HEAD_SHOT, 
			new AchievementEntity(AchievementsManager.AchievementEnum.HEAD_SHOT, 5, "Head Shot", "hit with follow (Top) spin", true, "YOUR_ANDROID_ACHIEVEMENT_HEAD_SHOT_ID", "achievement_headshot", "me_quaridex_billiradsmaster_headshot", "me.quaridex.billiradsmaster.headshot"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.DIGGER, 
			new AchievementEntity(AchievementsManager.AchievementEnum.DIGGER, 5, "Digger", "Perform a draw shot (Bottom spin)", true, "YOUR_ANDROID_ACHIEVEMENT_DIGGER_ID", "achievement_digger", "me_quaridex_billiradsmaster_digger", "me.quaridex.billiradsmaster.digger"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.NICK_OF_TIME, 
			new AchievementEntity(AchievementsManager.AchievementEnum.NICK_OF_TIME, 5, "Nick of time", "Win level with no remaining hits", true, "YOUR_ANDROID_ACHIEVEMENT_NICK_OF_TIME_ID", "achievement_nick_of_time", "me_quaridex_billiradsmaster_nickoftime", "me.quaridex.billiradsmaster.nickoftime"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.PLAYED_5S, 
			new AchievementEntity(AchievementsManager.AchievementEnum.PLAYED_5S, 5, "5S", "Played 5 levels", false, "YOUR_ANDROID_ACHIEVEMENT_PLAYED_5S_ID", "achievement_5_s", "me_quaridex_billiradsmaster_5s", "me.quaridex.billiradsmaster.5s"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.PLAYED_10X, 
			new AchievementEntity(AchievementsManager.AchievementEnum.PLAYED_10X, 10, "10 X", "Played 10 levels", false, "YOUR_ANDROID_ACHIEVEMENT_PLAYED_10X_ID", "achievement_10_x", "me_quaridex_billiradsmaster_10x", "me.quaridex.billiradsmaster.10x"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.BANKER, 
			new AchievementEntity(AchievementsManager.AchievementEnum.BANKER, 15, "Banker", "Score a ball after rail bounce (Bank Shot)", false, "YOUR_ANDROID_ACHIEVEMENT_BANKER_ID", "achievement_banker", "me_quaridex_billiradsmaster_banker", "me.quaridex.billiradsmaster.banker"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.KICKER, 
			new AchievementEntity(AchievementsManager.AchievementEnum.KICKER, 15, "Kicker", "Score a ball after rail cue bounce (Kick Shot)", false, "YOUR_ANDROID_ACHIEVEMENT_KICKER_ID", "achievement_kicker", "me_quaridex_billiradsmaster_kicker", "me.quaridex.billiradsmaster.kicker"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.WORTHY_ADVERSARY, 
			new AchievementEntity(AchievementsManager.AchievementEnum.WORTHY_ADVERSARY, 20, "Worthy Adversary", "Win a multiplayer game in VS mode", false, "YOUR_ANDROID_ACHIEVEMENT_WORTHY_ADVERSARY_ID", "achievement_worthy_adversary", "me_quaridex_billiradsmaster_worthyadversary", "me.quaridex.billiradsmaster.worthyadversary"));
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.PLAYED_50R, 
			new AchievementEntity(AchievementsManager.AchievementEnum.PLAYED_50R, 50, "50 R", "Played 50 levels", false, "YOUR_ANDROID_ACHIEVEMENT_PLAYED_50R_ID", "achievement_50_r", "me_quaridex_billiradsmaster_50r", "me.quaridex.billiradsmaster.50r"));
		// Last of the fifteen entries; a new entry needs an AchievementEnum value not used above,
		// because a repeated key throws inside the static constructor.
		AchievementsDictionary.Add(AchievementsManager.AchievementEnum.PLAYED_100Z, 
			new AchievementEntity(AchievementsManager.AchievementEnum.PLAYED_100Z, 100, "100 Z", "Played 100 levels", false, "YOUR_ANDROID_ACHIEVEMENT_PLAYED_100Z_ID", "achievement_100_z", "me_quaridex_billiradsmaster_100z", "me.quaridex.billiradsmaster.100z"));
	}
}
