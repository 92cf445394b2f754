/*
 * Wraps PlayerPrefs in a singleton that is created on first use. Each member builds a key, often
 * ending in a model, index or type, and reads or writes it directly, using a default when the key
 * is missing. Booleans are stored as the ints 0 and 1, and a date is stored as a string of ticks.
 * The coin and ticket setters clamp at zero, and ticketsChanged fires only when the stored ticket
 * count actually changes. A few reads use ApplicationController's car list, so they need it
 * loaded. XP is kept as a running total and turned into a level on every read.
 */
using UnityEngine;
using System;

// The player's data. Nothing is cached: every member reads and writes PlayerPrefs, so a second
// start sees what the first one saved.
public class DataController
{
	public enum CoinTransactionType { SINGLEPLAYER, DAILYBONUS, REWARDEDAD, FREEOFFER, CARPURCHASE, CARUPGRADE, GARAGEITEM, MULTIPLAYERBET, MULTIPLAYERWIN }

	/// <summary>
	/// The coins getter returns this while no coins key exists.
	/// </summary>
	const int startingCoins = 5000;
	// Level n needs n * xpPerLevel more XP to reach level n + 1.
	const int xpPerLevel = 1000;

	/// <summary>
	/// The class is not a MonoBehaviour, so the instance getter creates it with new and no scene
	/// object is needed.
	/// </summary>
	static DataController _instance;

	public static DataController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DataController();
			}
			return _instance;
		}
	}

	public static event Action ticketsChanged;

	/// <summary>
	/// def becomes the default int, so a missing key reads back as def.
	/// </summary>
	static bool getBool(string key, bool def = false) { return PlayerPrefs.GetInt(key, def ? 1 : 0) != 0; }
	static void setBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	#region coins, tickets, XP
	public int coins
	{
		get { return PlayerPrefs.GetInt("coins", startingCoins); }
		// Negative results are stored as 0.
		set { PlayerPrefs.SetInt("coins", Mathf.Max(0, value)); }
	}

	public void addCoins(int amount, CoinTransactionType type)
	{
		// A negative amount counts as 0, so addCoins never lowers the balance.
		coins += Mathf.Max(0, amount);
	}

	public void removeCoins(int amount, CoinTransactionType type)
	{
		// The setter floors the result at zero. For example, removing 700 from 500 stores 0.
		coins -= Mathf.Max(0, amount);
	}

	public int tickets
	{
		get { return PlayerPrefs.GetInt("tickets"); }
		set
		{
			// The old value is read before writing, and the clamped value is read again afterward.
			// Setting -3 when the count is already 0 therefore raises no event.
			int old = tickets;
			PlayerPrefs.SetInt("tickets", Mathf.Max(0, value));
			if (tickets != old && ticketsChanged != null)
			{
				ticketsChanged();
			}
		}
	}

	public void addXP(int amount)
	{
		if (amount > 0)
		{
			// Amounts of 0 or less are ignored.
			PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp") + amount);
		}
	}

	// Whole part: playerLevel; fraction: progress to the next level.
	public float level
	{
		get
		{
			int rest = PlayerPrefs.GetInt("xp");
			int l = 1;
			// Reaching level n + 1 takes n × 1000 XP on top of level n. For example, 2500 XP
			// leaves 1500 after level 1, which is short of 2000, so level returns 2 + 1500/2000 =
			// 2.75.
			while (rest >= l * xpPerLevel)
			{
				rest -= l * xpPerLevel;
				l++;
			}
			return l + rest / (float)(l * xpPerLevel);
		}
	}

	public int playerLevel
	{
		get { return Mathf.FloorToInt(level); }
	}
	#endregion

	#region cars
	/// <summary>
	/// For example, upgrade_maxSpeed_ followed by the model.
	/// </summary>
	static string upgradeKey(string stat, string model) { return "upgrade_" + stat + "_" + model; }

	public int getMaxSpeedUpgradeLevelForCar(string model) { return PlayerPrefs.GetInt(upgradeKey("maxSpeed", model)); }
	public int getAccelerationUpgradeLevelForCar(string model) { return PlayerPrefs.GetInt(upgradeKey("acceleration", model)); }
	/// <summary>
	/// Handling is stored under the strafeSpeed key, the same key increaseStrafeSpeedUpgradeLevel
	/// writes.
	/// </summary>
	public int getHandlingUpgradeLevelForCar(string model) { return PlayerPrefs.GetInt(upgradeKey("strafeSpeed", model)); }
	public int getBrakingUpgradeLevelForCar(string model) { return PlayerPrefs.GetInt(upgradeKey("brakingSpeed", model)); }
	public int getNitroUpgradeLevelForCar(string model) { return PlayerPrefs.GetInt(upgradeKey("nitro", model)); }

	/// <summary>
	/// Each increase reads the stored level and writes it back plus one. No upper bound is applied
	/// here.
	/// </summary>
	public void increaseMaxSpeedUpgradeLevel(string model) { PlayerPrefs.SetInt(upgradeKey("maxSpeed", model), getMaxSpeedUpgradeLevelForCar(model) + 1); }
	public void increaseAccelerationUpgradeLevel(string model) { PlayerPrefs.SetInt(upgradeKey("acceleration", model), getAccelerationUpgradeLevelForCar(model) + 1); }
	public void increaseStrafeSpeedUpgradeLevel(string model) { PlayerPrefs.SetInt(upgradeKey("strafeSpeed", model), getHandlingUpgradeLevelForCar(model) + 1); }
	public void increaseBrakingSpeedUpgradeLevel(string model) { PlayerPrefs.SetInt(upgradeKey("brakingSpeed", model), getBrakingUpgradeLevelForCar(model) + 1); }
	public void increaseNitroUpgradeLevel(string model) { PlayerPrefs.SetInt(upgradeKey("nitro", model), getNitroUpgradeLevelForCar(model) + 1); }

	// Bought, or within a free test drive.
	public bool isCarPurchased(string model)
	{
		return getBool("carPurchased_" + model) || hoursLeftForFreeCar(model) > 0;
	}

	public void setCarPurchased(string model, bool purchased)
	{
		setBool("carPurchased_" + model, purchased);
	}

	/// <summary>
	/// Counts the entries in ApplicationController's car list whose isPurchased is true.
	/// </summary>
	public int getPurchasedCarCount()
	{
		int count = 0;
		foreach (CarData car in ApplicationController.instance.cars)
		{
			if (car.isPurchased)
			{
				count++;
			}
		}
		return count;
	}

	// Whole hours, rounded up.
	public int hoursLeftForFreeCar(string model)
	{
		// A missing key reads as 0, which leaves a negative value and returns 0. With 90 s left
		// the result is (90 + 3599) / 3600 = 1, and 3601 s gives 2.
		int left = PlayerPrefs.GetInt("freeCarUntil_" + model) - Utilities.currentTimestamp;
		return left > 0 ? (left + 3599) / 3600 : 0;
	}

	public void giveFreeCar(string model, int hours)
	{
		// The end time counts from now and replaces any earlier end time instead of adding to it.
		PlayerPrefs.SetInt("freeCarUntil_" + model, Utilities.currentTimestamp + hours * 3600);
	}

	// The first bike of the list until one is chosen.
	public string lastSelectedCarModel
	{
		// The default needs the car list to be loaded and non-empty.
		get { return PlayerPrefs.GetString("lastSelectedCarModel", ApplicationController.instance.cars[0].model); }
		set { PlayerPrefs.SetString("lastSelectedCarModel", value); }
	}
	#endregion

	#region garage items
	/// <summary>
	/// The key includes the item's runtime type name and its index. A colour and a decal with the
	/// same index therefore use different keys. ApplicationController sets the indexes when it
	/// loads the car list.
	/// </summary>
	static string itemKey(string model, GarageItem item) { return "item_" + model + "_" + item.GetType().Name + "_" + item.index; }

	// A free item counts as purchased.
	public bool isGarageItemPurchased(string model, GarageItem item)
	{
		// Items with a price of 0 or less need no stored flag.
		return item.price <= 0 || getBool(itemKey(model, item));
	}

	public void setGarageItemPurchased(string model, GarageItem item)
	{
		setBool(itemKey(model, item), true);
	}

	/// <summary>
	/// A missing key reads as 0, the first item in the list.
	/// </summary>
	public int getLastSelectedColorForCar(string model) { return PlayerPrefs.GetInt("lastColor_" + model); }
	public void setLastSelectedColorForCar(string model, int index) { PlayerPrefs.SetInt("lastColor_" + model, index); }
	public int getLastSelectedDecalForCar(string model) { return PlayerPrefs.GetInt("lastDecal_" + model); }
	public void setLastSelectedDecalForCar(string model, int index) { PlayerPrefs.SetInt("lastDecal_" + model, index); }
	public int getLastSelectedTiresForCar(string model) { return PlayerPrefs.GetInt("lastTires_" + model); }
	public void setLastSelectedTiresForCar(string model, int index) { PlayerPrefs.SetInt("lastTires_" + model, index); }
	#endregion

	#region missions, levels, daily bonus
	public int currentMissionId
	{
		// Missions are numbered from 1.
		get { return PlayerPrefs.GetInt("currentMissionId", 1); }
		set { PlayerPrefs.SetInt("currentMissionId", value); }
	}

	public bool getIsMissionRewardCollected(int id) { return getBool("missionReward_" + id); }

	public bool getLevelUnlocked(int level) { return getBool("levelUnlocked_" + level); }
	public void setLevelUnlocked(int level, bool unlocked) { setBool("levelUnlocked_" + level, unlocked); }

	// The day from which the next daily bonus can be claimed; today until the first claim.
	public DateTime nextBonusDate
	{
		get
		{
			long ticks;
			// A missing or unparsable string falls back to the current date from UnbiasedTime.
			if (long.TryParse(PlayerPrefs.GetString("nextBonusDate"), out ticks))
			{
				return new DateTime(ticks);
			}
			return UnbiasedTime.Instance.Now().Date;
		}
		// The date is stored as a string because PlayerPrefs has no long type.
		set { PlayerPrefs.SetString("nextBonusDate", value.Ticks.ToString()); }
	}

	public int lastClaimedDailyBonusDayNumber
	{
		get { return PlayerPrefs.GetInt("lastClaimedDailyBonusDayNumber"); }
		set { PlayerPrefs.SetInt("lastClaimedDailyBonusDayNumber", value); }
	}
	#endregion

	#region high scores
	public int highscoreForOneWay { get { return PlayerPrefs.GetInt("highscoreForOneWay"); } set { PlayerPrefs.SetInt("highscoreForOneWay", value); } }
	public int highscoreForTwoWay { get { return PlayerPrefs.GetInt("highscoreForTwoWay"); } set { PlayerPrefs.SetInt("highscoreForTwoWay", value); } }
	public int highscoreForTimeAttack { get { return PlayerPrefs.GetInt("highscoreForTimeAttack"); } set { PlayerPrefs.SetInt("highscoreForTimeAttack", value); } }

	// Keeps the largest distance ever set.
	public float highscoreForMaxDistance
	{
		get { return PlayerPrefs.GetFloat("highscoreForMaxDistance"); }
		set
		{
			// Values equal to or below the stored record are ignored.
			if (value > highscoreForMaxDistance)
			{
				PlayerPrefs.SetFloat("highscoreForMaxDistance", value);
			}
		}
	}
	#endregion

	#region feature usage, offers, reminders (Unix seconds)
	public int featureUsageDailyBonus { get { return PlayerPrefs.GetInt("featureUsageDailyBonus"); } set { PlayerPrefs.SetInt("featureUsageDailyBonus", value); } }
	public int featureUsageQuests { get { return PlayerPrefs.GetInt("featureUsageQuests"); } set { PlayerPrefs.SetInt("featureUsageQuests", value); } }
	public int featureUsagePasscode { get { return PlayerPrefs.GetInt("featureUsagePasscode"); } set { PlayerPrefs.SetInt("featureUsagePasscode", value); } }
	public int featureUsageShareCar { get { return PlayerPrefs.GetInt("featureUsageShareCar"); } set { PlayerPrefs.SetInt("featureUsageShareCar", value); } }
	public int batchEmailLastDisplay { get { return PlayerPrefs.GetInt("batchEmailLastDisplay"); } set { PlayerPrefs.SetInt("batchEmailLastDisplay", value); } }
	public int lastWatchAndEarnTime { get { return PlayerPrefs.GetInt("lastWatchAndEarnTime"); } set { PlayerPrefs.SetInt("lastWatchAndEarnTime", value); } }
	public int lastVersionRemindTime { get { return PlayerPrefs.GetInt("lastVersionRemindTime"); } set { PlayerPrefs.SetInt("lastVersionRemindTime", value); } }

	public bool isOfferCompleted(FreeOfferType type) { return getBool("offerCompleted_" + type); }
	public void setOfferCompleted(FreeOfferType type, bool completed) { setBool("offerCompleted_" + type, completed); }

	public bool offerRateCompleted { get { return isOfferCompleted(FreeOfferType.RATE); } set { setOfferCompleted(FreeOfferType.RATE, value); } }
	public bool offerFacebookCompleted { get { return isOfferCompleted(FreeOfferType.FBLIKE); } set { setOfferCompleted(FreeOfferType.FBLIKE, value); } }
	public bool offerMultiplayerCompleted { get { return getBool("offerMultiplayerCompleted"); } set { setBool("offerMultiplayerCompleted", value); } }
	// Whether the mail invite may still be offered.
	public bool offerMailAvailable { get { return getBool("offerMailAvailable", true); } }

	// How many passcodes the player has entered.
	public int codes { get { return PlayerPrefs.GetInt("codes"); } set { PlayerPrefs.SetInt("codes", value); } }
	#endregion

	#region app, settings, tutorials
	/// <summary>
	/// ApplicationController.Awake adds one on every start.
	/// </summary>
	public int launchCount { get { return PlayerPrefs.GetInt("launchCount"); } set { PlayerPrefs.SetInt("launchCount", value); } }
	/// <summary>
	/// 0 means not yet set, and ApplicationController.Awake fills in the current timestamp on the
	/// first start.
	/// </summary>
	public int installTimeStamp { get { return PlayerPrefs.GetInt("installTimeStamp"); } set { PlayerPrefs.SetInt("installTimeStamp", value); } }
	// 1 turns the level locks on.
	public int versionCode { get { return PlayerPrefs.GetInt("versionCode", 1); } }
	// 0 low (light themes, fewer effects), 1 normal, 2 high (UI updated every frame).
	public int qualityLevel { get { return PlayerPrefs.GetInt("qualityLevel", 1); } set { PlayerPrefs.SetInt("qualityLevel", value); } }
	/// <summary>
	/// A missing key reads as the enum member with value 0.
	/// </summary>
	public ControlMode controlMode { get { return (ControlMode)PlayerPrefs.GetInt("controlMode"); } set { PlayerPrefs.SetInt("controlMode", (int)value); } }

	public bool shouldDisplayTutorialForControls { get { return getBool("tutorialControls", true); } set { setBool("tutorialControls", value); } }
	public bool shouldDisplayTutorialForHighSpeed { get { return getBool("tutorialHighSpeed", true); } set { setBool("tutorialHighSpeed", value); } }
	public bool shouldDisplayTutorialForNitro { get { return getBool("tutorialNitro", true); } set { setBool("tutorialNitro", value); } }

	/// <summary>
	/// For example, counts of 3, 6 and 9 make shouldDisplayInterstitials true, while 0 keeps it
	/// false.
	/// </summary>
	public int gamePlayCount { get { return PlayerPrefs.GetInt("gamePlayCount"); } set { PlayerPrefs.SetInt("gamePlayCount", value); } }

	// An interstitial is due after every third race.
	public bool shouldDisplayInterstitials { get { return gamePlayCount > 0 && gamePlayCount % 3 == 0; } }

	/// <summary>
	/// 0 until the server assigns an id. ApplicationController.sync sends this value with pass and
	/// replaces both when the answer holds a non-zero id.
	/// </summary>
	public int user_id { get { return PlayerPrefs.GetInt("user_id"); } set { PlayerPrefs.SetInt("user_id", value); } }
	public string pass { get { return PlayerPrefs.GetString("pass"); } set { PlayerPrefs.SetString("pass", value); } }
	#endregion
}
