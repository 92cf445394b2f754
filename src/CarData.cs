/*
 * Describes one car's base stats, upgrade caps, size and cosmetic options as serialized data,
 * while its upgrade levels, chosen cosmetics and purchase state are read from and written to
 * DataController.instance, keyed by the model string. The upgraded stat and upgrade price
 * properties are recomputed on every read from the base values and the stored level, so they
 * change as soon as an increase method runs. The color, decal and tire getters index the available
 * arrays with a stored index, and the setters store the passed item's index field, so that field
 * must equal the item's array position for a set value to read back.
 */
using UnityEngine;
using System;
using I2.Loc;

[System.Serializable]
public class CarData 
{
	public string model;
	/// <summary>
	/// NonSerialized keeps index out of Unity serialization, so it stays at its default of 0 unless
	/// code assigns it after loading.
	/// </summary>
	[NonSerialized]
	public int index;
	public int price;
	public int levelLock;
	public bool hasExtraLife;
	public float maxSpeed;
	public float braking;
	public float handling;
	public float acceleration;
	public float nitro;
	public int maxSpeedMaxUpgrades;
	public int brakingMaxUpgrades;
	public int handlingMaxUpgrades;
	public int accelerationMaxUpgrades;
	public int nitroMaxUpgrades;
	public int engineSoundID;
	public int maxEngineGear;
	public Vector2 size;
	public CarColor[] availableColors;
	public CarDecal[] availableDecals;
	public CarTire[] availableTires;
	public float xRotationFactor = 3.15f;
	public float riderFoldFactor = 2f;

	public int maxSpeedUpgradeLevel { get { return DataController.instance.getMaxSpeedUpgradeLevelForCar(model); } }
	public int brakingUpgradeLevel { get { return DataController.instance.getBrakingUpgradeLevelForCar(model); } }
	public int handlingUpgradeLevel { get { return DataController.instance.getHandlingUpgradeLevelForCar(model); } }
	public int accelerationUpgradeLevel { get { return DataController.instance.getAccelerationUpgradeLevelForCar(model); } }
	public int nitroUpgradeLevel { get { return DataController.instance.getNitroUpgradeLevelForCar(model); } }

	/// <summary>
	/// Each upgrade level adds a fixed step to the base value: 260 × 0.03 = 7.8 for max speed, 7.5
	/// for braking and handling, 3 for acceleration and 1 for nitro. For example, maxSpeed 200 at
	/// level 3 gives 200 + 23.4 = 223.4.
	/// </summary>
	public float upgradedMaxSpeed { get { return maxSpeed + maxSpeedUpgradeLevel * 260f * 0.03f; } }
	public float upgradedBraking { get { return braking + brakingUpgradeLevel * 250f * 0.03f;  } }
	public float upgradedHandling { get { return handling + handlingUpgradeLevel * 250f * 0.03f; } }
	public float upgradedAcceleration { get { return acceleration + accelerationUpgradeLevel * 100f * 0.03f; } }
	public float upgradedNitro { get { return nitro + nitroUpgradeLevel * 1f; } }
	/// <summary>
	/// Cost grows linearly with level and is floored to whole hundreds; level × price is multiplied
	/// as ints before the float division. For price 25000 at level 2: (2500 + 50000 / 20) / 100 =
	/// 50, giving 5000. Braking uses the gentler 15 and 30 divisors, and nitro the steepest, 5 and
	/// 10.
	/// </summary>
	public int upgradeMaxSpeedPrice { get { return Mathf.FloorToInt((price / 10f + maxSpeedUpgradeLevel * price / 20f) / 100f) * 100; } }
	public int upgradeAccelerationPrice { get { return Mathf.FloorToInt((price / 10f + accelerationUpgradeLevel * price / 20f) / 100f) * 100; } }
	public int upgradeHandlingPrice { get { return Mathf.FloorToInt((price / 10f + handlingUpgradeLevel * price / 20f) / 100f) * 100; } }
	public int upgradeBrakingPrice { get { return Mathf.FloorToInt((price / 15f + brakingUpgradeLevel * price / 30f) / 100f) * 100; } }
	public int upgradeNitroPrice { get { return Mathf.FloorToInt((price / 5f + nitroUpgradeLevel * price / 10f) / 100f) * 100; } }

	/// <summary>
	/// Only the stored level changes here; the upgraded values and prices pick it up on their next
	/// read.
	/// </summary>
	public void increaseMaxSpeedUpgradeLevel() { DataController.instance.increaseMaxSpeedUpgradeLevel(model); }
	public void increaseBrakingUpgradeLevel() { DataController.instance.increaseBrakingSpeedUpgradeLevel(model); }
	public void increaseHandlingUpgradeLevel() { DataController.instance.increaseStrafeSpeedUpgradeLevel(model); }
	public void increaseAccelerationUpgradeLevel() { DataController.instance.increaseAccelerationUpgradeLevel(model); }
	public void increaseNitroUpgradeLevel() { DataController.instance.increaseNitroUpgradeLevel(model); }

	public CarColor lastSelectedColor { 
		get 
		{ 
			// The stored index is used unchecked, so a value outside availableColors throws
			// IndexOutOfRangeException; the decal and tire getters behave the same way.
			return availableColors[DataController.instance.getLastSelectedColorForCar(model)]; 
		} 
		set { DataController.instance.setLastSelectedColorForCar(model, value.index); } 
	}
	
	public CarDecal lastSelectedDecal { 
		get 
		{ 
			return availableDecals[DataController.instance.getLastSelectedDecalForCar(model)]; 
		} 
		set { DataController.instance.setLastSelectedDecalForCar(model, value.index); } 
	}
	
	public CarTire lastSelectedTire { 
		get 
		{ 
			return availableTires[DataController.instance.getLastSelectedTiresForCar(model)]; 
		} 
		set { DataController.instance.setLastSelectedTiresForCar(model, value.index); } 
	}
	
	public bool isPurchased 
	{ 
		// A price of 0 counts the car as owned whatever the stored flag says, so setting false on
		// a free car does not change what this getter returns.
		get { return price == 0 || DataController.instance.isCarPurchased(model); }
		set { DataController.instance.setCarPurchased(model, value); }
	}
}
