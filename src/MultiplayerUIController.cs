/*
 * Shows the opponent's name, distance and multiplier during a multiplayer race, then switches to
 * the result panel when DisplayEndingAnimation is called. OnEnable clears the static isWin and
 * shows the race panel. Update refreshes the opponent labels only while that panel is active.
 * DisplayEndingAnimation stores the result in isWin, fills the result labels, pays the pot on a
 * win, records a car sample and saves the game. UpdateOpponentFinishTime shows "--" until the
 * opponent's finish time is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The multiplayer race's own HUD: the opponent's distance and multiplier while racing, then the
/// ending (win or loss, both times, the pot) with rematch and home.
/// </summary>
public class MultiplayerUIController : MonoBehaviour
{
	public static bool isWin;

	public GameObject racePanel;
	public Text opponentNameLabel;
	public Text opponentDistanceLabel;
	public Text opponentMultiplierLabel;
	public GameObject endingPanel;
	public Text resultLabel;
	public Text selfTimeLabel;
	public Text opponentTimeLabel;
	public Text potLabel;

	void OnEnable ()
	{
		// Cleared on every enable so the result of an earlier race does not carry into this one.
		isWin = false;
		opponentNameLabel.text = MultiplayerConnection.GameData.Opponent.Name;
		racePanel.SetActive (true);
		endingPanel.SetActive (false);
	}

	void Update ()
	{
		if (!racePanel.activeSelf) {
			return;
		}
		float target = MultiplayerConnection.SelectedRoomType.TargetDistance;
		float distance = GameController.opponentController.transform.position.z / 1000f;
		// With a target of 5 km and the opponent at z 5230, the label reads 5.00 km, not 5.23 km.
		// A target of zero or less means the distance is not capped.
		opponentDistanceLabel.text = (target > 0 ? Mathf.Min (distance, target) : distance).ToString ("0.00") + " km";
		// A multiplier of 1 or less shows nothing; a multiplier of 3 shows "x3".
		opponentMultiplierLabel.text = GameController.opponentScoreMultiplier > 1 ? "x" + GameController.opponentScoreMultiplier : string.Empty;
	}

	public void DisplayEndingAnimation (bool isWin)
	{
		// The parameter hides the static field of the same name, so the field needs the class name
		// here.
		MultiplayerUIController.isWin = isWin;
		racePanel.SetActive (false);
		endingPanel.SetActive (true);
		resultLabel.text = isWin ? "YOU WIN" : "YOU LOSE";
		selfTimeLabel.text = formatTime (GameController.multiplayerSelfFinishTime);
		UpdateOpponentFinishTime ();
		// A bet of 500 gives a pot of 1000, shown as "+1,000". Coins are added only on a win.
		int pot = 2 * MultiplayerConnection.SelectedRoomType.Bet;
		potLabel.text = isWin ? "+" + pot.ToString ("N0") : string.Empty;
		if (isWin) {
			DataController.instance.addCoins (pot, DataController.CoinTransactionType.MULTIPLAYERWIN);
			SoundController.instance.playFromPool (AudioType.AUDIENCE_WIN);
		}
		GameController.carController.recordSample ();
		MultiplayerConnection.Instance.SaveGame (null, null, isWin, true);
	}

	public void UpdateOpponentFinishTime ()
	{
		opponentTimeLabel.text = GameController.multiplayerOpponentFinishTime > 0 ? formatTime (GameController.multiplayerOpponentFinishTime) : "--";
	}

	static string formatTime (float seconds)
	{
		// For example, 125.5 seconds gives 2 minutes and 5.5 seconds, shown as "2:05.50".
		return ((int)seconds / 60) + ":" + (seconds % 60).ToString ("00.00");
	}

	public void ButtonRematchClicked ()
	{
		InputController.instance.restartClicked ();
	}

	public void ButtonHomeClicked ()
	{
		InputController.instance.homeClicked ();
	}
}
