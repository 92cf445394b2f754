using UnityEngine;
using System;

/// <summary>
/// The player's data. Nothing is cached: every member reads and writes PlayerPrefs, so a second
/// start sees what the first one saved.
/// </summary>
public class DataController
{
	public enum CoinTransactionType { SINGLEPLAYER, DAILYBONUS, REWARDEDAD, FREEOFFER, CARPURCHASE, CARUPGRADE, GARAGEITEM, MULTIPLAYERBET, MULTIPLAYERWIN }

	public const int startingCoins = 5000;
	/// <summary>
	/// Level n needs n * xpPerLevel more XP to reach level n + 1.
	/// </summary>
	public const int xpPerLevel = 1000;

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

	#region prefs helpers
	static int getInt(string key, int def = 0) { return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : def; }
	static void setInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	static bool getBool(string key, bool def = false) { return getInt(key, def ? 1 : 0) != 0; }
	static void setBool(string key, bool value) { setInt(key, value ? 1 : 0); }
	static float getFloat(string key, float def = 0f) { return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : def; }
	static void setFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
	static string getString(string key, string def = "") { return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : def; }
	static void setString(string key, string value) { PlayerPrefs.SetString(key, value); }
	#endregion

	#region coins, tickets, XP
	public int coins
	{
		get { return getInt("coins", startingCoins); }
		set { setInt("coins", Mathf.Max(0, value)); }
	}

	public void addCoins(int amount, CoinTransactionType type)
	{
		coins += Mathf.Max(0, amount);
	}

	public void removeCoins(int amount, CoinTransactionType type)
	{
		coins -= Mathf.Max(0, amount);
	}

	public int tickets
	{
		get { return getInt("tickets"); }
		set
		{
			int old = tickets;
			setInt("tickets", Mathf.Max(0, value));
			if (tickets != old && ticketsChanged != null)
			{
				ticketsChanged();
			}
		}
	}

	public int xp
	{
		get { return getInt("xp"); }
	}

	public void addXP(int amount)
	{
		if (amount > 0)
		{
			setInt("xp", xp + amount);
		}
	}

	/// <summary>
	/// Whole part: playerLevel; fraction: progress to the next level.
	/// </summary>
	public float level
	{
		get
		{
			int rest = xp;
			int l = 1;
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
	static string upgradeKey(string stat, string model) { return "upgrade_" + stat + "_" + model; }

	public int getMaxSpeedUpgradeLevelForCar(string model) { return getInt(upgradeKey("maxSpeed", model)); }
	public int getAccelerationUpgradeLevelForCar(string model) { return getInt(upgradeKey("acceleration", model)); }
	public int getHandlingUpgradeLevelForCar(string model) { return getInt(upgradeKey("strafeSpeed", model)); }
	public int getBrakingUpgradeLevelForCar(string model) { return getInt(upgradeKey("brakingSpeed", model)); }
	public int getNitroUpgradeLevelForCar(string model) { return getInt(upgradeKey("nitro", model)); }

	public void increaseMaxSpeedUpgradeLevel(string model) { setInt(upgradeKey("maxSpeed", model), getMaxSpeedUpgradeLevelForCar(model) + 1); }
	public void increaseAccelerationUpgradeLevel(string model) { setInt(upgradeKey("acceleration", model), getAccelerationUpgradeLevelForCar(model) + 1); }
	public void increaseStrafeSpeedUpgradeLevel(string model) { setInt(upgradeKey("strafeSpeed", model), getHandlingUpgradeLevelForCar(model) + 1); }
	public void increaseBrakingSpeedUpgradeLevel(string model) { setInt(upgradeKey("brakingSpeed", model), getBrakingUpgradeLevelForCar(model) + 1); }
	public void increaseNitroUpgradeLevel(string model) { setInt(upgradeKey("nitro", model), getNitroUpgradeLevelForCar(model) + 1); }

	/// <summary>
	/// True when bought, or while a free test drive of the car lasts.
	/// </summary>
	public bool isCarPurchased(string model)
	{
		return getBool("carPurchased_" + model) || hoursLeftForFreeCar(model) > 0;
	}

	public void setCarPurchased(string model, bool purchased)
	{
		setBool("carPurchased_" + model, purchased);
	}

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

	/// <summary>
	/// Whole hours (rounded up) left of a free test drive of the car; 0 when none.
	/// </summary>
	public int hoursLeftForFreeCar(string model)
	{
		int left = getInt("freeCarUntil_" + model) - Utilities.currentTimestamp;
		return left > 0 ? (left + 3599) / 3600 : 0;
	}

	/// <summary>
	/// Grants a free test drive of the car for that many hours from now.
	/// </summary>
	public void giveFreeCar(string model, int hours)
	{
		setInt("freeCarUntil_" + model, Utilities.currentTimestamp + hours * 3600);
	}

	public string lastSelectedCarModel
	{
		get
		{
			ApplicationController app = ApplicationController.instance;
			string first = app != null && app.cars != null && app.cars.Count > 0 ? app.cars[0].model : "";
			return getString("lastSelectedCarModel", first);
		}
		set { setString("lastSelectedCarModel", value); }
	}
	#endregion

	#region garage items
	static string itemKey(string model, GarageItem item) { return "item_" + model + "_" + item.GetType().Name + "_" + item.index; }

	/// <summary>
	/// A free item counts as purchased.
	/// </summary>
	public bool isGarageItemPurchased(string model, GarageItem item)
	{
		return item.price <= 0 || getBool(itemKey(model, item));
	}

	public void setGarageItemPurchased(string model, GarageItem item)
	{
		setBool(itemKey(model, item), true);
	}

	public int getLastSelectedColorForCar(string model) { return getInt("lastColor_" + model); }
	public void setLastSelectedColorForCar(string model, int index) { setInt("lastColor_" + model, index); }
	public int getLastSelectedDecalForCar(string model) { return getInt("lastDecal_" + model); }
	public void setLastSelectedDecalForCar(string model, int index) { setInt("lastDecal_" + model, index); }
	public int getLastSelectedTiresForCar(string model) { return getInt("lastTires_" + model); }
	public void setLastSelectedTiresForCar(string model, int index) { setInt("lastTires_" + model, index); }
	#endregion

	#region missions, levels, daily bonus
	public int currentMissionId
	{
		get { return getInt("currentMissionId", 1); }
		set { setInt("currentMissionId", value); }
	}

	public bool getIsMissionRewardCollected(int id) { return getBool("missionReward_" + id); }
	public void setIsMissionRewardCollected(int id, bool collected) { setBool("missionReward_" + id, collected); }

	public bool getLevelUnlocked(int level) { return getBool("levelUnlocked_" + level); }
	public void setLevelUnlocked(int level, bool unlocked) { setBool("levelUnlocked_" + level, unlocked); }

	/// <summary>
	/// The day from which the next daily bonus can be claimed; today until the first claim.
	/// </summary>
	public DateTime nextBonusDate
	{
		get
		{
			long ticks;
			if (long.TryParse(getString("nextBonusDate"), out ticks))
			{
				return new DateTime(ticks);
			}
			return UnbiasedTime.Instance.Now().Date;
		}
		set { setString("nextBonusDate", value.Ticks.ToString()); }
	}

	public int lastClaimedDailyBonusDayNumber
	{
		get { return getInt("lastClaimedDailyBonusDayNumber"); }
		set { setInt("lastClaimedDailyBonusDayNumber", value); }
	}
	#endregion

	#region high scores
	public int highscoreForOneWay { get { return getInt("highscoreForOneWay"); } set { setInt("highscoreForOneWay", value); } }
	public int highscoreForTwoWay { get { return getInt("highscoreForTwoWay"); } set { setInt("highscoreForTwoWay", value); } }
	public int highscoreForTimeAttack { get { return getInt("highscoreForTimeAttack"); } set { setInt("highscoreForTimeAttack", value); } }

	/// <summary>
	/// Keeps the largest distance ever set.
	/// </summary>
	public float highscoreForMaxDistance
	{
		get { return getFloat("highscoreForMaxDistance"); }
		set
		{
			if (value > highscoreForMaxDistance)
			{
				setFloat("highscoreForMaxDistance", value);
			}
		}
	}
	#endregion

	#region feature usage, offers, reminders (Unix seconds)
	public int featureUsageDailyBonus { get { return getInt("featureUsageDailyBonus"); } set { setInt("featureUsageDailyBonus", value); } }
	public int featureUsageQuests { get { return getInt("featureUsageQuests"); } set { setInt("featureUsageQuests", value); } }
	public int featureUsagePasscode { get { return getInt("featureUsagePasscode"); } set { setInt("featureUsagePasscode", value); } }
	public int featureUsageShareCar { get { return getInt("featureUsageShareCar"); } set { setInt("featureUsageShareCar", value); } }
	public int batchEmailLastDisplay { get { return getInt("batchEmailLastDisplay"); } set { setInt("batchEmailLastDisplay", value); } }
	public int lastWatchAndEarnTime { get { return getInt("lastWatchAndEarnTime"); } set { setInt("lastWatchAndEarnTime", value); } }
	public int lastVersionRemindTime { get { return getInt("lastVersionRemindTime"); } set { setInt("lastVersionRemindTime", value); } }

	public bool isOfferCompleted(FreeOfferType type) { return getBool("offerCompleted_" + type); }
	public void setOfferCompleted(FreeOfferType type, bool completed) { setBool("offerCompleted_" + type, completed); }

	public bool offerRateCompleted { get { return isOfferCompleted(FreeOfferType.RATE); } set { setOfferCompleted(FreeOfferType.RATE, value); } }
	public bool offerFacebookCompleted { get { return isOfferCompleted(FreeOfferType.FBLIKE); } set { setOfferCompleted(FreeOfferType.FBLIKE, value); } }
	public bool offerMultiplayerCompleted { get { return getBool("offerMultiplayerCompleted"); } set { setBool("offerMultiplayerCompleted", value); } }
	/// <summary>
	/// Whether the mail invite may still be offered.
	/// </summary>
	public bool offerMailAvailable { get { return getBool("offerMailAvailable", true); } set { setBool("offerMailAvailable", value); } }

	/// <summary>
	/// How many passcodes the player has entered.
	/// </summary>
	public int codes { get { return getInt("codes"); } set { setInt("codes", value); } }
	#endregion

	#region app, settings, tutorials
	public int launchCount { get { return getInt("launchCount"); } set { setInt("launchCount", value); } }
	public int installTimeStamp { get { return getInt("installTimeStamp"); } set { setInt("installTimeStamp", value); } }
	/// <summary>
	/// 1 turns the level locks on.
	/// </summary>
	public int versionCode { get { return getInt("versionCode", 1); } set { setInt("versionCode", value); } }
	/// <summary>
	/// 0 low (light themes, fewer effects), 1 normal, 2 high (UI updated every frame).
	/// </summary>
	public int qualityLevel { get { return getInt("qualityLevel", 1); } set { setInt("qualityLevel", value); } }
	public ControlMode controlMode { get { return (ControlMode)getInt("controlMode"); } set { setInt("controlMode", (int)value); } }

	public bool shouldDisplayTutorialForControls { get { return getBool("tutorialControls", true); } set { setBool("tutorialControls", value); } }
	public bool shouldDisplayTutorialForHighSpeed { get { return getBool("tutorialHighSpeed", true); } set { setBool("tutorialHighSpeed", value); } }
	public bool shouldDisplayTutorialForNitro { get { return getBool("tutorialNitro", true); } set { setBool("tutorialNitro", value); } }

	public int gamePlayCount { get { return getInt("gamePlayCount"); } set { setInt("gamePlayCount", value); } }

	/// <summary>
	/// An interstitial is due after every third race.
	/// </summary>
	public bool shouldDisplayInterstitials { get { return gamePlayCount > 0 && gamePlayCount % 3 == 0; } }

	public int user_id { get { return getInt("user_id"); } set { setInt("user_id", value); } }
	public string pass { get { return getString("pass"); } set { setString("pass", value ?? ""); } }
	#endregion
}
