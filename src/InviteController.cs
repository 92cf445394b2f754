using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free car screen: the player's invite code, a share of the game's link, and a friend's code entered.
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
	}

	public void buttonInviteClicked()
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		Application.OpenURL(Constants.facebookAppLinkURL + "?code=" + DataController.instance.user_id);
	}

	/// <summary>
	/// A friend's code (another player's id) counts, up to three codes, and gives a day's test
	/// drive of the first bike not owned, shown in the garage.
	/// </summary>
	public void buttonCodeEntered(string code)
	{
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		int friend;
		CarData car = ApplicationController.instance.cars.Find(c => !c.isPurchased);
		if (!int.TryParse(code, out friend) || friend <= 0 || friend == DataController.instance.user_id || DataController.instance.codes >= 3 || car == null)
		{
			PopupController.display(I2.Loc.ScriptLocalization.error, I2.Loc.ScriptLocalization.featurePassCodeDescription);
			PopupController.addButton(I2.Loc.ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
			return;
		}
		DataController.instance.codes++;
		DataController.instance.giveFreeCar(car.model, 24);
		hide();
		MenuController.instance.displaySelectedCarModelInGarage(car.model);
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
