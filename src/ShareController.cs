/*
 * display plays a click, records when the share feature was used, titles the panel with the
 * garage's current model and opens it. The share button opens the app-link URL with that model as
 * the car query value, then closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shares a picture of the shown bike, opened from the garage's share icon.
/// </summary>
public class ShareController : MonoBehaviour
{
	private static ShareController _instance;
	public static ShareController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ShareController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text titleLabel;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		// Stored in Unix seconds, taken from Utilities.currentTimestamp.
		DataController.instance.featureUsageShareCar = Utilities.currentTimestamp;
		instance.titleLabel.text = GarageController.instance.currentCar.model;
		instance.container.SetActive(true);
	}

	public void buttonShareClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		// For a model "X1", this appends "?car=X1" to the link.
		Application.OpenURL(Constants.facebookAppLinkURL + "?car=" + GarageController.instance.currentCar.model);
		buttonPictureCloseClicked();
	}

	public void buttonPictureCloseClicked()
	{
		container.SetActive(false);
	}
}
