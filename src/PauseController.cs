using UnityEngine;
using UnityEngine.UI;

// The pause menu: the run so far and the resume, restart, home and settings buttons (wired to InputController in the scene).
public class PauseController : MonoBehaviour
{
	private static PauseController _instance;
	public static PauseController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<PauseController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text scoreLabel;
	public Text distanceLabel;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public void display()
	{
		// GameController prepares the final values before opening the pause menu
		scoreLabel.text = GameController.getFinalScore().ToString("N0");
		distanceLabel.text = string.Format("{0} KM", GameController.getFinalDistance().ToString("0.00"));
		container.SetActive(true);
	}

	public void hide()
	{
		container.SetActive(false);
	}
}
