/*
 * Checks the close of a time attack race against the numbers the game prints and saves. One test
 * starts a new player, signs in from the menu, rides until the results screen opens, and compares
 * the coins, leaderboard and achievement lines, high score and level with the final values
 * GameController reports. It then doubles the payout with the results ad, restarts, and crashes to
 * reach the continue screen. Each step builds on the one before, so their order matters.
 */
using UnityEngine;
using Xunit;

public class GameOverTests
{
	/// <summary>
	/// Parses the integer that follows a label up to the end of its line in the text printed by
	/// "show". For example, "standardEnd/totalCoins: +120" followed by a newline gives 120. A label
	/// on the last line with no newline after it makes Substring throw.
	/// </summary>
	static int Shown(string shown, string label)
	{
		int at = shown.IndexOf(label) + label.Length;
		return int.Parse(shown.Substring(at, shown.IndexOf('\n', at) - at));
	}

	[Fact]
	public void TheEndOfATimeAttackPaysSubmitsRecordsAndDoublesWithAnAd()
	{
		Game.Start();
		Assert.Contains("signed in", Game.Run("wait 1", "click CLOSE", "click SIGN IN"));
		Game.Ride("buttonTimeAttackClicked");
		int coins = DataController.instance.coins;
		float level = DataController.instance.level;
		// The clock starts at 60 seconds, but extra time can lengthen the race, so the wait allows
		// up to 200 seconds.
		string printed = Game.Run("call InputController.gasDown") + Game.Until(() => GameOverController.isOpen, 200);
		float distance = GameController.getFinalDistance();
		int score = (int)GameController.getFinalScore(), total = GameController.getFinalTotalCoins();
		Assert.True(score > 0 && distance > 1);
		Assert.Equal(coins + total, DataController.instance.coins);
		Assert.Contains("score LEADERBOARD_ID_TIME_ATTACK " + score, printed);
		Assert.Contains("score LEADERBOARD_ID_DISTANCE " + (long)(distance * 100), printed);
		// The distance is scaled before it is truncated. For example, 2.37 km is submitted as 237,
		// while (long)2.37 * 100 would give 200. This check only proves anything if the ride ends
		// on a fractional distance.
		Assert.NotEqual((long)distance * 100, (long)(distance * 100));
		Assert.Contains("achievement ACHIEVEMENT_ID_TIME_ATTACK_80", printed);
		Assert.Equal(score, DataController.instance.highscoreForTimeAttack);
		Assert.True(DataController.instance.level > level);
		// The bar's fill is the level's excess over playerLevel. For example, a level of 3.4 with
		// a playerLevel of 3 fills 0.4.
		Assert.Equal(DataController.instance.level - DataController.instance.playerLevel, GameOverController.instance.levelProgress.fillAmount);

		string shown = Game.Run("wait 2", "show");
		Assert.Equal(total, Shown(shown, "standardEnd/totalCoins: +"));
		Assert.Contains("newHighScore: NEW HIGH SCORE!", shown);
		Game.Run("click Watch & Earn", "wait 2");
		// The results ad pays the total once more, so 120 earned becomes 240, and the ad button is
		// then hidden.
		Assert.Equal(coins + 2 * total, DataController.instance.coins);
		Assert.Equal(2 * total, Shown(Game.Run("show"), "standardEnd/totalCoins: +"));
		Assert.False(GameOverController.instance.watchAndEarnButtonGO.activeSelf);

		Game.Run("click Restart", "wait 0.1");
		Assert.False(GameOverController.isOpen);
		Assert.Equal(GameStatus.STARTING, GameController.gameStatus);
		Assert.Equal(60, GameController.timeAttackLeftTime);

		// The continue screen's ad pays nothing: the doubling belongs to the results screen.
		coins = DataController.instance.coins;
		Game.Until(() => GameController.gameStatus == GameStatus.INGAME, 3);
		// The restart runs its countdown again before gas can be given. Tilting 0.4 for half a
		// second steers the bike into a crash, which opens the continue screen.
		Game.Run("call InputController.gasDown", "wait 3", "tilt 0.4", "wait 0.5", "tilt 0");
		Game.Until(() => ExtraLifeUIController.isOpen);
		Game.Run("click Watch Ad", "wait 1");
		Assert.Equal(CarStatus.NORMAL, GameController.carController.carStatus);
		Assert.Equal(coins, DataController.instance.coins);
	}
}
