using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ticket store, opened when the bonus game has no ticket left; ticket packs stay unpaid here.
/// </summary>
public class TicketStoreController : MonoBehaviour
{
	private static TicketStoreController _instance;
	public static TicketStoreController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TicketStoreController>();
			}
			return _instance;
		}
	}

	public GameObject container;
	public Text ticketsLabel;

	public static bool isOpen
	{
		get { return instance.container.activeSelf; }
	}

	public static void display()
	{
		instance.ticketsLabel.text = string.Format(I2.Loc.ScriptLocalization.bonus_ticket, DataController.instance.tickets);
		instance.container.SetActive(true);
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
