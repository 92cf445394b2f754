/*
 * Lets the player pick a race mode after choosing a level: every mode button goes through
 * startRace, which stores the game type and lane type on ApplicationController, shows the loading
 * screen, stops the menu music and loads the game scene.
 */
using UnityEngine;

/// <summary>
/// The mode screen: one way, two way, time attack or free ride starts the race on the chosen level.
/// </summary>
public class ModeSelectController : MonoBehaviour
{
	private static ModeSelectController _instance;
	public static ModeSelectController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ModeSelectController>();
			}
			return _instance;
		}
	}

	public GameObject container;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public void display()
	{
		MenuController.menuState = MenuState.MODESELECT;
		container.SetActive(true);
	}

	public void hide()
	{
		container.SetActive(false);
	}

	public void buttonOneWayClicked()
	{
		// One way, time attack and free ride use four lanes; only two way uses two.
		startRace(GameType.RACE, LaneType.FOURLANES);
	}

	public void buttonTwoWayClicked()
	{
		startRace(GameType.RACE, LaneType.TWOLANES);
	}

	public void buttonTimeAttackClicked()
	{
		startRace(GameType.TIME_ATTACK, LaneType.FOURLANES);
	}

	public void buttonFreeRideClicked()
	{
		startRace(GameType.FREE_RIDE, LaneType.FOURLANES);
	}

	private void startRace(GameType gameType, LaneType laneType)
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		// Static fields outlive a scene load, so the choice set here is still there in the game
		// scene.
		ApplicationController.gameType = gameType;
		ApplicationController.laneType = laneType;
		hide();
		LoadingController.display();
		MenuSoundController.stopMenuMusic();
		Application.LoadLevel("game");
	}

	public void buttonBackClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
		LevelMenuController.instance.display();
	}
}
