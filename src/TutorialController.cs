using UnityEngine;

// The tutorials shown once each: controls before the first race, high speed and nitro during it.
public class TutorialController : MonoBehaviour
{
	public delegate void TutorialHandler();

	public static event TutorialHandler tutorialEnded;
#pragma warning disable 0067
	// no slow-motion tutorial is shown; GameController still listens
	public static event TutorialHandler slowMotionTutorialEnded;
#pragma warning restore 0067
	public static event TutorialHandler nitroTutorialEnded;
	public static event TutorialHandler highSpeedTutorialEnded;

	private static TutorialController _instance;
	public static TutorialController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TutorialController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public GameObject controlsPanel;
	public GameObject highSpeedPanel;
	public GameObject nitroPanel;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void displayControls()
	{
		instance.show(instance.controlsPanel);
	}

	public static void displayHighSpeed()
	{
		instance.show(instance.highSpeedPanel);
	}

	public static void displayNitro()
	{
		instance.show(instance.nitroPanel);
	}

	private void show(GameObject panel)
	{
		panel.SetActive(true);
		container.SetActive(true);
	}

	// Closes one open panel (the oldest first). Time stays as GameController left it: the controls
	// tutorial's handler sets it back at once, the others restart the countdown, whose end does.
	public void buttonCloseClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		TutorialHandler ended = null;
		if (controlsPanel.activeSelf)
		{
			controlsPanel.SetActive(false);
			DataController.instance.shouldDisplayTutorialForControls = false;
			ended = tutorialEnded;
		}
		else if (highSpeedPanel.activeSelf)
		{
			highSpeedPanel.SetActive(false);
			DataController.instance.shouldDisplayTutorialForHighSpeed = false;
			ended = highSpeedTutorialEnded;
		}
		else if (nitroPanel.activeSelf)
		{
			nitroPanel.SetActive(false);
			DataController.instance.shouldDisplayTutorialForNitro = false;
			ended = nitroTutorialEnded;
		}
		container.SetActive(controlsPanel.activeSelf || highSpeedPanel.activeSelf || nitroPanel.activeSelf);
		if (ended != null)
		{
			ended();
		}
	}
}
