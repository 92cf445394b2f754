using UnityEngine;

/// <summary>
/// The exit dialog of the back key on the play-now screen: yes quits the game, no closes the dialog.
/// </summary>
public class ExitController : MonoBehaviour
{
	private static ExitController _instance;
	public static ExitController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ExitController>();
			}
			return _instance;
		}
	}

	public GameObject container;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		instance.container.SetActive(true);
	}

	public void hide()
	{
		container.SetActive(false);
	}

	public void buttonYesClicked()
	{
		hide();
		Application.Quit();
	}

	public void buttonNoClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
	}
}
