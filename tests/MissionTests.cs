/*
 * Plays missions from the missions list. Prefs saves a starting mission id, and the test's next
 * Game.Start with that folder loads it. OpenMissions then reaches the list and returns what it
 * shows. The tests cover the list and the level each mission picks, completing the first and the
 * last mission with their rewards, and a mission failed by nitro.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
	static string OpenMissions()
	{
		// These commands close the daily bonus, open missions, pass the intro with NEXT and print
		// the list.
		return Game.Run("wait 1", "click CLOSE", "wait 1", "click MISSIONS", "wait 1", "click NEXT", "wait 1", "show");
	}

	/// <summary>
	/// Returns the player's folder, which the caller must pass to Game.Start so the mission id is
	/// read on load.
	/// </summary>
	static string Prefs(int missionId)
	{
		string prefs = Game.Start();
		DataController.instance.currentMissionId = missionId;
		return prefs;
	}

	[Fact]
	public void TheListShowsAHundredMissionsAndPlaysTheCurrentOne()
	{
		Game.Start(Prefs(5));
		string shown = OpenMissions();
		Assert.Equal(100, MissionsUIController.instance.scrollContent.transform.childCount);
		// Only the current mission's row carries a play button.
		Assert.Single(shown.Split("\n"), l => l.Contains("buttonPlay [button]"));
		Assert.Contains("title: Score 5000 in 1 min without nitro", shown);
		// With mission 5 current, missions 1 to 4 are done but uncollected, which gives 4.
		Assert.Equal(4, MissionsController.instance.GetUncollectedRewardsCount());

		Game.Run("click PLAY", "wait 1");
		Assert.Equal(GameType.MISSIONS, ApplicationController.gameType);
		Assert.Equal(LaneType.TWOLANES, ApplicationController.laneType);
		Assert.NotNull(Object.FindObjectOfType<GameController>());
	}

	[Fact]
	public void MissionsFromTheListLandOnAllFourLevels()
	{
		Game.Start();
		OpenMissions();
		var levels = new HashSet<string>();
		// Sixty plays from the same row must select all four levels between them.
		for (int i = 0; i < 60; i++)
		{
			MissionsUIController.instance.buttonMissionsPlayClicked(new GameObject("row"), 1);
			levels.Add(ApplicationController.selectedLevel);
		}
		Assert.Equal(new[] { "city", "desert", "village", "winter" }, levels.OrderBy(l => l));
	}

	[Fact]
	public void MissionOneCompletesPastOneKilometreAndTheNextOneStarts()
	{
		Game.Start();
		OpenMissions();
		Game.Run("click PLAY", "wait 1", "call TutorialController.buttonCloseClicked");
		Assert.Contains("missionBar/title: Ride 1 km", Game.Run("show"));
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);
		int coins = DataController.instance.coins;
		Game.Run("call InputController.gasDown");
		// Mission 1 asks for 1 km. Passing it moves the id to 2 and pays 100 coins, and the ride's
		// distance becomes the distance high score.
		Game.Until(() => DataController.instance.currentMissionId == 2);
		string shown = Game.Run("wait 2", "show");
		Assert.Equal(coins + 100, DataController.instance.coins);
		Assert.Contains("missionStatus: 1. Mission Completed", shown);
		Assert.Contains("totalCoins: +100", shown);
		Assert.True(GameController.getFinalDistance() >= 1);
		Assert.Equal(GameController.getFinalDistance(), DataController.instance.highscoreForMaxDistance);

		// The next mission bar's play button goes straight into mission 2's countdown.
		Game.Run("click nextMissionBar/buttonPlay", "wait 1");
		Assert.Equal(2, MissionsController.instance.GetCurrentMission().id);
		Assert.Equal(GameStatus.STARTING, GameController.gameStatus);
		Assert.Contains("missionBar/title: Make 4 near passes at high speed", Game.Run("wait 0.5", "show"));
	}

	[Fact]
	public void TheLastMissionPaysItsOwnPrizeAndTheAdDoublesIt()
	{
		Game.Start(Prefs(100));
		OpenMissions();
		// The three second wait covers the countdown, and the last mission may take up to 500
		// seconds to finish.
		Game.Run("click PLAY", "wait 1", "call TutorialController.buttonCloseClicked", "wait 3", "call InputController.gasDown");
		int coins = DataController.instance.coins;
		Game.Until(() => GameOverController.isOpen, 500);
		Assert.Equal(101, DataController.instance.currentMissionId);
		// Mission 100 pays 25000, and its ad doubles that to 50000. No Retry is offered and the
		// completed icon is shown.
		Assert.Equal(coins + 25000, DataController.instance.coins);
		Game.Run("click Watch & Earn x2", "wait 2");
		Assert.Equal(coins + 50000, DataController.instance.coins);
		string shown = Game.Run("show");
		Assert.Contains("awardPanel/totalCoins: +50000", shown);
		Assert.Contains("missionStatus: 100. Mission Completed", shown);
		Assert.DoesNotContain("[button]: Retry", shown);
		Assert.True(GameOverController.instance.iconCompletedGO.activeSelf);
		// A hit behind the results would open the continue screen and pay the run again.
		Game.Run("tilt 0.4", "wait 0.5", "tilt 0", "wait 20");
		Assert.False(ExtraLifeUIController.isOpen);
		Assert.Equal(coins + 50000, DataController.instance.coins);
	}

	[Fact]
	public void NitroFailsAMissionThatForbidsIt()
	{
		Game.Start(Prefs(6));
		OpenMissions();
		Game.Run("click PLAY", "wait 1", "call TutorialController.buttonCloseClicked");
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);
		// Mission 6 forbids nitro, so pressing it ends the race at once. The mission id stays 6,
		// and the final distance is the distance at that moment.
		Game.Run("call InputController.gasDown", "wait 2", "call InputController.nitroDown", "wait 0.5");
		Assert.True(GameOverController.isOpen);
		Assert.Contains("missionStatus: Mission Failed", Game.Run("show"));
		Assert.Equal(6, DataController.instance.currentMissionId);
		Assert.Equal(GameStatus.GAMEOVER, GameController.gameStatus);
		Assert.Equal(GameController.carController.getDistance(), GameController.getFinalDistance());
		Assert.True(GameController.getFinalDistance() > 0);
	}
}
