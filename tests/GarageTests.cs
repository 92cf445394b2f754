/*
 * Drives the garage screen of the menu for a fresh player with a chosen coin balance. The tests
 * page through bikes, buy a bike, preview and buy paint, and buy upgrades. They check the coins,
 * the saved purchase state, and the labels printed by "show". Balances are picked so that each
 * purchase is either just affordable or out of reach.
 */
using UnityEngine;
using Xunit;

public class GarageTests
{
	/// <summary>
	/// The coins are set after Start, so this session uses them. The commands then close the daily
	/// bonus popup and enter the garage through play now.
	/// </summary>
	static void OpenGarage(int coins)
	{
		Game.Start();
		DataController.instance.coins = coins;
		Game.Run("wait 1", "click CLOSE", "wait 1", "call MenuController.buttonPlaynowClicked false", "wait 1");
	}

	static string Model() { return GarageController.instance.currentCar.model; }

	[Fact]
	public void CarsWrapAroundAndAnUnaffordableOneOffersTheStore()
	{
		OpenGarage(5000);
		// From the first bike, PREVIOUS wraps around to the last one, bike5. Two NEXT clicks then
		// reach bike2 by way of bike1.
		Game.Run("click PREVIOUS BIKE");
		Assert.Equal("bike5", Model());
		// The max speed bar's right edge sits at 285 out of 400, about 0.71.
		Assert.Equal(285 / 400f, GarageController.instance.barMaxSpeed.anchorMax.x);
		string shown = Game.Run("click NEXT BIKE", "click NEXT BIKE", "show");
		Assert.Equal("bike2", Model());
		Assert.Contains("purchasePrice: 15,000", shown);
		Assert.Contains("[button]: BUY", shown);

		// The bike costs 15,000, which 5000 coins can't pay. BUY and Yes open the store instead,
		// and hiding it then cancelling returns to bike1 with nothing spent.
		Game.Run("click BUY", "click Yes");
		Assert.True(StoreController.isOpen);
		Game.Run("call StoreController.hide false", "click CANCEL");
		Assert.Equal("bike1", Model());
		Assert.Equal(5000, DataController.instance.coins);
	}

	[Fact]
	public void ALevelLockedCarCannotBeBought()
	{
		// Coins are no obstacle here: the level lock of 10 alone turns the buy button off.
		OpenGarage(500000);
		string shown = Game.Run("call GarageController.displayCarModel bike4", "show");
		Assert.Contains("levelLockLabel: 10", shown);
		Assert.Contains("buyButtonGO [button, off]: BUY", shown);
	}

	[Fact]
	public void BuyingACarTakesItsPriceAndKeepsIt()
	{
		OpenGarage(20000);
		// Buying costs 15,000 of the 20000 coins, leaving 5000. The bike is saved as purchased and
		// selected, and the button turns to NEXT.
		Game.Run("click NEXT BIKE", "click BUY");
		Assert.Equal(5000, DataController.instance.coins);
		Assert.True(ApplicationController.getCarWithModel("bike2").isPurchased);
		Assert.Equal("bike2", DataController.instance.lastSelectedCarModel);
		Assert.Contains("[button]: NEXT", Game.Run("show"));
	}

	[Fact]
	public void APricedPaintIsPreviewedCancelledOrBoughtAndKept()
	{
		OpenGarage(5000);
		CarController car = GarageController.instance.currentCar;
		// Picking the second paint only previews it at 2,000. The saved color index stays 0 until
		// the paint is bought.
		Game.Run("click PAINT", "click GarageItem(Clone)#2");
		Assert.Contains("purchasePrice: 2,000", Game.Run("show"));
		Assert.Equal(0, car.carData.lastSelectedColor.index);

		Game.Run("click CANCEL");
		Assert.Equal(0, car.carData.lastSelectedColor.index);
		Assert.Equal(5000, DataController.instance.coins);

		// Buying the paint takes 2000 of the 5000 coins, leaving 3000. Switching between owned
		// paints afterwards costs nothing.
		Game.Run("click GarageItem(Clone)#2", "click BUY");
		Assert.Equal(3000, DataController.instance.coins);
		Assert.Equal(1, car.carData.lastSelectedColor.index);

		Game.Run("click GarageItem(Clone)#1");
		Assert.Equal(0, car.carData.lastSelectedColor.index);
		Game.Run("click GarageItem(Clone)#2");
		Assert.Equal(1, car.carData.lastSelectedColor.index);
		Assert.Equal(3000, DataController.instance.coins);
	}

	[Fact]
	public void UpgradesTakeTheShownPriceUntilTheMaximum()
	{
		// A second start with the same folder loads the saved coins and the owned, selected bike2.
		string prefs = Game.Start();
		DataController.instance.coins = 100000;
		DataController.instance.setCarPurchased("bike2", true);
		DataController.instance.lastSelectedCarModel = "bike2";
		Game.Start(prefs);
		Game.Run("wait 1", "click CLOSE", "wait 1", "call MenuController.buttonPlaynowClicked false", "wait 1", "click UPGRADES");
		Assert.Contains("upgradeMaxSpeedCoinLabel: 1,500", Game.Run("show"));
		Game.Run("click MAXSPEED");
		// The first max speed upgrade takes 1,500 of the 100000 coins, and the next one is priced
		// at 2,200.
		Assert.Equal(98500, DataController.instance.coins);
		Assert.Equal(1, DataController.instance.getMaxSpeedUpgradeLevelForCar("bike2"));
		Assert.Contains("upgradeMaxSpeedCoinLabel: 2,200", Game.Run("show"));

		Game.Run("click HANDLING", "click BRAKING");
		Assert.Equal(1, DataController.instance.getHandlingUpgradeLevelForCar("bike2"));
		Assert.Equal(1, DataController.instance.getBrakingUpgradeLevelForCar("bike2"));

		// After five max speed upgrades the label reads MAX, and one more click leaves the coins
		// unchanged.
		Game.Run("click MAXSPEED", "click MAXSPEED", "click MAXSPEED", "click MAXSPEED");
		int coins = DataController.instance.coins;
		Assert.Contains("upgradeMaxSpeedCoinLabel: MAX", Game.Run("click MAXSPEED", "show"));
		Assert.Equal(coins, DataController.instance.coins);

		// With only 100 coins, nitro can't be afforded: a popup opens and the level stays 0.
		DataController.instance.coins = 100;
		Game.Run("click NITRO");
		Assert.True(PopupController.isOpen);
		Assert.Equal(0, DataController.instance.getNitroUpgradeLevelForCar("bike2"));
	}
}
