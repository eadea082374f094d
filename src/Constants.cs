/*
 * Holds the app's shared fixed values: deck id lists, Contentful URLs and type names, storage key
 * strings, analytics event names, deck type and release flag strings, game timing values, loot
 * timings in ticks, deck table column names and override name prefixes. No methods run here; other
 * code reads these members directly. The const members are copied into calling code at compile
 * time, while the static array and tick fields are built when the class is first used.
 */
using System;

public class Constants
{
	/// <summary>
	/// Deck id lists. The five entries here also appear among the nine in the list below, which
	/// adds category_famous, category_garvalin, category_aroundtheworld and category_toys. Both are
	/// static fields because a C# const cannot hold an array.
	/// </summary>
	public static string[] POST_V3_FREE_DECKS = new string[]{ "category_videogames", "category_superheroes", "category_charades", "category_movies", "category_cdstest" };
	public static string[] PRE_V3_FREE_DECKS = new string[]{ "category_videogames", "category_charades", "category_famous", "category_movies", "category_garvalin", "category_superheroes", "category_aroundtheworld", "category_toys", "category_cdstest" };

	//// CONTENTFUL

	public const string SERVER_SYNC_FIRST_URL = "https://cdn.contentful.com/spaces/YOUR_SPACE_ID/sync?initial=true&access_token=YOUR_CONTENTFUL_ACCESS_TOKEN";
	/// <summary>
	/// The same access_token query parameter also appears on its own in SERVER_ACCESS_TOKEN.
	/// </summary>
	public const string SERVER_URL = "https://cdn.contentful.com/spaces/YOUR_SPACE_ID/entries?access_token=YOUR_CONTENTFUL_ACCESS_TOKEN";
	public const string SERVER_ACCESS_TOKEN = "access_token=YOUR_CONTENTFUL_ACCESS_TOKEN";
	public const int PERIODIC_CHECK_MINUTES_INTERVAL =  10;
	public const string SERVER_NEXT_SYNC_URL_KEY = "_CDSNextSyncURL";
	public const string CDS_FIRST_PULL = "_CDSFirstCall";
	public const string CDS_RESET_v6_1 = "_CDS_RESET_6.1";
	/// <summary>
	/// These match the sys.type values Contentful gives items in a sync response, where deleted
	/// entries and live entries are told apart by this field.
	/// </summary>
	public const string CONTENTFUL_TYPE_DELETED = "DeletedEntry";
	public const string CONTENTFUL_TYPE_ENTRY = "Entry";

	//// SETTINGS

	public const string VIBRATE_KEY = "VIBRATE_KEY";
	public const string KEY_NOTIFICATION = "_LOOT_NOTIFICATION_OPTION";

	//// VERSUS

	public const int VERSUS_NUM_ROUNDS = 2;
	/// <summary>
	/// Each team has three keys: score, correct and incorrect. The two sets differ only in the team
	/// digit.
	/// </summary>
	public const string VERSUS_TEAM1_SCORE_KEY = "TEAM1_SCORE";
	public const string VERSUS_TEAM2_SCORE_KEY = "TEAM2_SCORE";
	public const string VERSUS_TEAM1_CORRECT_KEY = "TEAM1_CORRECT";
	public const string VERSUS_TEAM1_INCORRECT_KEY = "TEAM1_INCORRECT";
	public const string VERSUS_TEAM2_CORRECT_KEY = "TEAM2_CORRECT";
	public const string VERSUS_TEAM2_INCORRECT_KEY = "TEAM2_INCORRECT";
	public const string NUM_GAMES_ENDED = "_NUM_GAMES_ENDED";

	//// RESOURCES
	public const string DECKICON_PATH_PREFIX = "Art/DeckIcons/";
	/// <summary>
	/// Both paths end with a slash, as does the deck icon prefix above, so a file name can be
	/// joined on directly.
	/// </summary>
	public const string RESOURCES_MUSIC_PATH = "Audio/Music/";
	public const string RESOURCES_SFX_PATH = "Audio/SFX/";

	//// DEV CODE
	
	public const string CODE_ENTRY_KEYS = "_CODE_ENTRY_KEYS";
	public const string CODE_DEBUG_MENU = "lcdev123";
	public const string CODE_CDS_HARD_RESET = "lootreset000";

	//// FTE

	public const string FTE_KEY = "_FTE_KEY";
	public const string SHOW_HELP_FTE_KEY = "FTE";

	public const string SCREEN_DECK_SELECT = "CategorySelectScreen";
	public const string SCREEN_DECK_DESCRIPTION = "CategoryDescriptionScreen";
	public const string SCREEN_FTE_POPUP = "FTEPopup";

	//// LOOT_SYSTEM

	// SUCCESSIVE UNLOCK VERSION 1
	public const string LOOT_SYSTEM_UNLOCK_NUM = "_LOOT_SYSTEM_UNLOCK_NUM";
	/// <summary>
	/// Twelve durations in ticks, where one tick is 100 nanoseconds. Entry 0 is zero, then come 1,
	/// 3 and 5 minutes and 1 hour, then 120 hours for each of the last seven. TimeSpan(h, m, s)
	/// takes hours first, so new TimeSpan(0, 1, 0) is one minute, or 600,000,000 ticks, and
	/// TimeSpan(120, 0, 0) is 4,320,000,000,000 ticks.
	/// </summary>
	public static long[] LOOT_REWARD_TIMING = new long[] { 
															0, 
															new TimeSpan(0, 1, 0).Ticks, 
															new TimeSpan(0, 3, 0).Ticks, 
															new TimeSpan(0, 5, 0).Ticks, 
															new TimeSpan(1, 0, 0).Ticks, 
															new TimeSpan(120, 0, 0).Ticks, 
															new TimeSpan(120, 0, 0).Ticks, 
															new TimeSpan(120, 0, 0).Ticks,
															new TimeSpan(120, 0, 0).Ticks,
															new TimeSpan(120, 0, 0).Ticks,
															new TimeSpan(120, 0, 0).Ticks,
															new TimeSpan(120, 0, 0).Ticks
	};
	/// <summary>
	/// 48 hours is 1,728,000,000,000 ticks, exactly twice LOOT_NOTIFICATION_MINIMUM below. This is
	/// a static field rather than a const because TimeSpan.Ticks is not a compile-time constant.
	/// </summary>
	public static long LOOT_REWARD_HIDE_CUTOFF = new TimeSpan(48, 0, 0).Ticks;

	public const string GAMESTATISTICS_ANALYTICS_EVENT = "GameStatistics";
	public const string SCORE_TALLY_ANALYTICS_SCREEN = "ScoreTallyScreen";
	public const string LOOT_SYSTEM_ANALYTICS_KEY = "SlotMachine";

	public const string CAMERA_TAKE_PICTURES_ANALYTICS_KEY = "PictureTaken";

	public const string CAMERA_SHARE_PICTURE_ANALYTICS_KEY = "SharePicture";
	public const string CAMERA_SHARE_FACEBOOK_ANALYTICS_KEY = "ShareFacebook";
	public const string CAMERA_SHARE_TWITTER_ANALYTICS_KEY = "ShareTwitter";
	public const string CAMERA_SHARE_INSTAGRAM_ANALYTICS_KEY = "ShareInstagram";

	public const string NEWS_VIEW_ANALYTICS_KEY = "NewsViewed";
	public const string NEWS_CLICKED_ANALYTICS_KEY = "NewsClicked";

	public const string AR_ENTER_ANALYTICS_KEY = "AREnter";
	public const string AR_EXIT_ANALYTICS_KEY = "ARExit";
	public const string AR_LOCKON_ANALYTICS_KEY = "ARLockOn";

	public const string LOOT_NOTIFICATION_POPUP_ANALYTICS_KEY = "LootSystemNotificationPopup";
	public const string LOOT_SYSTEM_SHOW_ANALYTICS_KEY = "LootSystem";
	public const string LOOT_SYSTEM_UNLOCK_SHOWN_ANALYTICS_KEY = "LootSystemUnlock";

	public const string IAP_ANALYTICS_KEY = "IAPPurchase";

	public const string SCORESCREEN_SKIP_ANALYTICS_KEY = "ScoreScreenSkip";

	//// FTE SPECIFICS
	public const string FTE_INTRO_EVENT = "FTEIntro";
	public const string FTE_INTRO_DOOKIE = "FTEIntroDookie";
	public const string FTE_DECKSELECT_EVENT = "FTEDeckSelect";
	public const string FTE_LOOT_SYSTEM = "FTELootSystem";
	public const string FTE_GAMEOVER_DOOKIE = "FTEGameOverDookie";
	public const string FTE_GAMEOVER = "FTEGameOver";

	//// Deck Types
	public const string DECKTYPE_FREE = "Free";
	/// <summary>
	/// Deck type values. DECKTYPE_FREEROTATION is the only one with a space in it, so any exact
	/// string comparison must use it verbatim.
	/// </summary>
	public const string DECKTYPE_VIRAL = "Viral";
	public const string DECKTYPE_IAP = "IAP";
	public const string DECKTYPE_AR = "AR";
	public const string DECKTYPE_FREEROTATION = "Free Rotation";
	public const string DECKTYPE_LOOT = "Loot";

	//// Release Flags
	public const string RELEASE_FLAG_UNFINISHED = "unfinished";
	/// <summary>
	/// Six release flag strings, all lower case and two of them hyphenated, unlike the mixed-case
	/// deck type strings above.
	/// </summary>
	public const string RELEASE_FLAG_DEVONLY = "dev-only";
	public const string RELEASE_FLAG_PUBLISHED = "published";
	public const string RELEASE_FLAG_PUBLISHED_NEW = "published-new";
	public const string RELEASE_FLAG_QA = "qa";
	public const string RELEASE_FLAG_EXPIRED = "expired";

	/// <summary>
	/// Game mechanic variables
	/// </summary>
	public const float GAME_PLACE_ON_FOREHEAD_TIME = 3f;		// Play with Phone on Head Tutorial
	/// <summary>
	/// GAME_START_COUNTDOWN_MAX does not include GAME_START_DELAY. With these values, the time from
	/// the end of the forehead step to the end of the countdown is 0.2 + 3 = 3.2 in the same unit.
	/// </summary>
	public const float GAME_START_COUNTDOWN_MAX = 3f;			// Countdown Timer after Phone on head, Full Opacity state duration (NOT INCLUDING THE START_DELAY)
	public const float GAME_CARD_COOLDOWN = 0.5f; 				// Delay until you are able to press next card
	public const float GAME_SHOW_NEXT_CARD_DELAY = 0.35f;		// Delay of showing next card
	public const float GAME_OUT_OF_POSITION_WARNING_TIME = 6f; 	// Delay until game pauses for detecting if phone is out of place
	public const float GAME_START_DELAY = 0.2f;					// Delay until countdown actually starts
	public const float GAME_END_DELAY = 0.5f;					// Allowance for final words to finish showing

	/// <summary>
	/// Two float thresholds for the colour states, 15 and 5, with the red value being the smaller
	/// one.
	/// </summary>
	public const float GAME_YELLOW_TIME = 15f; //Timing of color state can be adjusted later
	public const float GAME_RED_TIME = 5f;

	////
	/// LOOT-SYSTEM

	public const long LOOT_NOTIFICATION_MINIMUM = 864000000000; // Minimum number of ticks before loot system notifications can be displayed. This is equal to 24 hours.
	public const string LOOT_NOTIFICATION_MAYBE_KEY = "_LOOT_NOTIF_MAYBE_COUNT"; // PlayerPref key for counting when user dismisses something that's not exactly "Yes" or "No"
	/// <summary>
	/// A limit of 3 for the count stored under the key above.
	/// </summary>
	public const int LOOT_NOTIFICATION_MAYBE_NOSHOW_LIMIT = 3;

	/// <summary>
	/// Six ascending day offsets: 3 first, then every 7 days from 7 to 35. This is a static field,
	/// so the array's contents can change at run time, unlike a const.
	/// </summary>
	public static int[] LOCAL_NOTIFICATION_DAYS = new int[] { 3, 7, 14, 21, 28, 35 }; // Days to display custom notifs after a user has left the game currently for the AM version. No less than 3 days.

	/// <summary>
	/// Declared float but set from the integer literal 24, which C# converts implicitly to 24f.
	/// </summary>
	public const float VIRAL_COOLDOWN_HOURS = 24; // time before locked viral decks in deck page is un-locked
	//// End of VIRAL

	public const string MYSTERY_DECK_ID = "MysteryDeckDummy";

	/// Sharing
	public const string INSTAGRAM_BUNDLE_ID_ANDROID = "com.instagram.android";

	//// SQLLITE

	// Table Name
	public const string SQL_KEY_DECKS = "Decks";

	// Decks Table

	public const string SQL_KEY_DECKID = "id"; 
	/// <summary>
	/// Column names for the deck table. SQL_KEY_DECKTYPE maps to the plain name type, not deckType,
	/// and SQL_KEY_DECKID maps to id.
	/// </summary>
	public const string SQL_KEY_ANALYTICSID = "analyticsId";
	public const string SQL_KEY_DESCRIPTION = "description";
	public const string SQL_KEY_DISPLAYNAME = "displayName";
	public const string SQL_KEY_MUSICVOLUME = "musicVolume";
	public const string SQL_KEY_STOREID = "storeId";
	public const string SQL_KEY_STREAKSET = "streakSet";
	public const string SQL_KEY_TIMEPERROUND = "timePerRound";
	public const string SQL_KEY_DECKTYPE = "type";
	public const string SQL_KEY_WORDS = "words";
	public const string SQL_KEY_ISLEET = "isLeet";
	public const string SQL_WORDS_DELIMITER = "|";
	public const string SQL_KEY_DECKICON = "deckIcon";
	public const string SQL_KEY_MUSIC_OVERRIDE = "musicOverride";
	public const string SQL_KEY_STINGER_OVERRIDE = "stingerOverride";
	public const string SQL_KEY_ASSETBUNDLEPATH = "assetBundlePath";
	public const string SQL_KEY_RELEASEFLAG = "releaseFlag";
	public const string SQL_KEY_ISADULT = "isAdult";
	public const string SQL_KEY_UNLOCKCODE = "unlockCode";
	public const string SQL_KEY_CODEUNLOCKONLY = "codeUnlockOnly";

	public const string SQL_KEY_AD_URL = "newsUrl";
	public const string SQL_KEY_AD_STARTTIME = "newsStartDate";
	public const string SQL_KEY_AD_ENDTIME = "newsEndDate";

	/// <summary>
	/// The event keys use plain names such as startDate and endDate, which differ from the news
	/// keys above that carry a news prefix.
	/// </summary>
	public const string SQL_KEY_EVENTS = "events";
	public const string SQL_KEY_EVENTSTARTDATE = "startDate";
	public const string SQL_KEY_EVENTENDDATE = "endDate";
	public const string SQL_KEY_EVENTSEASONAL = "seasonalDecks";
	public const string SQL_KEY_EVENTWEEKLY = "weeklyDecks";
	public const string SQL_KEY_EVENTTHEMEDECKS = "themeDecks";
	public const string SQL_KEY_EVENTNOTIFICATIONCOPY = "notificationMessage";

	public const string EVENTS_LOCALNOTIFCICATIONS_KEY = "EventsLocalNotificationId";
	public const string EVENTS_LOCALNOTIFICATION_GROUP_KEY = "_EventLocalNotificationGroupId";
	public const string EVENTS_LOCALPOPUP_TIME_KEY = "_EventLocalPopupKey";

	/// <summary>
	/// Each override prefix ends with an underscore, so any text appended after it stays separated
	/// from the prefix.
	/// </summary>
	public const string OVERRIDE_PATH_GAMEOVERSFX = "GameOverSFX_";
	public const string OVERRIDE_PATH_PASSSFX = "PassSFX_";
	public const string OVERRIDE_PATH_ACCEPTSFX = "AcceptSFX_";
	public const string OVERRIDE_PATH_COUNTDOWNSFX = "CountdownSFX_";
	public const string OVERRIDE_PATH_PLACEONFOREHEADSFX = "PlaceOnForeheadSFX_";
	public const string OVERRIDE_PATH_GAMEBACKGROUND = "GameBackground_";
	public const string OVERRIDE_PATH_MATCHREVIEWBACKGROUND = "MatchReviewBackground_";
	public const string OVERRIDE_PATH_PLACEONFOREHEAD_SPRITE = "PlaceOnForeheadSprite_";
	public const string OVERRIDE_PATH_COUNTDOWN_1 = "Countdown1_";
	public const string OVERRIDE_PATH_COUNTDOWN_2 = "Countdown2_";
	public const string OVERRIDE_PATH_COUNTDOWN_3 = "Countdown3_";
}
