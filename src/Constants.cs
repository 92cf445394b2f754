/*
 * Holds compile-time constants for the game: the version, game-service achievement, leaderboard
 * and event identifiers, thresholds for each achievement tier, social and store links,
 * notification intervals, stat ceilings, analytics dimension indices and server endpoints. Every
 * member shown is const, so it is reached through the type name with no instance, even though the
 * class derives from MonoBehaviour. Const values are copied into the code that uses them at build
 * time, so a change takes effect only after the callers are rebuilt.
 */
using UnityEngine;

public class Constants : MonoBehaviour {
	
	// application
	public const string appName = "Moto Racing 3D";
	/// <summary>
	/// The integer code and the readable name are separate values; neither is derived from the
	/// other, so a release needs both edited.
	/// </summary>
	public const int versionCode = 77;
	public const string versionName = "1.5.6";
	/// <summary>
	/// As a const false, any branch that tests this flag is settled at build time and the true path
	/// never runs.
	/// </summary>
	public const bool isROW = false;
	
	// gameservice
	// achievements
	public const string achievementNoBrakeBronze = "YOUR_ACHIEVEMENT_ID_NO_BRAKE_BRONZE";
	public const string achievementAroundTheWorldBronze = "YOUR_ACHIEVEMENT_ID_AROUND_THE_WORLD_BRONZE";
	public const string achievementTheChampionBronze = "YOUR_ACHIEVEMENT_ID_THE_CHAMPION_BRONZE";
	public const string achievementOnFireBronze = "YOUR_ACHIEVEMENT_ID_ON_FIRE_BRONZE";
	public const string achievementCoffeeBreakBronze = "YOUR_ACHIEVEMENT_ID_COFFEE_BREAK_BRONZE";
	public const string achievementUndeathBronze = "YOUR_ACHIEVEMENT_ID_UNDEATH_BRONZE";
	public const string achievementRichieRichBronze = "YOUR_ACHIEVEMENT_ID_RICHIE_RICH_BRONZE";
	
	public const string achievementNoBrakeSilver = "YOUR_ACHIEVEMENT_ID_NO_BRAKE_SILVER";
	public const string achievementAroundTheWorldSilver = "YOUR_ACHIEVEMENT_ID_AROUND_THE_WORLD_SILVER";
	public const string achievementTheChampionSilver = "YOUR_ACHIEVEMENT_ID_THE_CHAMPION_SILVER";
	public const string achievementOnFireSilver = "YOUR_ACHIEVEMENT_ID_ON_FIRE_SILVER";
	public const string achievementCoffeeBreakSilver = "YOUR_ACHIEVEMENT_ID_COFFEE_BREAK_SILVER";
	public const string achievementUndeathSilver = "YOUR_ACHIEVEMENT_ID_UNDEATH_SILVER";
	public const string achievementRichieRichSilver = "YOUR_ACHIEVEMENT_ID_RICHIE_RICH_SILVER";
	
	public const string achievementNoBrakeGold = "YOUR_ACHIEVEMENT_ID_NO_BRAKE_GOLD";
	public const string achievementAroundTheWorldGold = "YOUR_ACHIEVEMENT_ID_AROUND_THE_WORLD_GOLD";
	public const string achievementTheChampionGold = "YOUR_ACHIEVEMENT_ID_THE_CHAMPION_GOLD";
	public const string achievementOnFireGold = "YOUR_ACHIEVEMENT_ID_ON_FIRE_GOLD";
	public const string achievementCoffeeBreakGold = "YOUR_ACHIEVEMENT_ID_COFFEE_BREAK_GOLD";
	public const string achievementUndeathGold = "YOUR_ACHIEVEMENT_ID_UNDEATH_GOLD";
	public const string achievementRichieRichGold = "YOUR_ACHIEVEMENT_ID_RICHIE_RICH_GOLD";

	/// <summary>
	/// Racer has its three tiers grouped together here, and its counts appear with the other tiers'
	/// thresholds below.
	/// </summary>
	public const string achievementRacerBronze = "YOUR_ACHIEVEMENT_ID_RACER_BRONZE";
	public const string achievementRacerSilver = "YOUR_ACHIEVEMENT_ID_RACER_SILVER";
	public const string achievementRacerGold = "YOUR_ACHIEVEMENT_ID_RACER_GOLD";

	// leaderboards
	public const string leaderboardOneWay = "YOUR_LEADERBOARD_ID_ONE_WAY";
	public const string leaderboardTwoWay = "YOUR_LEADERBOARD_ID_TWO_WAY";
	public const string leaderboardTimeAttack = "YOUR_LEADERBOARD_ID_TIME_ATTACK";
	public const string leaderboardMaxDistance = "YOUR_LEADERBOARD_ID_MAX_DISTANCE";
	
	// events
	public const string eventCoinsCollected 	= "YOUR_EVENT_ID_COINS_COLLECTED";
	public const string eventMadeNearMisses 	= "YOUR_EVENT_ID_MADE_NEAR_MISSES";
	public const string eventDrivedKilometers 	= "YOUR_EVENT_ID_DRIVED_KILOMETERS";
	public const string eventDrivedHighSpeed 	= "YOUR_EVENT_ID_DRIVED_HIGH_SPEED";
	public const string eventPurchasedRim 		= "YOUR_EVENT_ID_PURCHASED_RIM";
	public const string eventPurchasedCar 		= "YOUR_EVENT_ID_PURCHASED_CAR";
	public const string eventPurchasedColor 	= "YOUR_EVENT_ID_PURCHASED_COLOR";
	public const string eventPurchasedVinyl 	= "YOUR_EVENT_ID_PURCHASED_VINYL";
	public const string eventWonGame 			= "YOUR_EVENT_ID_WON_GAME";
	
	// some achievements have durations and counts, define them here
	public const float achievementNoBrakeBronzeDuration = 20f;
	public const int achievementAroundTheWorldBronzeMetres = 5000;
	public const int achievementTheChampionBronzeScore = 10000;
	public const int achievementOnFireBronzeCount = 10;
	public const float achievementCoffeeBreakBronzeDuration = 80f;
	public const int achievementUndeathBronzeCount = 30;
	public const int achievementRichieRichBronzeCount = 3;
	public const int achievementRacerBronzeCount = 3;
	
	public const float achievementNoBrakeSilverDuration = 50f;
	public const int achievementAroundTheWorldSilverMetres = 15000;
	public const int achievementTheChampionSilverScore = 50000;
	public const int achievementOnFireSilverCount = 30;
	public const float achievementCoffeeBreakSilverDuration = 120f;
	public const int achievementUndeathSilverCount = 50;
	public const int achievementRichieRichSilverCount = 5;
	public const int achievementRacerSilverCount = 10;
	
	public const float achievementNoBrakeGoldDuration = 90f;
	public const int achievementAroundTheWorldGoldMetres = 20000;
	public const int achievementTheChampionGoldScore = 100000;
	public const int achievementOnFireGoldCount = 50;
	public const float achievementCoffeeBreakGoldDuration = 150f;
	public const int achievementUndeathGoldCount = 80;
	public const int achievementRichieRichGoldCount = 8;
	public const int achievementRacerGoldCount = 30;
	
	public const string facebookPage = "examplemotoracingpage";
	public const string facebookPageID = "YOUR_FACEBOOK_PAGE_ID";
	public const string twitterHandle = "exampleracingstudio";
	public const string googlePlusURL = "https://market.android.com/details?id=com.example.motoracing3d";
	public const string marketURL = "market://details?id=com.example.motoracing3d";

	// push id
	public const int pushIDInterval1 = 24*60*60;
	public const int pushIDInterval2 = 7*24*60*60;
	public const int pushIDInterval3 = 30*24*60*60;
	public const int pushIDInterval5 = 2*24*60*60;

	// some top value of stats
	public const float topMaxSpeed = 400f;
	public const float topAcceleration = 100f;
	public const float topHandling = 250f;
	public const float topBraking = 250f;
	public const float topNitro = 8f;
	
	// to provide a guaranteed car after advert is shown
	public const int guaranteedCar = 2;
	
	// analytics constants
	public const int analyticsDimensionControl = 1;
	public const int analyticsDimensionCamera = 2;
	public const int analyticsDimensionIsOnline = 3;
	
	// analytics game constants
	public const int analyticsGameDimensionControl = 1;
	public const int analyticsGameDimensionCamera = 2;
	
	// urls
	public const string facebookAppLinkURL = "https://fb.me/YOUR_APP_LINK_ID";
	public const string urlLocalizationFacebookPreviewImage = "http://motoracing.example/static/img/fbpreview.jpg";
	public const string urlLocalizationFile = "http://motoracing.example/static/localization/{version}.csv";
	public const string urlBundleSceneFile = "http://motoracing.example/bundle/scene/{file}.unity3D";
	public const string urlMultiplayerSaveGame = "http://motoracing.example/cmd/savegame2";
	public const string urlMultiplayerFindGame = "http://motoracing.example/cmd/findgame2";
	public const string urlSync = "http://motoracing.example/cmd/sync";
	public const string urlGetBatch = "http://motoracing.example/cmd/getbatch";
	public const string urlCheckBatch = "http://motoracing.example/cmd/checkbatch";
	public const string urlSyncContacts = "http://motoracing.example/cmd/pb";
	public const string urlVerifyPurchase = "http://motoracing.example/cmd/verifypurchase";
	public const string urlIntelligentRedirect = "http://redirect.example";
	/// <summary>
	/// This endpoint already carries a query string, so any extra parameters must be appended with
	/// &amp; rather than ?.
	/// </summary>
	public const string urlMediation = "http://motoracing.example/cmd/mediation?row=1";
}
