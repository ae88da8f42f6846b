/*
 * Holds build-wide settings for the mini game: version strings, feature switches, identifiers used
 * as event keys, ad frequencies and service keys. The const members are compiled into every
 * caller, so changing one needs a rebuild of the code that uses it. The static fields without
 * const can be changed at runtime by other code.
 */
using UnityEngine;

public static class ExclusiveConstants
{
    public const string DB_APP_VERSION = "1.1.4";
    /// <summary>
    /// Tied to DB_APP_VERSION so the store and database version strings cannot drift apart.
    /// </summary>
    public const string STORE_VERSION_NUM = DB_APP_VERSION;

    public static bool LOAD_FROM_RESOURCES = true;
    public static bool SINGLE_GAME_PLATFORM = true;

    public static bool MINI_GAME_HAS_LEVELS = true;
    public static int NUM_MINI_GAMES = 17;
    public static long APP_BONUS_CREDIT = 1;

    /// <summary>
    /// This field and the two capture flags below start at the default false until other code sets
    /// them.
    /// </summary>
    public static bool MINI_GAME_DEV_MODE;
   
    public static bool CAPTURE_APP_PREVIEW_MODE;
    public static bool CAPTURE_CROSS_PROMO_MODE;

    #region AppStrings

    /// <summary>
    /// The Android version code is an integer, while the Apple build number is a dotted string,
    /// matching the format each store expects.
    /// </summary>
    public const int ANDROID_BUILD_VERSON_CODE = 1;

    public const string APPLE_BUILD_VERSON_NUMBER = "1.0.0";

    public const string PRODUCT_NAME = "talnetro-games-27";
    public const string PACKAGE = "com.winrgames.juicyjelly";
    
    public const string APPLE_ID = "YOUR_APPLE_APP_ID";
    public const string ANDROID_ID = "com.winrgames.juicyjelly";
    #endregion
    #region MiniGame

    public const bool MINI_GAME_LEVEL_LEADERBOARD = false;

    /// <summary>
    /// ExclusiveTicketEvent uses MINIGAME_ID and the three event strings below it as dictionary
    /// keys, so renaming any of them also renames those keys; each event string repeats the ID as
    /// its prefix.
    /// </summary>
    public const string MINIGAME_ID = "GameJuicyJelly";
    public const string MINIGAME_SCORE_EVENT = "GameJuicyJelly-ScoreEvent";
    public const string MINIGAME_CHARACTER_BONUS = "GameJuicyJelly-CharacterBonus";
    public const string MINIGAME_CHALLENGE = "GameJuicyJelly-Challenge";
    public const string MINIGAME_NAME = "JuicyJelly";

    public const int MINIGAME_REWARD_INDEX = 18;
    public const string MINIGAME_REWARD_EVENT_ID = "user_bonus_sp17";
    public const string MINIGAME_REWARD_EVENT_CODE = "sp17";
    public const int MINIGAME_FIRST_CHALLENGE = 60;
    public const int MINIGAME_CHALLENGE_INCREASE_BY = 60;

    public const string MINIGAME_BACKGROUND_MUSIC_PATH = "SFX/";
    public const string MINIGAME_BACKGROUND_MUSIC_FILE = "BGM";

    public const int VIDEO_AD_FREQUENCY = 4;
    public const int INTERSTITIAL_AD_FREQUENCY = 2;
    #endregion

    #region Ads

    public const string ANDROID_SUPERSONIC_KEY = "YOUR_ANDROID_SUPERSONIC_KEY";
    public const string APPLE_SUPERSONIC_KEY = "YOUR_APPLE_SUPERSONIC_KEY";

    public const string ONESIGNAL_APP_ID = "YOUR_ONESIGNAL_APP_ID";
    public const string GOOGLE_PROJECT_NUMBER = "YOUR_GOOGLE_PROJECT_NUMBER";

    public const string ANDROID_TAPRESEARCH_TOKEN = "";
    public const string APPLE_TAPRESEARCH_TOKEN = "";


    public const string SOOMLA_APP_KEY = "YOUR_SOOMLA_APP_KEY";
    #endregion
    #region Kiip

    public const string KIIP_APPLE_KEY = "YOUR_KIIP_APPLE_KEY";
    public const string KIIP_APPLE_SECRET = "YOUR_KIIP_APPLE_SECRET";

    public const string KIIP_ANDROID_KEY = "YOUR_KIIP_ANDROID_KEY";
    public const string KIIP_ANDROID_SECRET = "YOUR_KIIP_ANDROID_SECRET";
    #endregion

    public const int QUALITY_MANAGER_TARGET_FRAMERATE = 60;
}
