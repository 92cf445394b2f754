/*
 * Races a saved opponent from the multiplayer rooms on the local test server. xUnit builds a new
 * instance for each test, so each test starts its own server in the field and Dispose stops it and
 * clears the host mapping. OpenRooms saves coins and a second bike, reloads, and opens the rooms
 * screen. RideToTheEnd then joins the Rookie room and rides until game over.
 */
using System;
using System.Net;
using UnityEngine;
using Xunit;

public class MultiplayerTests : IDisposable
{
	readonly HttpListener server = Game.StartServer();

	public void Dispose() { Game.StopServer(server); }

	// A player with two bikes and the given coins, on the rooms screen.
	static void OpenRooms(int coins)
	{
		// The coins and the second bike are saved in one session and loaded by the next start.
		string prefs = Game.Start();
		DataController.instance.coins = coins;
		DataController.instance.setCarPurchased("bike2", true);
		Game.Start(prefs);
		Game.Run("wait 1", "click CLOSE", "wait 1", "click MULTIPLAYER", "wait 1", "click NEXT", "wait 1");
	}

	static string RideToTheEnd()
	{
		Game.Run("click Rookie", "wait 3");
		Assert.Equal(GameType.MULTIPLAYER, ApplicationController.gameType);
		Assert.NotNull(GameController.opponentController);
		Assert.Contains("opponentName: ", Game.Run("show"));
		return Game.Run("call InputController.gasDown") + Game.Until(() => GameController.gameStatus == GameStatus.GAMEOVER);
	}

	[Fact]
	public void RoomsGrantTheFreeCoinsOnceThenARaceAgainstASavedRacePaysTheWinner()
	{
		OpenRooms(3000);
		// Opening the rooms for the first time adds 5000, so 3000 becomes 8000. Leaving and coming
		// back adds nothing.
		Assert.Equal(8000, DataController.instance.coins);
		Assert.Equal(MenuState.ROOMSELECT, MenuController.menuState);
		Game.Run("click BACK", "click BACK", "wait 1", "click MULTIPLAYER", "wait 1");
		Assert.Equal(8000, DataController.instance.coins);

		// The Legend room asks first with a popup, and answering No stays in the rooms.
		Game.Run("click NEXT", "wait 1", "click Legend");
		Assert.True(PopupController.isOpen);
		Game.Run("click No");

		string printed = RideToTheEnd();
		Assert.True(GameController.opponentController.getPosition().z > 0);
		bool won = MultiplayerUIController.isWin;
		// The race moves 500 coins either way, so the 8000 becomes 8500 on a win or 7500 on a
		// loss.
		Assert.Equal(won ? 8500 : 7500, DataController.instance.coins);
		Assert.Contains(won ? "result: YOU WIN" : "result: YOU LOSE", Game.Run("show"));
		// The opponent's time shows only once it finishes, which may take up to 30 more seconds.
		Game.Until(() => GameController.multiplayerOpponentFinishTime > 0, 30);
		Assert.Contains("opponentTime: 0:", Game.Run("wait 0.5", "show"));

		Game.Run("click endingPanel/home", "wait 1");
		Assert.Equal(MenuState.ROOMSELECT, MenuController.menuState);
		Assert.True(MultiPlayerRoomsController.isOpen);
	}

	[Fact]
	public void ASlowerRiderLosesToAFasterPlayersSavedRace()
	{
		OpenRooms(3000);
		// Finishing this ride stores it as a race for a new player. That second player waits 8
		// seconds before giving gas, so the stored race wins.
		RideToTheEnd();
		OpenRooms(3000);
		Game.Run("click Rookie", "wait 8", "call InputController.gasDown");
		Game.Until(() => GameController.gameStatus == GameStatus.GAMEOVER);
		Assert.Contains("result: YOU LOSE", Game.Run("show"));
		Assert.Equal(7500, DataController.instance.coins);
	}

	[Fact]
	public void ARematchRightAfterTheEndStartsAnotherRace()
	{
		OpenRooms(3000);
		RideToTheEnd();
		Game.Until(() => GameController.multiplayerOpponentFinishTime > 0, 8);
		int coins = DataController.instance.coins;
		Game.Run("click Rematch");
		Assert.True(GameController.instance.waitingOpponentGO.activeSelf);
		Game.Until(() => GameController.gameStatus == GameStatus.STARTING, 10);
		// The rematch shows the waiting panel and takes another 500 when its countdown starts.
		Assert.Equal(coins - 500, DataController.instance.coins);

		// After the rematch race the opponent can offer one in turn.
		ApplicationController.instance.syncedData.rematchPercent = 100;
		Game.Run("wait 3", "call InputController.gasDown");
		Game.Until(() => GameController.gameStatus == GameStatus.GAMEOVER);
		// The opponent's rematch offer arrives by popup and may take up to 40 seconds.
		Game.Until(() => PopupController.isOpen, 40);
		Assert.Contains("wants a rematch", Game.Run("show"));
	}

	[Fact]
	public void AServerLostDuringTheRaceEndsItWithThePopup()
	{
		OpenRooms(3000);
		Game.Run("click Rookie", "wait 3", "call InputController.gasDown", "wait 2");
		// Stopping the server mid-race shows the connection lost label first, then the
		// disconnected popup, and the game ends.
		server.Stop();
		Game.Until(() => GameController.instance.connectionLostLabel.activeSelf, 10);
		Game.Until(() => PopupController.isOpen, 6);
		Assert.Contains("disconnected", Game.Run("show"));
		Assert.Equal(GameStatus.GAMEOVER, GameController.gameStatus);
	}
}
