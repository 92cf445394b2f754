/*
 * Rides the race modes. The tests cover pause with its countdown on resume, confirmed restart,
 * engine pause and home, and the pause button blocked during the countdown. They also cover the
 * wrong lane timer on a two-way road, the time attack clock with its extra time and end, the high
 * speed tutorial mid-race, and free ride's speed and traffic choices, which keep no score.
 */
using UnityEngine;
using Xunit;

public class RaceModeTests
{
	[Fact]
	public void PauseResumesWithTheCountdownRestartAsksFirstAndHomeGoesBack()
	{
		Game.Start();
		Game.Ride("buttonOneWayClicked");
		Game.Run("call InputController.gasDown", "wait 4");
		Assert.Contains("PauseController/container/resume [button]: Resume", Game.Run("click Pause", "show"));
		Assert.Equal(GameStatus.PAUSED, GameController.gameStatus);
		// Pausing stops time, so a second of waiting leaves the bike where it was.
		Assert.Equal(0, Time.timeScale);
		float z = GameController.carController.transform.position.z;
		Game.Run("wait 1");
		Assert.Equal(z, GameController.carController.transform.position.z);

		// Resume goes through a new countdown from 3 before time runs again.
		Assert.Contains("countdown: 3", Game.Run("click Resume", "wait 0.1", "show"));
		Assert.False(PauseController.isOpen);
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);
		Assert.Equal(1, Time.timeScale);

		Game.Run("wait 2", "click Pause", "click Restart");
		Assert.True(PopupController.isOpen);
		// Restart first asks for confirmation. Yes puts the bike back at 0 with no score and the
		// countdown running.
		Game.Run("click Yes", "wait 0.1");
		Assert.Equal(GameStatus.STARTING, GameController.gameStatus);
		Assert.Equal(0, GameController.carController.transform.position.z);
		Assert.Equal(0, GameController.selfScore);

		Game.Run("wait 2");
		// An engine pause opens the pause screen, and the game stays paused after the engine
		// resumes, until Home is clicked.
		EngineHost.ApplicationPause(true);
		Assert.True(PauseController.isOpen);
		Assert.Equal(GameStatus.PAUSED, GameController.gameStatus);
		EngineHost.ApplicationPause(false);

		Game.Run("click Home", "wait 0.5");
		Assert.Null(Object.FindObjectOfType<GameController>());
		Assert.NotNull(Object.FindObjectOfType<MenuController>());
	}

	[Fact]
	public void ThePauseButtonWaitsForTheCountdownToEnd()
	{
		Game.Start();
		Game.Race("buttonOneWayClicked");
		// A pause click 0.2 seconds into the countdown is ignored, and the same click works once
		// the race runs.
		Game.Run("call TutorialController.buttonCloseClicked", "wait 0.2", "click Pause");
		Assert.False(PauseController.isOpen);
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);
		Game.Run("click Pause");
		Assert.True(PauseController.isOpen);
	}

	[Fact]
	public void TheOncomingLaneOfATwoWayRoadRunsTheWrongLaneTimer()
	{
		Game.Start();
		Game.Ride("buttonTwoWayClicked");
		Assert.Equal(LaneType.TWOLANES, ApplicationController.laneType);
		// Tilting left for 0.6 seconds moves the bike into the oncoming lane, below x 0, and keeps
		// it there long enough for the timer to pass one second.
		Game.Run("call InputController.gasDown", "wait 1", "tilt -0.5", "wait 0.6", "tilt 0", "wait 1.5");
		Assert.True(GameController.carController.transform.position.x < 0);
		Assert.True(GameController.currentOppositeLaneDuration > 1);
		Assert.Matches("wrongLaneNotification: (?i)wrong lane", Game.Run("show"));
		Assert.Equal(GameController.finalWrongLaneDuration, GameController.currentOppositeLaneDuration);

		// A crash may open the continue screen first. Declining it leads on to the results, which
		// show the wrong lane row and its coins.
		Game.Until(() => GameOverController.isOpen || ExtraLifeUIController.isOpen);
		if (ExtraLifeUIController.isOpen) Game.Run("click No Thanks");
		Game.Until(() => GameOverController.isOpen, 3);
		Assert.True(GameOverController.instance.wrongLaneRowGO.activeSelf);
		Assert.True(GameController.getFinalWrongLaneCoins() > 0);
	}

	[Fact]
	public void TheTimeAttackClockRunsDownGainsOnExtraTimeRoadsAndEndsTheRace()
	{
		Game.Start();
		Game.Ride("buttonTimeAttackClicked");
		Assert.Contains("timeLeft: 60", Game.Run("show"));
		Game.Run("call InputController.gasDown", "wait 5");
		// Five seconds of riding take the clock from 60 to 55.
		Assert.Contains("timeLeft: 55", Game.Run("show"));

		float left = 0;
		// The time left is saved at every check, so the last value before extra time begins is
		// kept to compare with.
		Game.Until(() => { left = GameController.timeAttackLeftTime; return GameController.isInExtraTime; });
		Game.Run("wait 0.5");
		Assert.True(GameController.timeAttackLeftTime > left);
		Game.Until(() => !GameController.isInExtraTime, 10);

		Game.Until(() => GameController.timeAttackLeftTime < 10, 200);
		// Below 10 seconds the timer animation starts, and the race then ends on its own in game
		// over.
		Assert.NotNull(InGameController.timeAttackTimerAnimationEnumerator);
		Game.Until(() => GameController.gameStatus == GameStatus.GAMEOVER, 30);
		Assert.True(GameOverController.isOpen);
		// The extra time pushes the total past 60 seconds.
		Assert.True(GameController.timeAttackTotalDuration > 60);
	}

	[Fact]
	public void TheHighSpeedTutorialMidRaceKeepsTheTimeAttackClock()
	{
		string prefs = Game.Start();
		// The controls tutorial is turned off, so the tutorial that opens mid-race is the high
		// speed one. The clock goes on running after it is closed.
		DataController.instance.shouldDisplayTutorialForControls = false;
		Game.Start(prefs);
		Game.Ride("buttonTimeAttackClicked");
		Game.Run("wait 10", "call InputController.gasDown");
		Game.Until(() => TutorialController.isOpen, 20);
		float left = GameController.timeAttackLeftTime;
		Game.Run("click Got It", "wait 4");
		Assert.True(GameController.timeAttackLeftTime < left);
	}

	[Fact]
	public void FreeRideAsksForSpeedAndDensityFirstAndKeepsNoScore()
	{
		Game.Start();
		Game.Race("buttonFreeRideClicked");
		Assert.True(FreeModeSettingsController.isOpen);
		// Free ride opens its settings with time stopped until Start is pressed.
		Assert.Equal(0, Time.timeScale);
		Game.Run("click 60 km/h", "click High Traffic", "click Start");
		Assert.Equal(60, GameController.instance.freeModeSpeed);
		// The traffic cap is the density times 14, rounded. For example, a density of 0.5 gives 7.
		Assert.Equal(Mathf.RoundToInt(GameController.instance.freeModeDensity * 14), GameController.instance.trafficController.maxAICount);
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);

		Game.Run("call InputController.gasDown", "wait 20");
		Assert.Equal(0, GameController.selfScore);
		Assert.DoesNotContain("scoreLeft/Text", Game.Run("show"));
		// Free ride keeps the score at 0 and hides it. Every car in traffic that hasn't crashed
		// runs at the chosen 60.
		foreach (AIController ai in Object.FindObjectsOfType<AIController>())
			if (!ai.isCrashed) Assert.Equal(60, ai.speed);
	}
}
