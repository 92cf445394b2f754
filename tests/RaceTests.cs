/*
 * Checks riding in one way races. The tests cover the countdown, then gas and scoring from close
 * passes with a growing multiplier, and traffic coming back ahead after standing still. They also
 * cover nitro and the brake with its flare, a crash continued with a ticket followed by the
 * results payout, and touch steering in place of tilt. The speed property reads the player bike's
 * current speed.
 */
using UnityEngine;
using Xunit;

public class RaceTests
{
	static float speed { get { return GameController.carController.currentSpeed; } }

	[Fact]
	public void TheRaceCountsDownThenTheGasDrivesAndClosePassesScore()
	{
		Game.Start();
		Game.Race("buttonOneWayClicked");
		Assert.Contains("TutorialController/container/close [button]", Game.Run("show"));
		// Closing the controls tutorial starts the countdown and clears the flag, so the tutorial
		// isn't shown again.
		Assert.Contains("countdown: 3", Game.Run("call TutorialController.buttonCloseClicked", "wait 0.1", "show"));
		Assert.Equal(GameStatus.STARTING, GameController.gameStatus);
		Assert.False(DataController.instance.shouldDisplayTutorialForControls);
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);

		Game.Run("call InputController.gasDown", "wait 4");
		Assert.True(speed > 100, "speed " + speed);
		string shown = Game.Run("wait 0.2", "show");
		// Both labels round the speed up. For example, 142.3 shows as 143.
		Assert.Contains("container/speed: " + Mathf.CeilToInt(speed), shown);
		Assert.Contains("dash/speed: " + Mathf.Ceil(speed), shown);
		Assert.True(GameController.carController.getDistance() > 0.05f);

		// The first close pass scores 100 and sets the multiplier to x2. The next pass scores 200,
		// for a total of 300.
		Game.Until(() => GameController.selfScore > 0);
		Assert.Contains(": +100", Game.Run("show"));
		Assert.Equal(100, GameController.selfScore);
		Assert.Equal(2, GameController.selfScoreMultiplier);
		Assert.Contains("MultiplierText: x2", Game.Run("wait 0.2", "show"));
		Game.Until(() => GameController.selfScore > 100, 4);
		Assert.Contains(": +200", Game.Run("show"));
		Assert.Equal(300, GameController.selfScore);
	}

	[Fact]
	public void AfterStandingStillTheTrafficIsBackAheadOnceTheBikeRides()
	{
		Game.Start();
		Game.Ride("buttonOneWayClicked");
		Game.Run("wait 50", "call InputController.gasDown", "wait 5");
		float z = GameController.carController.transform.position.z;
		// After 50 seconds standing still and five seconds of riding, at least one car must be
		// ahead of the bike and within 600 of it.
		Assert.Contains(Object.FindObjectsOfType<AIController>(), car => car.aiTransform.position.z > z && car.aiTransform.position.z < z + 600);
	}

	[Fact]
	public void NitroSpeedsUpAndRunsOutAndTheBrakeSlowsDown()
	{
		Game.Start();
		Game.Ride("buttonOneWayClicked");
		Game.Run("call InputController.gasDown", "wait 6");
		// The speed after six seconds of gas is the top speed. Nitro lifts it by more than 10, and
		// once the nitro runs out the speed falls back to within 1 of top.
		float top = speed;
		Game.Run("call InputController.nitroDown", "wait 1");
		Assert.True(GameController.isNitroActive);
		Assert.True(speed > top + 10, speed + " after " + top);
		Game.Until(() => !GameController.isNitroActive, 10);
		Game.Run("call InputController.nitroUp", "wait 4");
		Assert.True(speed <= top + 1, speed + " after " + top);

		// The first brake flare stays hidden until the brake is held. It then shows under its
		// container and hides again once the brake is released.
		GameStopFlare flare = GameController.carController.GetComponentInChildren<GameFlareController>().flares[0];
		Assert.False(flare.renderer.enabled);
		Game.Run("call InputController.brakeDown", "wait 1");
		Assert.True(speed < top - 30, speed + " after " + top);
		Assert.True(GameController.isBrakeUsed);
		Assert.True(flare.renderer.enabled);
		Assert.Equal(flare.container, flare.flare.parent);
		Game.Run("call InputController.brakeUp", "wait 0.1");
		Assert.False(flare.renderer.enabled);
	}

	[Fact]
	public void AHitOffersToContinueWithATicketThenTheGameOverPaysItsTotal()
	{
		Game.Start();
		// A single ticket pays for one continue. While the continue screen is open, the pause
		// button does nothing.
		DataController.instance.tickets = 1;
		Game.Ride("buttonOneWayClicked");
		Game.Run("call InputController.gasDown");
		Game.Until(() => GameController.selfScore > 0);
		Game.Run("tilt 0.4", "wait 0.5", "tilt 0");
		string shown = Game.Until(() => ExtraLifeUIController.isOpen) + Game.Run("show");
		Assert.Equal(CarStatus.CRASHED, GameController.carController.carStatus);
		Assert.Contains("[button]: Use Ticket", shown);
		Game.Run("click Pause");
		Assert.False(PauseController.isOpen);

		// Using the ticket spends it, closes the screen and puts the bike back on the road.
		Game.Run("call ExtraLifeUIController.buttonTicketClicked", "wait 0.5");
		Assert.False(ExtraLifeUIController.isOpen);
		Assert.Equal(0, DataController.instance.tickets);
		Assert.Equal(CarStatus.NORMAL, GameController.carController.carStatus);

		int coins = DataController.instance.coins;
		float level = DataController.instance.level;
		Game.Run("wait 2.5");
		// A second crash gives no continue offer, and the results open within 2 seconds.
		Game.Until(() => GameController.carController.carStatus == CarStatus.CRASHED);
		Assert.False(ExtraLifeUIController.isOpen);
		shown = Game.Until(() => GameOverController.isOpen, 2) + Game.Run("wait 2", "show");
		Assert.Equal(coins + GameController.getFinalTotalCoins(), DataController.instance.coins);
		// The score is printed with thousands separators and the distance with one decimal. For
		// example, 12345 shows as 12,345 and 2.43 shows as 2.4 KM.
		Assert.Contains("scoreRow/points: " + GameController.getFinalScore().ToString("N0"), shown);
		Assert.Contains("distanceRow/points: " + GameController.getFinalDistance().ToString("0.0") + " KM", shown);
		Assert.False(GameOverController.instance.wrongLaneRowGO.activeSelf);
		Assert.True(GameController.getFinalScore() > 0, shown);
		Assert.Equal((int)GameController.getFinalScore(), DataController.instance.highscoreForOneWay);
		Assert.True(DataController.instance.level > level);
	}

	[Fact]
	public void WithTouchSteeringThereIsNoTiltTutorialAndTheTouchedSideSteers()
	{
		string prefs = Game.Start();
		DataController.instance.controlMode = ControlMode.TOUCH;
		Game.Start(prefs);
		Game.Race("buttonOneWayClicked");
		// With touch control, no tilt tutorial opens and the flag stays set. Tilting doesn't move
		// the bike, while touching the right side steers it right.
		Assert.False(TutorialController.isOpen);
		Assert.True(DataController.instance.shouldDisplayTutorialForControls);
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);
		Game.Run("call InputController.gasDown", "wait 1", "tilt 1", "wait 0.3");
		Assert.Equal(0, GameController.carController.transform.position.x);
		Game.Run("tilt 0", "call InputController.steerTouch 1", "wait 0.3", "call InputController.steerTouch 0");
		Assert.True(GameController.carController.transform.position.x > 0);
	}
}
