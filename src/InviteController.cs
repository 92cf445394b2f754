using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free car screen: the player's invite code and text, and a share of the game's link.
/// </summary>
public class InviteController : MonoBehaviour
{
	private static InviteController _instance;
	public static InviteController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<InviteController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text titleLabel;
	public Text descriptionLabel;
	public Text codeLabel;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		DataController.instance.featureUsagePasscode = Utilities.currentTimestamp;
		instance.titleLabel.text = I2.Loc.ScriptLocalization.freecar;
		instance.descriptionLabel.text = I2.Loc.ScriptLocalization.featurePassCodeDescription;
		// the code is the player's id on the game's server (0 until the first sync)
		instance.codeLabel.text = DataController.instance.user_id.ToString();
		instance.container.SetActive(true);
		GarnodorTools.Analytics.LogScreen("Free Car");
	}

	public void buttonInviteClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		Application.OpenURL(Constants.facebookAppLinkURL + "?code=" + DataController.instance.user_id);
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
