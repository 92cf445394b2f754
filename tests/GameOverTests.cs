using UnityEngine;
using Xunit;

public class GameOverTests
{
	// The count-up stops a frame before its end, so a label may show a little less than its total.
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
		string printed = Game.Run("call InputController.gasDown") + Game.Until(() => GameOverController.isOpen, 200);
		float distance = GameController.getFinalDistance();
		int score = (int)GameController.getFinalScore(), total = GameController.getFinalTotalCoins();
		Assert.True(score > 0 && distance > 1);
		Assert.Equal(coins + total, DataController.instance.coins);
		Assert.Contains("score LEADERBOARD_ID_TIME_ATTACK " + score, printed);
		Assert.Contains("score LEADERBOARD_ID_DISTANCE " + (long)(distance * 100), printed);
		Assert.NotEqual((long)distance * 100, (long)(distance * 100));
		Assert.Contains("achievement ACHIEVEMENT_ID_TIME_ATTACK_80", printed);
		Assert.Equal(score, DataController.instance.highscoreForTimeAttack);
		Assert.True(DataController.instance.level > level);
		Assert.Equal(DataController.instance.level - DataController.instance.playerLevel, GameOverController.instance.levelProgress.fillAmount);

		string shown = Game.Run("wait 2", "show");
		Assert.InRange(Shown(shown, "standardEnd/totalCoins: +"), total * 0.9f, total);
		Assert.Contains("newHighScore: NEW HIGH SCORE!", shown);
		Game.Run("click Watch & Earn", "wait 2");
		Assert.Equal(coins + 2 * total, DataController.instance.coins);
		Assert.InRange(Shown(Game.Run("show"), "standardEnd/totalCoins: +"), total * 1.8f, 2 * total);
		Assert.False(GameOverController.instance.watchAndEarnButtonGO.activeSelf);

		Game.Run("click Restart", "wait 0.1");
		Assert.False(GameOverController.isOpen);
		Assert.Equal(GameStatus.STARTING, GameController.gameStatus);
		Assert.Equal(60, GameController.timeAttackLeftTime);
	}
}
