using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Common;
using I2.Loc;

/// <summary>
/// The matching screen: asks the server for an opponent in the selected room, then takes the bet
/// and loads the race.
/// </summary>
public class MultiPlayerMatchingController : MonoBehaviour
{
	private static MultiPlayerMatchingController _instance;
	public static MultiPlayerMatchingController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MultiPlayerMatchingController> ();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text roomLabel;
	public Text statusLabel;

	private IEnumerator findGameEnumerator;

	public static void hide ()
	{
		instance.stopMatching ();
		instance.container.SetActive (false);
	}

	public void Display ()
	{
		MenuController.menuState = MenuState.MATCHING;
		RoomType room = MultiplayerConnection.SelectedRoomType;
		roomLabel.text = room.Name + "  " + room.Bet.ToString ("N0");
		statusLabel.text = string.Empty;
		container.SetActive (true);
		stopMatching ();
		// Reading the monitor's view also (re)starts it, so a race notices a lost connection.
		if (!GarnodorTools.Tools.isConnected) {
			showError (ScriptLocalization.checkconnection);
			return;
		}
		statusLabel.text = "Searching for an opponent...";
		findGameEnumerator = MultiplayerConnection.Instance.FindGame (gameFound);
		StartCoroutine (findGameEnumerator);
	}

	void gameFound (bool isSuccess, GameData gameData)
	{
		findGameEnumerator = null;
		if (!isSuccess) {
			statusLabel.text = string.Empty;
			showError (ScriptLocalization.unknownerror);
			return;
		}
		statusLabel.text = gameData.Opponent.Name;
		DataController.instance.removeCoins (MultiplayerConnection.SelectedRoomType.Bet, DataController.CoinTransactionType.MULTIPLAYERBET);
		// Every multiplayer race is a one-way race in the city.
		ApplicationController.laneType = LaneType.FOURLANES;
		ApplicationController.selectedLevel = "city";
		LoadingController.display ();
		MenuSoundController.stopMenuMusic ();
		Application.LoadLevel ("game");
	}

	void showError (string message)
	{
		PopupController.display (ScriptLocalization.error, message);
		PopupController.addButton (ScriptLocalization.ok, ButtonBackClicked, PopupButtonColor.YELLOW);
	}

	void stopMatching ()
	{
		if (findGameEnumerator != null) {
			StopCoroutine (findGameEnumerator);
			findGameEnumerator = null;
		}
	}

	public void ButtonBackClicked ()
	{
		hide ();
		MultiPlayerRoomsController.instance.Display ();
	}
}
