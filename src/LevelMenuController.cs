using UnityEngine;

/// <summary>
/// The level screen: picking a level opens the mode screen; back returns to the garage.
/// </summary>
public class LevelMenuController : MonoBehaviour
{
	private static LevelMenuController _instance;
	public static LevelMenuController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<LevelMenuController>();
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
		MenuController.menuState = MenuState.LEVELSELECT;
		container.SetActive(true);
	}

	public void hide()
	{
		container.SetActive(false);
	}

	// level: "village", "desert", "city" or "winter"
	public void buttonLevelClicked(string level)
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		ApplicationController.selectedLevel = level;
		hide();
		ModeSelectController.instance.display();
	}

	public void buttonBackClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
		MenuController.menuState = MenuState.CARSELECT;
		MenuController.instance.displayActiveScreen();
	}
}
