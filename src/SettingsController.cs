/*
 * Shows and changes the graphics quality and steering mode, which are stored on DataController.
 * Both display and each button refresh the labels by reading back the stored values rather than
 * the clicked arguments.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings screen, in the menu and in the race: the graphics quality and the steering, kept.
/// </summary>
public class SettingsController : MonoBehaviour
{
	private static SettingsController _instance;
	public static SettingsController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SettingsController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text qualityLabel;
	public Text controlLabel;

	private static readonly string[] qualityNames = { "Low", "Medium", "High" };

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		instance.updateLabels();
		instance.container.SetActive(true);
	}

	private void updateLabels()
	{
		// The quality level is used directly as an index into qualityNames, so it must be 0, 1 or
		// 2.
		qualityLabel.text = qualityNames[DataController.instance.qualityLevel];
		// Shows the enum member's name as written, for example "TILT" or "TOUCH".
		controlLabel.text = DataController.instance.controlMode.ToString();
	}

	// 0 low, 1 medium, 2 high
	public void buttonQualityClicked(int level)
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		DataController.instance.qualityLevel = level;
		updateLabels();
	}

	public void buttonControlClicked(ControlMode mode)
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		DataController.instance.controlMode = mode;
		updateLabels();
	}

	public void buttonCloseClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		hide();
	}

	public void hide()
	{
		container.SetActive(false);
	}
}
