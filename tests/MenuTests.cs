/*
 * Covers the main menu from launch onward. Tests check the daily bonus calendar and its saved
 * claim, the queue of startup popups, and back key navigation. Others cover sign-in before
 * leaderboards, the watch-and-earn reward, settings and the extra dialogs, the promotion and free
 * offers from the local test server, and store forwarding with mission counts. Several tests start
 * the game two or three times with the same folder, so data saved in one session is read by the
 * next.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void FirstStartOffersDayOneAndTheClaimIsKept()
	{
		string prefs = Game.Start();
		string shown = Game.Run("wait 1", "show");
		// On a new player's first launch, day one's claim button offers a ticket, and no free
		// ticket is shown yet.
		Assert.Contains("days/day1/claimButtonGO [button]: CLAIM", shown);
		Assert.Contains("day1/giftLabel: TICKET x1", shown);
		Assert.DoesNotContain("FREE TICKET", shown);

		shown = Game.Run("click CLAIM", "wait 1", "show");
		Assert.False(DailyBonusController.isOpen);
		Assert.Contains("freeTicketGO/label: FREE TICKET", shown);

		// Starting again with the same folder reloads the claimed ticket and the next bonus date.
		// The bonus popup therefore stays shut and can't be claimed twice on the same day.
		Game.Start(prefs);
		Game.Run("wait 1");
		Assert.Equal(1, DataController.instance.tickets);
		Assert.False(DailyBonusController.isOpen);
		Assert.False(DailyBonusController.canClaimBonus);
	}

	[Fact]
	public void AMissedDayStartsAgainAtDayOne()
	{
		Game.Start();
		Game.Run("wait 1", "click CLAIM", "wait 1");
		// This sets up a streak of three claimed days with the next bonus due today. The second
		// card then offers DAY 4.
		DataController.instance.lastClaimedDailyBonusDayNumber = 3;
		DataController.instance.nextBonusDate = DateTime.Now.Date;
		string shown = Game.Run("call DailyBonusController.display", "wait 1", "show");
		Assert.Contains("day2/dayLabel: DAY 4", shown);
		Assert.Contains("day2/claimButtonGO [button]: CLAIM", shown);

		// The next bonus date is moved two days back, so a day has been missed. After the wait,
		// the open calendar restarts at DAY 1, with day two waiting.
		DataController.instance.nextBonusDate = DateTime.Now.Date.AddDays(-2);
		shown = Game.Run("wait 1.5", "show");
		Assert.Contains("day1/dayLabel: DAY 1", shown);
		Assert.Contains("day1/claimButtonGO [button]: CLAIM", shown);
		Assert.Contains("day2/waitGO", shown);
	}

	[Fact]
	public void TheStartupQueueShowsOnePopupAfterAnother()
	{
		string prefs = Game.Start();
		Game.Start(prefs);
		Game.Start(prefs);
		// The third launch with one folder brings up the rate prompt first. The daily bonus waits
		// until the prompt is answered with No, and the highlight follows once the bonus is
		// closed.
		Assert.Equal(3, DataController.instance.launchCount);
		string shown = Game.Run("wait 1", "show");
		Assert.Contains("Rate", shown);
		Assert.False(DailyBonusController.isOpen);

		Game.Run("click No", "wait 1");
		Assert.False(PopupController.isOpen);
		Assert.True(DailyBonusController.isOpen);
		Game.Run("click CLOSE", "wait 1");
		Assert.True(HighlightController.isOpen);
	}

	[Fact]
	public void TheBackKeyClosesThePopupFirstThenStepsBackToTheExitDialog()
	{
		Game.Start();
		Game.Run("wait 1", "click CLOSE", "wait 1", "call MenuController.buttonPlaynowClicked false", "wait 1",
			"call GarageController.buttonNextClicked", "click DESERT");
		Assert.Equal(MenuState.MODESELECT, MenuController.menuState);
		Assert.Equal("desert", ApplicationController.selectedLevel);
		// Escape closes an open popup without leaving mode select. After that, each Escape steps
		// back one screen: to level select, then over two steps to the play now screen, where one
		// more asks to exit.
		Game.Run("call PopupController.display Warning Not now", "key Escape");
		Assert.False(PopupController.isOpen);
		Assert.Equal(MenuState.MODESELECT, MenuController.menuState);
		Game.Run("key Escape");
		Assert.Equal(MenuState.LEVELSELECT, MenuController.menuState);
		Game.Run("key Escape", "key Escape", "wait 1");
		Assert.Equal(MenuState.PLAYNOWSCREEN, MenuController.menuState);
		Assert.Contains("Exit the game?", Game.Run("key Escape", "show"));
	}

	[Fact]
	public void HighScoresSignInFirstThenShowTheLeaderboards()
	{
		Game.Start();
		string printed = Game.Run("wait 1", "call MenuController.buttonHighScoresClicked");
		// The positions in the printed text show that sign-in comes before the leaderboards are
		// listed.
		Assert.True(printed.IndexOf("signed in") < printed.IndexOf("leaderboards:"), printed);
		Assert.Contains("achievements:", Game.Run("call MenuController.buttonAchievementsClicked"));
	}

	[Fact]
	public void WatchAndEarnPaysFiveHundredCoinsOncePerAd()
	{
		Game.Start();
		Game.Run("wait 1");
		int coins = DataController.instance.coins;
		Game.Run("click WATCH AND EARN", "wait 1");
		Assert.Equal(coins + 500, DataController.instance.coins);
		// Calling the handler again without a new ad adds nothing, so the 500 coins are paid once
		// per ad.
		Game.Run("call MenuController.buttonWatchAndEarnClicked");
		Assert.Equal(coins + 500, DataController.instance.coins);
	}

	[Fact]
	public void TheMenuExtrasOpenAndClose()
	{
		Game.Start();
		Game.Run("wait 1", "click CLOSE", "wait 1");
		// Settings open at Medium quality. Choosing LOW saves quality 0 and TOUCH saves touch
		// control, and Escape closes the dialog.
		Assert.Contains("quality: Medium", Game.Run("click SETTINGS", "show"));
		Game.Run("click LOW", "click TOUCH", "key Escape");
		Assert.Equal(0, DataController.instance.qualityLevel);
		Assert.Equal(ControlMode.TOUCH, DataController.instance.controlMode);
		Assert.False(SettingsController.isOpen);
		Game.Run("click FREE BIKE");
		Assert.True(InviteController.isOpen);
		Game.Run("key Escape", "click STARTER PACK");
		Assert.True(StarterPackController.isOpen);
		int coins = DataController.instance.coins;
		// Buying the starter pack only reports that purchases are unavailable, and the coins stay
		// unchanged.
		Assert.Contains("Purchases are not available.", Game.Run("click BUY", "show"));
		Game.Run("click OK");
		Assert.Equal(coins, DataController.instance.coins);
		Game.Run("key Escape", "click BONUS GAME");
		Assert.True(MiniGameController.isOpen);
		Game.Run("key Escape");
		Assert.False(MiniGameController.isOpen);
		// Rating opens a market link and marks the rate offer done.
		Assert.Contains("OpenURL market://", Game.Run("click RATE US"));
		Assert.True(DataController.instance.offerRateCompleted);
	}

	[Fact]
	public void TheServersPromotionShowsOnTheFirstMenuAndItsFreeOffersShowOneIconAtATimeAndPayOnce()
	{
		// The server is started before Game.Start so that the boot already maps the game's host to
		// it. The finally block stops it even when an assertion fails.
		var server = Game.StartServer();
		try
		{
			Game.Start();
			Assert.Contains("PromotionController/container/title: Our New Game", Game.Run("wait 1", "show"));
			// These clicks close the promotion and then the daily bonus, leaving the menu with its
			// offer icons.
			Game.Run("click CLOSE", "wait 1", "click CLOSE", "wait 1");
			int coins = DataController.instance.coins;
			Assert.Contains("gameOfferCoinsLabel: 1,000", Game.Run("show"));
			Assert.Contains("OpenURL market://details?id=com.example.othergame", Game.Run("click GAME OFFER"));
			// The game offer pays 1,000 when its link opens. Its icon then gives way to the rate
			// icon, which pays 500 more, so the coins rise by 1500 in total.
			Assert.Equal(coins + 1000, DataController.instance.coins);

			string shown = Game.Run("wait 1", "show");
			Assert.DoesNotContain("GAME OFFER", shown);
			Assert.Contains("rateIconCoinsLabel: 500", shown);
			Game.Run("click RATE US", "wait 1");
			Assert.Equal(coins + 1500, DataController.instance.coins);
			Assert.True(DataController.instance.offerRateCompleted);
			Assert.Contains("[button]: LIKE", Game.Run("show"));
			// After paying, the rate offer is gone from the store's offers and the button reads
			// LIKE.
			Assert.Null(StoreController.instance.getOfferWithType(FreeOfferType.RATE));
		}
		finally { Game.StopServer(server); }
	}

	[Fact]
	public void TheMenuForwardsToTheStoreRemindsOfANewVersionAndCountsFinishedMissions()
	{
		string prefs = Game.Start();
		DataController.instance.currentMissionId = 4;
		Game.Start(prefs);
		// Mission id 4 means missions 1 to 3 are finished, so the notification counts 3.
		Assert.Contains("missionsNotificationCount/count: 3", Game.Run("show"));

		ApplicationController.shouldForwardToStore = true;
		ApplicationController.instance.syncedData.newVersion = true;
		// Reloading the menu with both flags set opens the store instead of the daily bonus and
		// clears the forward flag. The store then shows the new version notice without any +1
		// button.
		Game.Run("call Application.LoadLevel mainmenu", "wait 1");
		Assert.True(StoreController.isOpen);
		Assert.False(DailyBonusController.isOpen);
		Assert.False(ApplicationController.shouldForwardToStore);
		string shown = Game.Run("show");
		Assert.Contains("A new version", shown);
		Assert.DoesNotContain("[button]: +1", shown);
	}
}
